using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// A string-valued enum: each public static readonly field of a subclass is one value, and its
/// Value is the field's name.
/// </summary>
public abstract class TypeSafeEnum
{
    private static readonly Dictionary<Type, List<TypeSafeEnum>> m_Values = new Dictionary<Type, List<TypeSafeEnum>>();

    private string m_Value;

    public string Value
    {
        get
        {
            if (m_Value == null)
            {
                ValuesOf(GetType());
            }

            return m_Value;
        }
    }

    /// <summary>
    /// Every value of this value's type, in declaration order.
    /// </summary>
    public IEnumerable<TypeSafeEnum> Values
    {
        get { return ValuesOf(GetType()); }
    }

    /// <summary>
    /// The value of T named value; null when T has none.
    /// </summary>
    public static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
    {
        return ValuesOf(typeof(T)).FirstOrDefault(item => item.Value == value) as T;
    }

    public override string ToString()
    {
        return Value;
    }

    private static List<TypeSafeEnum> ValuesOf(Type type)
    {
        List<TypeSafeEnum> values;

        if (!m_Values.TryGetValue(type, out values))
        {
            values = new List<TypeSafeEnum>();

            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                TypeSafeEnum item = field.FieldType == type ? field.GetValue(null) as TypeSafeEnum : null;

                if (item != null)
                {
                    item.m_Value = field.Name;
                    values.Add(item);
                }
            }

            m_Values[type] = values;
        }

        return values;
    }
}

/// <summary>
/// Marks a string field that holds a value of the given TypeSafeEnum type.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class TypeSafeEnumAttribute : Attribute
{
    public TypeSafeEnumAttribute(Type type)
    {
        Type = type;
    }

    public Type Type { get; private set; }
}

// Stand-in for Unity's serialization (the engine is not rebuilt): placeholder filling of scene/prefab content and Instantiate cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// [Serializable] and [NonSerialized] are what Unity reads, so the obsolete-formatter warnings do not apply.
#pragma warning disable SYSLIB0050

namespace UnityEngine.StandIn
{
    // Which fields Unity would serialize.
    internal static class SerializedFields
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> m_Serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> m_All = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields declared by script (non-engine) classes of the type.
        internal static FieldInfo[] Of(Type type)
        {
            FieldInfo[] fields;

            if (!m_Serialized.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();

                for (Type t = type; t != null && t.Assembly != typeof(object).Assembly; t = t.BaseType)
                {
                    if (t.Assembly == Engine)
                    {
                        continue;
                    }

                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }

                fields = list.ToArray();
                m_Serialized[type] = fields;
            }

            return fields;
        }

        // Every instance field below the core engine classes (whose state the player keeps itself).
        internal static FieldInfo[] All(Type type)
        {
            FieldInfo[] fields;

            if (!m_All.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();

                for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared));
                }

                fields = list.ToArray();
                m_All[type] = fields;
            }

            return fields;
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        internal static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        }

        // A [Serializable] class or struct of the game (not an engine or .NET type).
        internal static bool IsPlainSerializable(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !IsSimple(t) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && !t.IsArray
                && t.Assembly != Engine && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }

            if (IsList(t))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }

            return IsElement(t);
        }

        private static bool IsElement(Type t)
        {
            return IsSimple(t) || typeof(Object).IsAssignableFrom(t) || (t.Assembly == Engine && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)) || IsPlainSerializable(t);
        }

        internal static void AfterDeserialize(object target)
        {
            if (target is ISerializationCallbackReceiver receiver)
            {
                try
                {
                    receiver.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void BeforeSerialize(object target)
        {
            if (target is ISerializationCallbackReceiver receiver)
            {
                try
                {
                    receiver.OnBeforeSerialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    // Fills null serialized fields the way loading a scene or prefab would have: see Player.Create.
    internal static class Placeholders
    {
        private const int MaxDepth = 3;
        private const int MaxPlainDepth = 8;

        internal static GameObject CreatePrefab(string name)
        {
            bool previous = Player.m_AssetMode;
            Player.m_AssetMode = true;

            try
            {
                return new GameObject(name);
            }
            finally
            {
                Player.m_AssetMode = previous;
            }
        }

        internal static Component AddToPrefab(GameObject prefab, Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }

            bool previous = Player.m_AssetMode;
            Player.m_AssetMode = true;

            try
            {
                Component c = prefab.AddComponent(type);
                FillComponents(prefab, 0);
                return c;
            }
            finally
            {
                Player.m_AssetMode = previous;
            }
        }

        internal static Object CreateAsset(Type type, string name)
        {
            Object asset = Blank(type, 0);
            asset.name = name;
            return asset;
        }

        internal static void FillComponents(GameObject go, int depth)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Fill(c, depth, go.m_Transform);
            }
        }

        private static Object Blank(Type type, int depth)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                Fill(so, depth, null);
                Player.WakeScriptableObject(so);
                return so;
            }

            return (Object)Activator.CreateInstance(type, true);
        }

        private static void Fill(object target, int depth, Transform owner)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                object value = f.GetValue(target);

                if (value == null)
                {
                    object created = Create(f.FieldType, f.Name, depth, owner);

                    if (created != null)
                    {
                        f.SetValue(target, created);
                    }
                }
                else if (SerializedFields.IsPlainSerializable(f.FieldType) && depth < MaxPlainDepth)
                {
                    Fill(value, depth + 1, owner);

                    if (f.FieldType.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
            }

            SerializedFields.AfterDeserialize(target);
        }

        private static object Create(Type type, string fieldName, int depth, Transform owner)
        {
            if (type == typeof(string))
            {
                return "";
            }

            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }

            if (SerializedFields.IsList(type))
            {
                return Activator.CreateInstance(type);
            }

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (depth + 1 > MaxDepth || type.IsAbstract || owner == null)
                {
                    return null;
                }

                // A null GameObject or component reference becomes a new child object here,
                // whereas Unity leaves an unassigned reference null when it loads a scene or
                // prefab.
                GameObject child = new GameObject(fieldName);
                child.m_Transform.SetParent(owner, false);
                child.layer = owner.gameObject.layer;
                // Side by side, two units apart, so that no two placeholders take the same touch.
                child.m_Transform.localPosition = new Vector3(2f * owner.childCount, 0f, 0f);

                if (type == typeof(GameObject))
                {
                    return child;
                }

                Component c = child.AddComponent(type);
                FillComponents(child, depth + 1);
                return c;
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || depth + 1 > MaxPlainDepth)
                {
                    return null;
                }

                // Likewise a null asset reference gets a blank asset named after the field, where
                // Unity would keep the reference null.
                Object asset = Blank(type, depth + 1);
                asset.name = fieldName;
                return asset;
            }

            if (SerializedFields.IsPlainSerializable(type) && depth + 1 <= MaxPlainDepth)
            {
                object instance = SerializedFields.New(type);
                Fill(instance, depth + 1, owner);
                return instance;
            }

            return null;
        }
    }

    // Instantiate: a fresh instance of every object, serialized script fields and engine-side fields copied, references into the copied hierarchy remapped.
    internal static class Cloner
    {
        private const int MaxPlainDepth = 10;
        private static readonly Func<object, object> m_MemberwiseClone =
            (Func<object, object>)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate(typeof(Func<object, object>));

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            if (original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate has been destroyed.");
            }

            GameObject sourceRoot = original as GameObject ?? (original as Component)?.m_GameObject;

            if (!(original is GameObject) && !(original is Component))
            {
                return CloneAsset(original);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = new List<GameObject>();
            GameObject root = CloneStructure(sourceRoot, map, sources);

            foreach (GameObject source in sources)
            {
                foreach (Component c in source.m_Components)
                {
                    CopyFields(c, (Component)map[c], map);
                }
            }

            root.m_Name = sourceRoot.m_Name + "(Clone)";
            Place(sourceRoot.m_Transform, root.m_Transform, parent, worldPositionStays, position, rotation);

            foreach (GameObject source in sources)
            {
                Player.RegisterClone((GameObject)map[source]);
            }

            Player.SyncHierarchy(root);
            return map[original];
        }

        private static GameObject CloneStructure(GameObject source, Dictionary<Object, Object> map, List<GameObject> sources)
        {
            GameObject clone = new GameObject(true);
            clone.m_Name = source.m_Name;
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            sources.Add(source);

            foreach (Component c in source.m_Components)
            {
                Component copy;

                if (c is Transform t)
                {
                    Transform tc = t is RectTransform ? new RectTransform() : new Transform();
                    tc.m_LocalPosition = t.m_LocalPosition;
                    tc.m_LocalRotation = t.m_LocalRotation;
                    tc.m_LocalScale = t.m_LocalScale;
                    clone.m_Transform = tc;
                    copy = tc;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                }

                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }

                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                map[c] = copy;
            }

            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childClone = CloneStructure(child.m_GameObject, map, sources);
                childClone.m_Transform.m_Parent = clone.m_Transform;
                clone.m_Transform.m_Children.Add(childClone.m_Transform);
            }

            return clone;
        }

        private static void Place(Transform source, Transform clone, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            Vector3 worldPosition = source.position;
            Quaternion worldRotation = source.rotation;
            Vector3 worldScale = source.lossyScale;

            if (parent != null)
            {
                clone.m_Parent = parent;
                parent.m_Children.Add(clone);
            }

            if (position.HasValue)
            {
                clone.rotation = rotation.Value;
                clone.position = position.Value;
            }
            else if (parent == null)
            {
                clone.m_LocalRotation = worldRotation;
                clone.m_LocalPosition = worldPosition;
            }
            else if (worldPositionStays)
            {
                clone.rotation = worldRotation;
                clone.position = worldPosition;
                Vector3 parentScale = parent.lossyScale;
                clone.m_LocalScale = new Vector3(
                    parentScale.x == 0f ? 0f : worldScale.x / parentScale.x,
                    parentScale.y == 0f ? 0f : worldScale.y / parentScale.y,
                    parentScale.z == 0f ? 0f : worldScale.z / parentScale.z);
            }
        }

        private static Object CloneAsset(Object original)
        {
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, null);
            clone.m_Name = original.m_Name + "(Clone)";

            if (clone is ScriptableObject so)
            {
                Player.WakeScriptableObject(so);
            }

            return clone;
        }

        // Engine-side fields are copied as they are (collections duplicated); script fields only when serialized.
        private static void CopyFields(Object source, Object clone, Dictionary<Object, Object> map)
        {
            HashSet<FieldInfo> serialized = new HashSet<FieldInfo>(SerializedFields.Of(source.GetType()));
            SerializedFields.BeforeSerialize(source);

            foreach (FieldInfo f in SerializedFields.All(source.GetType()))
            {
                if (f.DeclaringType.Assembly == SerializedFields.Engine)
                {
                    f.SetValue(clone, CopyEngineValue(f.GetValue(source), map));
                }
                else if (serialized.Contains(f))
                {
                    f.SetValue(clone, CopySerialized(f.GetValue(source), map, 0));
                }
            }

            SerializedFields.AfterDeserialize(clone);
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object mapped;
            return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
        }

        private static object CopyEngineValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return Remap(o, map);
                case Array array when array.Rank == 1:
                    Array arrayCopy = (Array)array.Clone();

                    if (!array.GetType().GetElementType().IsValueType)
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            arrayCopy.SetValue(CopyEngineValue(array.GetValue(i), map), i);
                        }
                    }

                    return arrayCopy;
            }

            Type type = value.GetType();

            if (SerializedFields.IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);

                foreach (object item in (IList)value)
                {
                    list.Add(item is Object o ? Remap(o, map) : item);
                }

                return list;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                object comparer = type.GetProperty("Comparer").GetValue(value);
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type, comparer);

                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dictionary[entry.Key] = entry.Value is Object o ? Remap(o, map) : entry.Value;
                }

                return dictionary;
            }

            return value;
        }

        private static object CopySerialized(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return Remap(o, map);
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);

                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopySerialized(array.GetValue(i), map, depth), i);
                    }

                    return arrayCopy;
            }

            Type type = value.GetType();

            if (SerializedFields.IsSimple(type))
            {
                return value;
            }

            if (SerializedFields.IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);

                foreach (object item in (IList)value)
                {
                    list.Add(CopySerialized(item, map, depth));
                }

                return list;
            }

            if (type.Assembly == SerializedFields.Engine)
            {
                // Engine data types (Vector3, Gradient...): a copy of their own fields.
                object copy = type.IsValueType ? value : m_MemberwiseClone(value);

                if (!type.IsValueType)
                {
                    foreach (FieldInfo f in SerializedFields.All(type))
                    {
                        f.SetValue(copy, CopyEngineValue(f.GetValue(value), map));
                    }
                }

                return copy;
            }

            if (SerializedFields.IsPlainSerializable(type))
            {
                if (depth >= MaxPlainDepth)
                {
                    return null;
                }

                object copy = type.IsValueType ? value : SerializedFields.New(type);
                SerializedFields.BeforeSerialize(value);

                foreach (FieldInfo f in SerializedFields.Of(type))
                {
                    f.SetValue(copy, CopySerialized(f.GetValue(value), map, depth + 1));
                }

                SerializedFields.AfterDeserialize(copy);
                return copy;
            }

            return value;
        }
    }
}

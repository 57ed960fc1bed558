// Stand-in for Unity's prefab assets (the engine is not rebuilt): a prefab stored under Resources as
// <Name>.prefab is read here in a plain JSON form, then whatever it leaves null is filled with
// placeholders, as for any other prefab (see Placeholders).
//   object:    { "Position": [x, y, z], "Components": { "TypeName": { "m_Field": value, ... }, ... }, "Children": { "Name": object, ... } }
//              (Position, the local position, and Scale, the local scale, are optional: where the
//              scene places the object and how large; "Prefab": "Resources/path" makes the object
//              an instance of that prefab first, whose own "@" references start at the instance;
//              "Name" names the object, as the scene does, instead of its key or file;
//              "Layer": "UI" puts it and all under it on that layer (an object without it takes
//              its parent's layer); "Tag": "MainCamera" tags it;
//              "Active": false leaves it inactive in the scene)
//   value:     null (left empty in the scene: no placeholder either); a number, string, bool or
//              enum name; an object (a child named after the field, whose component of the field's
//              type is set; for a [Serializable] class or struct field, its fields by name);
//              "@Child/Path" or "@Child/Path:Type" (that object under the root, or its component of
//              the field's type or of Type; "@" is the root; also in a list or array field); an
//              array of values for a list or array field, or of the components of an engine vector
//              or colour ([x, y, z]); for an asset field (an AudioClip...), a string: a blank asset
//              of that name.
//   An engine component's fields go by the names Unity serializes them under ("m_IsTrigger").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
    internal static class Prefabs
    {
        internal const string Extension = ".prefab";

        private struct Reference
        {
            public object Target;
            public FieldInfo Field;
            public Transform Scope;
            public string Path;
            public IList List;
            public int Index;
            // A [Serializable] struct put back where it was set, once the references into it are set.
            public object Struct;
        }

        internal static GameObject Read(string file, string name)
        {
            bool previous = Player.m_AssetMode;
            Player.m_AssetMode = true;

            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    List<Reference> references = new List<Reference>();
                    List<GameObject> built = new List<GameObject>();
                    List<Reference> empty = new List<Reference>();
                    GameObject root = Build(name, document.RootElement, null, null, references, built, empty);

                    foreach (Reference reference in references)
                    {
                        if (reference.Struct != null)
                        {
                            Assign(reference, reference.Struct);
                            continue;
                        }

                        string[] pathAndType = reference.Path.Split(':');
                        Transform found = pathAndType[0].Length == 0 ? reference.Scope : reference.Scope.Find(pathAndType[0]);
                        Type type = pathAndType.Length > 1 ? FindType(pathAndType[1]) : reference.List != null ? ElementType(reference.Field.FieldType) : reference.Field.FieldType;
                        object value = found == null ? null : type == typeof(GameObject) ? (object)found.gameObject : found.GetComponent(type);

                        if (value == null)
                        {
                            throw new InvalidDataException(file + ": no " + type.Name + " at @" + reference.Path);
                        }

                        Assign(reference, value);
                    }

                    foreach (GameObject go in built)
                    {
                        Placeholders.FillComponents(go, 0);

                        // A described mesh filter holds its mesh, which is art: a blank one.
                        MeshFilter filter = go.GetComponent<MeshFilter>();

                        if (filter != null && filter.sharedMesh == null)
                        {
                            filter.sharedMesh = new Mesh { name = go.name };
                        }
                    }

                    foreach (Reference field in empty)
                    {
                        Object placeholder = field.Field.GetValue(field.Target) as Object;
                        field.Field.SetValue(field.Target, null);

                        if (placeholder != null)
                        {
                            Object.DestroyImmediate(placeholder is Component ? ((Component)placeholder).gameObject : placeholder, true);
                        }
                    }

                    return root;
                }
            }
            finally
            {
                Player.m_AssetMode = previous;
            }
        }

        private static void Assign(Reference reference, object value)
        {
            if (reference.List != null)
            {
                reference.List[reference.Index] = value;
            }
            else
            {
                reference.Field.SetValue(reference.Target, value);
            }
        }

        // scope: the object "@" paths start from (null: the object built here).
        private static GameObject Build(string name, JsonElement description, Transform parent, Transform scope, List<Reference> references, List<GameObject> built, List<Reference> empty)
        {
            JsonElement template;
            GameObject go;

            if (description.TryGetProperty("Prefab", out template))
            {
                // An instance of another prefab: its own values below override the prefab's.
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(System.IO.Path.Combine(Player.ResourcesPath, template.GetString() + Extension))))
                {
                    go = Build(name, document.RootElement, parent, null, references, built, empty);
                }
            }
            else
            {
                go = new GameObject(name);
                built.Add(go);

                if (parent != null)
                {
                    go.transform.SetParent(parent, false);
                    go.layer = parent.gameObject.layer;
                }
            }

            if (scope == null)
            {
                scope = go.transform;
            }

            JsonElement sceneName;

            if (description.TryGetProperty("Name", out sceneName))
            {
                go.name = sceneName.GetString();
            }

            JsonElement layer;

            if (description.TryGetProperty("Layer", out layer))
            {
                SetLayer(go.transform, LayerMask.NameToLayer(layer.GetString()));
            }

            JsonElement tag;

            if (description.TryGetProperty("Tag", out tag))
            {
                go.tag = tag.GetString();
            }

            JsonElement position;

            if (description.TryGetProperty("Position", out position))
            {
                go.transform.localPosition = new Vector3(position[0].GetSingle(), position[1].GetSingle(), position[2].GetSingle());
            }

            JsonElement scale;

            if (description.TryGetProperty("Scale", out scale))
            {
                go.transform.localScale = new Vector3(scale[0].GetSingle(), scale[1].GetSingle(), scale[2].GetSingle());
            }

            JsonElement children;

            if (description.TryGetProperty("Children", out children))
            {
                foreach (JsonProperty child in children.EnumerateObject())
                {
                    Build(child.Name, child.Value, go.transform, scope, references, built, empty);
                }
            }

            JsonElement components;

            if (description.TryGetProperty("Components", out components))
            {
                foreach (JsonProperty entry in components.EnumerateObject())
                {
                    Type type = FindType(entry.Name);
                    Component component = go.GetComponent(type) ?? go.AddComponent(type);

                    foreach (JsonProperty value in entry.Value.EnumerateObject())
                    {
                        FieldInfo field = FindField(type, value.Name);

                        if (value.Value.ValueKind == JsonValueKind.Null)
                        {
                            empty.Add(new Reference { Target = component, Field = field });
                            continue;
                        }

                        object converted = Convert(value.Value, field.FieldType, value.Name, go.transform, scope, references, built, empty, component, field, null, 0);

                        if (converted != null)
                        {
                            field.SetValue(component, converted);
                        }
                    }
                }
            }

            JsonElement active;

            if (description.TryGetProperty("Active", out active))
            {
                go.SetActive(active.GetBoolean());
            }

            return go;
        }

        private static void SetLayer(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;

            foreach (Transform child in transform)
            {
                SetLayer(child, layer);
            }
        }

        private static object Convert(JsonElement value, Type type, string name, Transform owner, Transform scope, List<Reference> references, List<GameObject> built, List<Reference> empty, object target, FieldInfo field, IList list, int index)
        {
            if (value.ValueKind == JsonValueKind.String && value.GetString().StartsWith("@"))
            {
                references.Add(new Reference { Target = target, Field = field, Scope = scope, Path = value.GetString().Substring(1), List = list, Index = index });
                return null;
            }

            if (value.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                return Placeholders.CreateAsset(type, value.GetString());
            }

            if (value.ValueKind == JsonValueKind.Array && type.IsValueType && type.Assembly == SerializedFields.Engine)
            {
                // An engine vector or colour: its components in order (x, y, z, w or r, g, b, a).
                object vector = Activator.CreateInstance(type);
                FieldInfo[] members = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                int member = 0;

                foreach (JsonElement element in value.EnumerateArray())
                {
                    members[member].SetValue(vector, System.Convert.ChangeType(element.GetDouble(), members[member].FieldType, CultureInfo.InvariantCulture));
                    member++;
                }

                return vector;
            }

            if (value.ValueKind == JsonValueKind.Array)
            {
                Type elementType = ElementType(type);
                // An array is made first, so that "@" references are set in it once found.
                IList items = type.IsArray ? Array.CreateInstance(elementType, value.GetArrayLength()) : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                int i = 0;

                foreach (JsonElement element in value.EnumerateArray())
                {
                    if (!type.IsArray)
                    {
                        items.Add(elementType.IsValueType ? Activator.CreateInstance(elementType) : null);
                    }

                    items[i] = Convert(element, elementType, name + i, owner, scope, references, built, empty, target, field, items, i);
                    i++;
                }

                return items;
            }

            if (value.ValueKind == JsonValueKind.Object && SerializedFields.IsPlainSerializable(type))
            {
                // A [Serializable] class or struct of the game: its fields, set in place.
                object instance = SerializedFields.New(type);

                foreach (JsonProperty member in value.EnumerateObject())
                {
                    FieldInfo memberField = FindField(type, member.Name);
                    object converted = Convert(member.Value, memberField.FieldType, member.Name, owner, scope, references, built, empty, instance, memberField, null, 0);

                    if (converted != null)
                    {
                        memberField.SetValue(instance, converted);
                    }
                }

                if (type.IsValueType)
                {
                    // A struct is copied where it is set: the copy is set again after the references.
                    references.Add(new Reference { Target = target, Field = field, List = list, Index = index, Struct = instance });
                }

                return instance;
            }

            if (value.ValueKind == JsonValueKind.Object)
            {
                GameObject child = Build(name, value, owner, scope, references, built, empty);
                return type == typeof(GameObject) ? (object)child : child.GetComponent(type) ?? child.AddComponent(type);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, value.GetString());
            }

            if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
            {
                return value.GetBoolean();
            }

            if (value.ValueKind == JsonValueKind.Number)
            {
                return System.Convert.ChangeType(value.GetDouble(), type, CultureInfo.InvariantCulture);
            }

            return value.GetString();
        }

        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        private static FieldInfo FindField(Type type, string name)
        {
            foreach (FieldInfo field in SerializedFields.Of(type))
            {
                if (field.Name == name)
                {
                    return field;
                }
            }

            // An engine component's own fields, by the names Unity serializes them under (m_IsTrigger, m_Size...).
            for (Type t = type; t != null && t.Assembly == SerializedFields.Engine; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

                if (field != null)
                {
                    return field;
                }
            }

            throw new InvalidDataException(type.Name + " has no serialized field " + name);
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);

                if (type != null)
                {
                    return type;
                }
            }

            throw new InvalidDataException("no component type " + name);
        }
    }
}

// Stand-in for Unity's scene/prefab loading and Object.Instantiate (Unity is the host and is not here).
// Blank rule (ENGINE.md): each serialized field still null after construction gets what Unity gives a field the
// asset leaves at its default; Instantiate copies a GameObject tree, remapping references inside the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Blanks
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Create(string name, Type[] types)
        {
            int mark = Engine.Hold();
            try
            {
                return Build(name, types);
            }
            finally
            {
                Engine.Release(mark);
            }
        }

        internal static GameObject Build(string name, Type[] types)
        {
            GameObject go = new GameObject(name);
            foreach (Type t in types)
            {
                go.AddComponent(t);
            }
            foreach (Component c in go.components.ToArray())
            {
                Fill(c, go, new List<object> { c });
            }
            return go;
        }

        // The instance fields of type and its bases below stop.
        static IEnumerable<FieldInfo> AllFields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    yield return f;
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // chain: the instances being filled from the root down to target (target last).
        static void Fill(object target, GameObject owner, List<object> chain)
        {
            foreach (FieldInfo f in AllFields(target.GetType(), typeof(object)))
            {
                if (!Serialized(f) || f.GetValue(target) != null)
                {
                    continue;
                }
                object v = BlankValue(f.FieldType, f.Name, owner, chain);
                if (v != null)
                {
                    f.SetValue(target, v);
                }
            }
        }

        static object BlankValue(Type ft, string name, GameObject owner, List<object> chain)
        {
            if (ft == typeof(string))
            {
                return "";
            }
            Type elem = ElementOf(ft);
            if (elem != null)
            {
                object one = typeof(Object).IsAssignableFrom(elem) ? BlankValue(elem, name, owner, chain) : null;
                if (ft.IsArray)
                {
                    // Unity gives a serialized array or list left at its default no elements; here
                    // one of engine objects gets one blank element.
                    Array a = Array.CreateInstance(elem, one != null ? 1 : 0);
                    if (one != null)
                    {
                        a.SetValue(one, 0);
                    }
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(ft);
                if (one != null)
                {
                    list.Add(one);
                }
                return list;
            }
            // Unity leaves an unassigned object reference null; here a field typed like an
            // instance being filled gets that instance, and a GameObject, Object, Transform or
            // component field gets a new child GameObject named after the field.
            foreach (object ancestor in chain)
            {
                if (ancestor.GetType() == ft)
                {
                    return ancestor;
                }
            }
            if (ft == typeof(GameObject) || ft == typeof(Object))
            {
                return Child(owner, name);
            }
            if (ft == typeof(Transform))
            {
                return Child(owner, name).transform;
            }
            if (ft.IsAbstract || ft.IsInterface || ft.IsGenericType || ft.IsArray)
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                GameObject child = Child(owner, name);
                Component c = child.AddComponent(ft);
                // The components it requires (RequireComponent) are blank too.
                foreach (Component added in child.components.ToArray())
                {
                    Fill(added, child, new List<object>(chain) { added });
                }
                return c;
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                Object asset = (Object)Activator.CreateInstance(ft, true);
                asset.name = name;
                return asset;
            }
            // A [Serializable] class of the game's or a library's own (not a .NET one).
            bool plainClass = ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft)
                && ft.Assembly != typeof(object).Assembly;
            if (plainClass && ft.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
            {
                object plain = Activator.CreateInstance(ft, true);
                Fill(plain, owner, new List<object>(chain) { plain });
                return plain;
            }
            return null;
        }

        static GameObject Child(GameObject owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        internal static Object Clone(Object original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go)
            {
                return CloneTree(go, map);
            }
            if (original is Component c)
            {
                CloneTree(c.owner, map);
                return (Object)map[c];
            }
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, asset, typeof(Object), map);
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            List<Component> sources = new List<Component>();
            int mark = Engine.Hold();
            try
            {
                GameObject root = CopyObjects(source, null, map, sources);
                root.name = source.name + "(Clone)";
                foreach (Component s in sources)
                {
                    Component copy = (Component)map[s];
                    CopyFields(s, copy, typeof(Component), map);
                    copy.AfterClone();
                }
                return root;
            }
            finally
            {
                Engine.Release(mark);
            }
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPos = st.localPos;
            ct.localRot = st.localRot;
            ct.localScl = st.localScl;
            if (parent != null)
            {
                ct.SetParent(parent, false);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = cc;
                sources.Add(c);
                Engine.Attach(copy, cc);
            }
            foreach (Transform child in st.children)
            {
                CopyObjects(child.owner, ct, map, sources);
            }
            return copy;
        }

        // Copies every instance field declared below `stop` (Behaviour.enabled too), shallow per field, with
        // references into the copied tree (also inside arrays and lists) pointing to the copies. Of the game's
        // own classes only the fields Unity serializes are copied; the others keep what the constructor gave.
        static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in AllFields(from.GetType(), stop))
            {
                Type t = f.DeclaringType;
                if (t == typeof(Behaviour) && f.Name.Contains("enabledCalled") || t == typeof(MonoBehaviour)
                    || t.Assembly != typeof(Object).Assembly && !(Serialized(f) && SerializedType(f.FieldType)))
                {
                    continue;
                }
                f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        // The field types Unity serializes: plain values, strings, engine objects, [Serializable] classes and
        // structs, and arrays or lists of them (not dictionaries, linked lists, interfaces or delegates).
        static bool SerializedType(Type t)
        {
            Type elem = ElementOf(t);
            if (elem != null || t.IsGenericType)
            {
                return elem != null && SerializedType(elem);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Assembly == typeof(Object).Assembly
                || t.IsSerializable && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        // The element type of an array or a List<>, else null.
        static Type ElementOf(Type t)
        {
            return t.IsArray ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null)
            {
                return null;
            }
            if (map.TryGetValue(v, out object mapped))
            {
                return mapped;
            }
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length && !a.GetType().GetElementType().IsValueType; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list && ElementOf(v.GetType()) != null)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other reference, including an instance of a [Serializable] class of the game's,
            // is shared by the original and the copy; Unity's Instantiate gives the copy its own
            // instance of such serialized data.
            return v;
        }
    }
}

// Part of the Unity engine stand-in: Unity's serialization rules (which fields are serialized), default filling, and Instantiate's clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields: public instance fields and [SerializeField] non-public ones of serializable types,
        // base classes first, as Unity serializes them. The stand-in's own components keep all their state in fields.
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t))));
            return s_Fields[type] = list.ToArray();
        }

        static bool IsFramework(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n == "System.Private.CoreLib" || n == "mscorlib" || n == "netstandard" || n.StartsWith("System.") || n.StartsWith("Microsoft.");
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            var elem = ElementType(t);
            if (elem != null) return ElementType(elem) == null && IsSerializable(elem);
            return IsPlainClass(t);
        }
        // A [Serializable] class or struct of the game or a library (not a framework type, not generic).
        internal static bool IsPlainClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && !IsFramework(t);
        }
        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }
        internal static object EmptyCollection(Type t)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
        }
        // Unity creates a serialized class without arguments; one without such a constructor is made uninitialised.
        internal static object NewPlain(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // What Unity gives a fresh object: strings "", arrays and lists empty, serializable classes created.
        internal static void InitDefaults(object o) { InitDefaults(o, 0); }
        static void InitDefaults(object o, int depth)
        {
            // Nested classes get their defaults only down to depth 7, counting the top object as
            // 0, so deeper objects keep null fields. Unity's own limit for nested serialized
            // classes is ten levels.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.FieldType == typeof(string)) f.SetValue(o, "");
                else if (ElementType(f.FieldType) != null) f.SetValue(o, EmptyCollection(f.FieldType));
                else if (IsPlainClass(f.FieldType) && f.FieldType != o.GetType())
                {
                    object v;
                    try { v = NewPlain(f.FieldType); }
                    catch (Exception e) { Debug.LogException(e); continue; }
                    InitDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<FieldInfo>> s_None = new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<FieldInfo>>();
        internal static void KeepNone(object holder, FieldInfo field) { s_None.GetOrCreateValue(holder).Add(field); }

        // What a built prefab would hold: each reference left unset gets an object (unless the view set it to None). A GameObject field gets a blank
        // child, a component field a child holding that component (named after the field); the fill recurses into them.
        internal static void Fill(object holder, GameObject owner, int depth, List<Type> stack)
        {
            InitDefaults(holder);
            if (depth > 6) return;
            foreach (var f in Fields(holder.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(holder);
                if (IsPlainClass(ft) && value != null && !ft.IsValueType && !stack.Contains(ft))
                {
                    stack.Add(ft);
                    Fill(value, owner, depth + 1, stack);
                    stack.Remove(ft);
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(ft) || value as Object != null) continue;
                HashSet<FieldInfo> none;
                if (s_None.TryGetValue(holder, out none) && none.Contains(f)) continue;
                if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || stack.Contains(ft))) continue;
                var child = new GameObject(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name, owner.m_IsAsset);
                child.transform.m_Parent = owner.transform;
                owner.transform.m_Children.Add(child.transform);
                if (ft == typeof(GameObject)) { f.SetValue(holder, child); continue; }
                var c = child.AddComponentNoAwake(ft);
                f.SetValue(holder, c);
                stack.Add(ft);
                foreach (var added in child.m_Components.ToArray()) Fill(added, child, depth + 1, stack);
                stack.Remove(ft);
            }
        }

        // Deep copy of a serialized value for Instantiate: references into the cloned tree go to the clones.
        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                var src = (Array)v;
                var dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map), i);
                return dst;
            }
            if (ElementType(t) != null)
            {
                var dst = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) dst.Add(Copy(e, map));
                return dst;
            }
            if (t.IsValueType && !IsPlainClass(t)) return v;
            if (!IsPlainClass(t)) return v;
            var copy = NewPlain(t);
            foreach (var f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(v), map));
            return copy;
        }

        // JsonUtility's contract: the serialized fields only, no properties.
        internal sealed class FieldsResolver : DefaultContractResolver
        {
            // For a MonoBehaviour or ScriptableObject, only the script's own fields, as Unity writes them.
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(objectType) || f.DeclaringType.Assembly != typeof(Object).Assembly).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                return p;
            }
        }
    }

    internal static class Instantiating
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            GameObject root;
            Runtime.s_Suspended++;
            try
            {
                root = CloneTree(srcGo, map);
                foreach (var pair in map.ToArray())
                {
                    var sc = pair.Key as Component;
                    if (sc == null) continue;
                    foreach (var f in Serialization.Fields(sc.GetType())) f.SetValue(pair.Value, Serialization.Copy(f.GetValue(sc), map));
                }
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldSpace && position == null);
                if (position != null) root.transform.position = position.Value;
                if (rotation != null) root.transform.rotation = rotation.Value;
            }
            finally { Runtime.s_Suspended--; }
            Runtime.Activate(root);
            Object result;
            return map.TryGetValue(original, out result) ? result : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform) copy = c is RectTransform ? Transform.MakeRect(go) : go.transform;
                else
                {
                    copy = Component.Owner(go, () => (Component)Activator.CreateInstance(c.GetType(), true));
                    go.m_Components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }
    }
}

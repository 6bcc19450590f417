// Part of the Unity engine stand-in: builds prefabs from plain view files (<Name>.view.json, see FORMATS.md) and fills
// unset references as a real prefab would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Views
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // A component type by full or short name, from every loaded assembly.
        internal static Type ResolveType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name);
            if (t == null)
            {
                var shortMatches = all.Where(x => x.Name == name).ToArray();
                t = shortMatches.FirstOrDefault(x => x.Assembly != typeof(Object).Assembly) ?? shortMatches.FirstOrDefault();
                if (shortMatches.Length > 1) Debug.LogWarning("View: type name " + name + " is ambiguous, using " + t.FullName);
            }
            if (t != null) s_Types[name] = t;
            return t;
        }

        internal static GameObject LoadView(string file, string name)
        {
            var ctx = new Context();
            GameObject root;
            try { root = Build(JObject.Parse(File.ReadAllText(file)), null, name, ctx); }
            catch (Exception e) { Debug.LogError("View " + file + ": " + e.Message); return null; }
            ctx.Root = root;
            foreach (var later in ctx.References) later();
            foreach (var c in ctx.Components) Serialization.Fill(c, c.gameObject, 0, new List<Type> { c.GetType() });
            return root;
        }

        // For hosts building a scene root: adds the component, fills its unset references, then wakes it.
        internal static Component AddFilled(GameObject go, Type type)
        {
            Component c;
            Runtime.s_Suspended++;
            try
            {
                var before = go.m_Components.ToList();
                c = go.AddComponentNoAwake(type);
                foreach (var added in go.m_Components.Except(before).ToArray()) Serialization.Fill(added, go, 0, new List<Type> { added.GetType() });
            }
            finally { Runtime.s_Suspended--; }
            Runtime.Activate(go);
            return c;
        }

        sealed class Context
        {
            public GameObject Root;
            public readonly List<Action> References = new List<Action>();
            public readonly List<Component> Components = new List<Component>();
        }

        static GameObject Build(JObject node, Transform parent, string fallbackName, Context ctx)
        {
            var go = new GameObject((string)node["name"] ?? fallbackName, true);
            if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            if (node["active"] != null) go.m_ActiveSelf = (bool)node["active"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            var claimed = new List<Component>();
            foreach (JObject entry in (JArray)node["components"] ?? new JArray())
            {
                var typeName = (string)entry["type"];
                var type = typeName == null ? null : ResolveType(typeName);
                if (type == null) { Debug.LogError("View: unknown component type " + typeName); continue; }
                var c = go.m_Components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponentNoAwake(type);
                if (c == null) continue;
                claimed.Add(c);
                if (!ctx.Components.Contains(c)) ctx.Components.Add(c);
                foreach (var p in entry.Properties()) if (p.Name != "type") SetMember(c, p.Name, p.Value, ctx);
            }
            foreach (var c in go.m_Components) if (!ctx.Components.Contains(c)) ctx.Components.Add(c);
            foreach (JObject child in (JArray)node["children"] ?? new JArray()) Build(child, go.transform, "GameObject", ctx);
            return go;
        }

        // Sets a field (or the m_-prefixed field, or a property) named key.
        static void SetMember(object target, string key, JToken value, Context ctx)
        {
            var type = target.GetType();
            FieldInfo field = null;
            for (var t = type; field == null && t != null; t = t.BaseType)
                field = t.GetField(key, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     ?? t.GetField("m_" + char.ToUpperInvariant(key[0]) + key.Substring(1), BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo prop = field != null ? null : type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null && (prop == null || !prop.CanWrite)) { Debug.LogWarning("View: " + type.Name + " has no member " + key); return; }
            var memberType = field != null ? field.FieldType : prop.PropertyType;
            // null: a reference the prefab leaves at None, which the fill below does not give an object.
            if (value.Type == JTokenType.Null && field != null) { Serialization.KeepNone(target, field); return; }
            Action<object> set = v => { if (field != null) field.SetValue(target, v); else prop.SetValue(target, v); };
            if (typeof(UnityEventBase).IsAssignableFrom(memberType) && value is JArray)
            {
                var ev = (UnityEventBase)(field != null ? field.GetValue(target) : prop.GetValue(target)) ?? (UnityEventBase)Activator.CreateInstance(memberType, true);
                foreach (JObject call in (JArray)value) ev.m_PersistentCalls.Add(PersistentCall(call, ctx));
                set(ev);
                return;
            }
            Convert(value, memberType, set, ctx);
        }

        static PersistentCall PersistentCall(JObject call, Context ctx)
        {
            var pc = new PersistentCall { methodName = (string)call["method"] };
            var targetPath = (string)call["target"] ?? "";
            var componentName = (string)call["component"];
            ctx.References.Add(() =>
            {
                var go = Find(ctx.Root, targetPath);
                if (go == null) { Debug.LogError("View: no object " + targetPath + " for " + pc.methodName); return; }
                if (componentName == null) { pc.target = go; return; }
                var ct = ResolveType(componentName);
                pc.target = ct == null ? null : go.GetComponent(ct);
                if (pc.target == null) Debug.LogError("View: no " + componentName + " on " + targetPath + " for " + pc.methodName);
            });
            var arg = call["arg"];
            if (call["object"] != null)
            {
                pc.mode = PersistentListenerMode.Object;
                Convert(call["object"], typeof(Object), v => pc.objectArgument = (Object)v, ctx);
            }
            else if (arg == null) pc.mode = (bool?)call["dynamic"] == true ? PersistentListenerMode.EventDefined : PersistentListenerMode.Void;
            else if (arg.Type == JTokenType.Integer) { pc.mode = PersistentListenerMode.Int; pc.intArgument = (int)arg; }
            else if (arg.Type == JTokenType.Float) { pc.mode = PersistentListenerMode.Float; pc.floatArgument = (float)arg; }
            else if (arg.Type == JTokenType.Boolean) { pc.mode = PersistentListenerMode.Bool; pc.boolArgument = (bool)arg; }
            else { pc.mode = PersistentListenerMode.String; pc.stringArgument = (string)arg; }
            return pc;
        }

        // A path inside the view: "" or "." is the root, "A/B" a descendant; inactive objects too.
        static GameObject Find(GameObject root, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return root;
            var t = root.transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        // Converts a JSON value to the member type and hands it to set (references: once the whole view is built).
        static void Convert(JToken value, Type type, Action<object> set, Context ctx)
        {
            if (value == null || value.Type == JTokenType.Null) { set(null); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var s = (string)value;
                if (s.StartsWith("@")) { var asset = Resources.Load(s.Substring(1), type == typeof(Object) ? typeof(GameObject) : type); set(asset); return; }
                ctx.References.Add(() =>
                {
                    var parts = s.Split(':');
                    var go = Find(ctx.Root, parts[0]);
                    Object r = go;
                    if (go != null && parts.Length > 1) r = go.GetComponent(ResolveType(parts[1]));
                    else if (go != null && typeof(Component).IsAssignableFrom(type)) r = go.GetComponent(type);
                    if (r == null) Debug.LogError("View: no " + type.Name + " at " + s);
                    set(r);
                });
                return;
            }
            var elem = Serialization.ElementType(type);
            if (elem != null)
            {
                var items = ((JArray)value).ToArray();
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (var item in items) list.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
                Action finish = () =>
                {
                    if (type.IsArray) { var a = Array.CreateInstance(elem, list.Count); list.CopyTo(a, 0); set(a); }
                    else set(list);
                };
                for (int i = 0; i < items.Length; i++) { int k = i; Convert(items[i], elem, v => { list[k] = v; finish(); }, ctx); }
                finish();
                return;
            }
            if (type.IsEnum) { set(value.Type == JTokenType.String ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, (long)value)); return; }
            if (type.IsPrimitive || type == typeof(string)) { set(value.ToObject(type)); return; }
            // Unity structs and serializable classes: [x, y, ...] by field order, or {"field": value}.
            var obj = Activator.CreateInstance(type, true);
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (value is JArray)
            {
                var arr = (JArray)value;
                for (int i = 0; i < arr.Count && i < fields.Length; i++) fields[i].SetValue(obj, arr[i].ToObject(fields[i].FieldType));
                set(obj);
                return;
            }
            if (!type.IsValueType) Serialization.InitDefaults(obj);
            foreach (var p in ((JObject)value).Properties()) SetMember(obj, p.Name, p.Value, ctx);
            if (type.IsValueType)
                ctx.References.Add(() => set(obj));
            set(obj);
        }
    }
}

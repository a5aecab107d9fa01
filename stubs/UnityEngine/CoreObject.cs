// Stand-in for the Unity engine (UnityEngine.Object and the inspector attributes), written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        [NonSerialized] internal int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        /// <summary>
        /// Unity prints the full type name with its namespace, as in "Cube
        /// (UnityEngine.GameObject)", while this stub prints only the short type name, as in "Cube
        /// (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return IsAlive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aa = IsAlive(a), ba = IsAlive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, Time.time + t); }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// This stub's body is empty, so it does nothing with the object. In Unity the call keeps
        /// the object's root from being destroyed when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { found.Add(go); continue; }
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            // An array of the asked type, as Unity's, so that (T[])FindObjectsOfType(typeof(T)) casts.
            var typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, null, null, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation, true); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, position, rotation, true); }
        public static Object Instantiate(Object original) { return Clone(original, null, null, null, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation, true); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null, null, false); }

        // Clones a GameObject hierarchy (or a component's, or a ScriptableObject); references into the original point at the clone.
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CopyInstance(so, map);
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var clone = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component oc && pair.Value is Component cc && !(oc is Transform)) CopyFields(oc, cc, map);
            foreach (var pair in map)
                if (pair.Key is Transform ot && pair.Value is Transform ct) CopyFields(ot, ct, map);
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            t.SetParent(parent, false);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent != null && worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            Engine.Register(clone);
            clone.ActivateTree();
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.activeSelf = src.activeSelf;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component nc = c is Transform ? (c.GetType() == go.transform.GetType() ? go.transform : go.ReplaceTransform(c.GetType())) : (Component)CopyInstance(c, map);
                if (!(c is Transform)) { nc.gameObject = go; go.components.Add(nc); }
                map[c] = nc;
            }
            foreach (Transform child in src.transform.Children())
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentInternal = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static object CopyInstance(object src, Dictionary<object, object> map)
        {
            object copy;
            try { copy = Activator.CreateInstance(src.GetType(), true); }
            catch (MissingMethodException) { copy = RuntimeHelpers_GetUninitialized(src.GetType()); }
            map[src] = copy;
            return copy;
        }

        static object RuntimeHelpers_GetUninitialized(Type t) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static IEnumerable<FieldInfo> InstanceFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // Unity copies serialized fields: public or [SerializeField] ones of the game's classes, all state of the engine's.
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return IsEngineType(f.DeclaringType);
            if (IsEngineType(f.DeclaringType)) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsSerializable && !t.IsGenericType && !t.IsArray);
        }

        // As Unity's serializer does for a new component or asset: null serialized strings, lists, arrays and [Serializable] classes become empty.
        internal static void FillSerialized(object obj, int depth = 0)
        {
            foreach (var f in InstanceFields(obj.GetType()))
            {
                var t = f.FieldType;
                if (!IsSerialized(f) || IsEngineType(f.DeclaringType) || f.GetValue(obj) != null) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var v = Activator.CreateInstance(t);
                    FillSerialized(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in InstanceFields(src.GetType()))
                if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v is Delegate d) return Rebound(d, map);
            if (v == null || v is string) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType ? !IsEngineType(t) && t.IsSerializable : t.IsSerializable && !(v is IDictionary))
            {
                var copy = t.IsValueType ? v : RuntimeHelpers_GetUninitialized(t);
                foreach (var f in InstanceFields(t))
                    if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // A listener that the original holds calls the copy's own objects, as Unity remaps a prefab's persistent calls;
        // a lambda's captured objects are remapped likewise.
        static Delegate Rebound(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            if (d.GetInvocationList().Length != 1) return d;
            if (target is Object uo) { if (!map.TryGetValue(uo, out target)) return d; }
            else if (target != null && target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                target = RuntimeHelpers_GetUninitialized(target.GetType());
                foreach (var f in InstanceFields(target.GetType())) f.SetValue(target, CopyValue(f.GetValue(d.Target), map, 9));
            }
            else return d;
            return Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The Header, Tooltip, Space, Range and RequireComponent constructors here throw their
    /// arguments away, and each of these attributes derives straight from Attribute. Unity keeps
    /// each argument in a field of the attribute. Its Header, Tooltip, Space and Range attributes
    /// derive from PropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type a, Type b) { } }
}

// Unity engine stand-in: Object identity, destruction, search and Instantiate (deep copy with references
// inside the copy pointing at the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = string.Empty;

        public Object() { Host.Register(this); }

        public virtual string name { get => objName; set => objName = value ?? string.Empty; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && !this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        // Unity destroys at the end of the frame; outside a frame the object goes at once.
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (Host.InFrame) Host.DeferDestroy(obj);
            else DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go: go.DestroyGameObject(); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'."); return;
                case Component c: c.gameObject?.RemoveComponent(c); break;
            }
            obj.destroyed = true;
            Host.Unregister(obj);
        }

        public static Object FindObjectOfType(Type type) => FindSceneObjectsOfType(type).FirstOrDefault();

        // The array's runtime type is the asked type, so `as GameObject[]` works.
        public static Object[] FindSceneObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Host.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (c is not Behaviour b || b.enabled)) found.Add(c);
            }
            return Host.TypedArray(type, found);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Cloner.Clone(c.gameObject, map);
                return (T)map[c];
            }
            // A Mesh or other engine-type asset gets none of its engine-held data copied (for
            // example a Mesh copy has no vertices), whereas Unity's Instantiate copies an asset's
            // whole contents.
            var copy = (T)Activator.CreateInstance(original.GetType(), true);
            Cloner.CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    // Deep copy of a GameObject hierarchy the way Unity's Instantiate does it: public fields are copied,
    // references into the copied hierarchy are pointed at the copy, private state starts fresh.
    static class Cloner
    {
        public static GameObject Clone(GameObject original) => Clone(original, new Dictionary<Object, Object>());

        public static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = CreateShells(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.AwakeTree();
            return copy;
        }

        static GameObject CreateShells(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, inactiveShell: true);
            go.tag = src.tag;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                map[c] = go.AddComponentShell(c.GetType());
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                CreateShells(child.gameObject, go.transform, map);
                var childCopy = (GameObject)map[child.gameObject];
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
            }
            go.SetActiveSelfRaw(src.activeSelf);
            return go;
        }

        public static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Component sc && dst is Component dc) sc.CopyEngineState(dc, map);
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                // Only public fields are copied, so private fields marked SerializeField start at
                // their defaults in the copy, unlike Unity, which copies them as well.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        public static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) list.Add(CopyValue(e, map));
                    return list;
                default:
                    Type t = v.GetType();
                    if (!t.IsClass || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
                    object copy = Activator.CreateInstance(t, true);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                        if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map));
                    return copy;
            }
        }
    }
}

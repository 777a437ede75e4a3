// Stand-in for UnityEngine (Unity 4): Object.Instantiate — copies a hierarchy the way Unity's
// serializer does, remapping references inside the copy. Written for this project; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> plans = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot is null)
            {
                Object copy = original.CloneAsset();
                copy.m_Destroyed = false; copy.m_DestroyQueued = false;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Structure(srcRoot, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            Transform rt = root.m_Transform;
            rt.SetDirty();
            if (place) { rt.m_LocalPosition = position; rt.m_LocalRotation = rotation.Normalized(); }
            if (root.m_ActiveSelf) Runtime.ActiveChanged(root, false);
            return (Object)map[original];
        }

        static GameObject Structure(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.m_Name, true) { m_Layer = src.m_Layer, m_Tag = src.m_Tag, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = g;
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    var t = new Transform { m_GameObject = g };
                    g.m_Transform = t;
                    g.m_Components.Add(t);
                    t.m_Parent = parent;
                    if (!(parent is null)) parent.m_Children.Add(t);
                    copy = t;
                }
                else copy = g.AddComponentInternal(c.GetType(), false);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.m_Transform.m_Children)
                if (!child.m_Destroyed) Structure(child.m_GameObject, g.m_Transform, map, pairs);
            return g;
        }

        // Fields Instantiate copies for a type: all fields of stand-in classes (except [NoClone]);
        // for other classes what Unity serializes (public or [SerializeField], not [NonSerialized],
        // not readonly/const, of a serializable type).
        static FieldInfo[] Plan(Type type)
        {
            if (plans.TryGetValue(type, out var plan)) return plan;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool stand = t.Assembly == stubs;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NoCloneAttribute), false)) continue;
                    if (!stand)
                    {
                        if (f.IsInitOnly || NotSerialized(f)) continue;
                        if (!f.IsPublic && !HasSerializeField(f)) continue;
                        if (!Serializable(f.FieldType, 0)) continue;
                    }
                    list.Add(f);
                }
            }
            plan = list.ToArray();
            plans[type] = plan;
            return plan;
        }

#pragma warning disable SYSLIB0050
        static bool NotSerialized(FieldInfo f) { return (f.Attributes & FieldAttributes.NotSerialized) != 0; }
#pragma warning restore SYSLIB0050

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (var a in f.GetCustomAttributes(false))
                if (a.GetType().Name == "SerializeField" || a.GetType().Name == "SerializeFieldAttribute") return true;
            return false;
        }

        static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == stubs && t.IsValueType) return true;
            if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), 1);
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], 1);
            return IsPlainSerializable(t);
        }

        static bool IsPlainSerializable(Type t)
        {
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Plan(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] class type stays null in the copy, whereas Unity's
            // serializer, which has no null for such classes, gives the clone a new instance.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            // Plain objects reached twice map to one copy here, so fields that shared an object in
            // the original share one in the clone, and cycles stop here. Unity writes such objects
            // inline, giving each field its own copy and cutting nesting at a depth limit.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr && arr.Rank == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(Copy(arr.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = nl;
                foreach (var e in src) nl.Add(Copy(e, map));
                return nl;
            }
            if (IsPlainSerializable(t))
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}

// Stand-in for UnityEngine.GameObject (Unity 4): components, activation, tags, layers, Find, SendMessage.
// Written for this project; it is not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject(string name)
        {
            m_Name = name ?? "";
            Runtime.RegisterObject(this);
            var t = new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
        }

        // Used by Instantiate: no Transform yet.
        internal GameObject(string name, bool bare)
        {
            m_Name = name ?? "";
            Runtime.RegisterObject(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Any string becomes the tag here, and null becomes Untagged. Unity throws for a tag that
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (GameObject g = this; ; )
                {
                    if (!g.m_ActiveSelf) return false;
                    Transform p = g.m_Transform.m_Parent;
                    if (p is null) return true;
                    g = p.m_GameObject;
                }
            }
        }
        internal bool InScene { get { return !m_IsPrefab && !m_Destroyed; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Runtime.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponentInternal(typeof(T), true);
        }

        internal Component AddComponentInternal(Type type, bool lifecycle)
        {
            if (type.IsAbstract || type == typeof(Transform))
                throw new ArgumentException("AddComponent: cannot add " + type.Name);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Runtime.RegisterComponent(c);
            if (lifecycle && c is MonoBehaviour mb && InScene && activeInHierarchy)
                Runtime.AwakeAndEnable(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            var list = m_Components;
            for (int i = 0; i < list.Count; i++)
                if (list[i] is T t && !list[i].m_Destroyed) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            return FindInChildren<T>(this);
        }

        static T FindInChildren<T>(GameObject g)
        {
            T found = g.GetComponent<T>();
            if (found != null) return found;
            var ch = g.m_Transform.m_Children;
            for (int i = 0; i < ch.Count; i++)
            {
                GameObject c = ch[i].m_GameObject;
                if (!c.m_ActiveSelf) continue;
                found = FindInChildren<T>(c);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            if (activeInHierarchy) CollectInChildren(this, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(GameObject g, List<T> result)
        {
            foreach (var c in g.m_Components) if (c is T t && !c.m_Destroyed) result.Add(t);
            var ch = g.m_Transform.m_Children;
            for (int i = 0; i < ch.Count; i++)
                if (ch[i].m_GameObject.m_ActiveSelf) CollectInChildren(ch[i].m_GameObject, result);
        }

        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var g in Runtime.objects)
                    if (g.InScene && g.m_Name == name && g.activeInHierarchy) return g;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (var g in Runtime.objects)
            {
                if (!g.InScene || g.m_Name != parts[0]) continue;
                if (rootOnly && !(g.m_Transform.m_Parent is null)) continue;
                GameObject hit = parts.Length == 1 ? g : g.m_Transform.Find(parts[1])?.m_GameObject;
                if (!(hit is null) && hit.activeInHierarchy) return hit;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var g in Runtime.objects)
                if (g.InScene && g.m_Tag == tag && g.activeInHierarchy) list.Add(g);
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!m_Destroyed && activeInHierarchy)
            {
                foreach (var c in m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && Runtime.SendTo(mb, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }
    }
}

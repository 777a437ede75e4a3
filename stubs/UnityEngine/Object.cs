// Stand-in for UnityEngine.Object (Unity 4): names, deferred Destroy, "destroyed equals null", Instantiate.
// Written for this project; it is not Unity.
using System;

namespace UnityEngine
{
    // Marks stand-in bookkeeping fields that Instantiate must not copy.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCloneAttribute : Attribute { }

    public class Object
    {
        internal string m_Name = "";
        [NoClone] internal bool m_Destroyed;
        [NoClone] internal bool m_DestroyQueued;

        public string name
        {
            get { return this is Component c && !(c.m_GameObject is null) ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && !(c.m_GameObject is null)) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        internal static bool Alive(Object o) { return !(o is null) && !o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return Alive(exists); }

        public static bool operator ==(Object a, Object b)
        {
            if (b is null) return !Alive(a);
            if (a is null) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            if (other is null) return !Alive(this);
            return ReferenceEquals(this, other);
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            Runtime.pendingDestroy.Add(obj);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, true, position, rotation);
        }

        // Copy of a non-scene asset (Material, Texture2D, ...) for Instantiate.
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }
    }
}

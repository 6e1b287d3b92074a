// Stand-in for the engine's 3D physics queries (Physics, Collider, BoxCollider, Collider2D, Ray, RaycastHit, LayerMask;
// engine not available here): rays are tested against box colliders with real maths; no bodies move.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        // The project's layer names are not here: the engine's own layers, then each new name takes the next free user layer.
        static readonly List<string> s_Layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int iLayer = s_Layers.IndexOf(layerName);
            if (iLayer >= 0) return iLayer;
            if (s_Layers.Count >= 32) return -1;
            s_Layers.Add(layerName);
            return s_Layers.Count - 1;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // A collider of no known shape is hit by nothing.
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled) return false;

            // Into the box's own space; t stays the world distance along the (unit) ray direction.
            Transform t = transform;
            Quaternion qInverse = Quaternion.Inverse(t.rotation);
            Vector3 vScale = t.lossyScale;
            // A box scaled to nothing has no inside to hit.
            if (vScale.x == 0f || vScale.y == 0f || vScale.z == 0f) return false;
            Vector3 vOrigin = Divide(qInverse * (ray.origin - t.position), vScale) - center;
            Vector3 vDirection = Divide(qInverse * ray.direction, vScale);

            float fNear = 0f, fFar = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float fHalf = Mathf.Abs(size[i]) * 0.5f;
                if (Mathf.Abs(vDirection[i]) < 1E-09f)
                {
                    if (vOrigin[i] < -fHalf || vOrigin[i] > fHalf) return false;
                    continue;
                }
                float t1 = (-fHalf - vOrigin[i]) / vDirection[i];
                float t2 = (fHalf - vOrigin[i]) / vDirection[i];
                if (t1 > t2) { float f = t1; t1 = t2; t2 = f; }
                fNear = Mathf.Max(fNear, t1);
                fFar = Mathf.Min(fFar, t2);
                if (fNear > fFar) return false;
            }
            hitInfo.collider = this;
            hitInfo.distance = fNear;
            hitInfo.point = ray.GetPoint(fNear);
            return true;
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast".
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        // The nearest hit on an enabled collider, on an active object of a layer in the mask, within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool bHit = false;
            foreach (Collider pCollider in Object.FindObjectsOfType<Collider>())
            {
                if (!pCollider.enabled || (layerMask & (1 << pCollider.gameObject.layer)) == 0) continue;
                RaycastHit hit;
                if (pCollider.Raycast(ray, out hit, maxDistance) && (!bHit || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    bHit = true;
                }
            }
            return bHit;
        }
    }
}

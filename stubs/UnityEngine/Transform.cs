// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): Transform (hierarchy, position and scale; rotation kept as euler angles that do not turn child positions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Internal here, whereas Unity exposes localEulerAngles as public.
        /// </summary>
        internal Vector3 localEulerAngles;

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set { localPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale); }
        }

        public Vector3 eulerAngles
        {
            // World angles are the sum of parent and local euler angles, which matches Unity only
            // for turns about one shared axis; Unity composes the rotations.
            get { return Wrap(parentT == null ? localEulerAngles : parentT.eulerAngles + localEulerAngles); }
            set { localEulerAngles = Wrap(parentT == null ? value : value - parentT.eulerAngles); }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (parentT == value) return;
                Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = pos;
                localScale = parentT == null ? scale : Divide(scale, parentT.lossyScale);
                eulerAngles = euler;
                EngineHost.Refresh(gameObject);
            }
        }

        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        static Vector3 Wrap(Vector3 e) => new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
    }
}

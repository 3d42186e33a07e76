// Stand-in for Unity's Transform, RectTransform and Camera: positions and rotations in a hierarchy, and a
// perspective camera that projects the world onto a 1920 x 1080 screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Children follow their parent: their world position and rotation are reckoned from it.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentT; }
            set
            {
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition; }
            set { localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        internal IEnumerable<Transform> Hierarchy()
        {
            return children.ToList().SelectMany(c => c.Hierarchy()).Prepend(this);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Camera : Component
    {
        const float FieldOfView = 60, Width = 1920, Height = 1080;

        /// <summary>
        /// Pixels from the bottom left corner, and the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Height / 2 / (float)Math.Tan(FieldOfView * Math.PI / 360);
            return new Vector3(Width / 2 + p.x / p.z * focal, Height / 2 + p.y / p.z * focal, p.z);
        }
    }
}

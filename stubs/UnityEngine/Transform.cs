// Stand-in for UnityEngine's Transform and RectTransform, in 2D: a position, a scale and a rotation
// about z, each relative to the parent. A plain replacement written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public float localAngle;

        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting the parent keeps the world position and rotation, as Unity does.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            // Unlike Unity, which also keeps the world scale as far as it can, this setter leaves
            // localScale as it was, so lossyScale changes with the new parent's scale.
            set
            {
                Vector3 worldPosition = position;
                float worldAngle = angle;
                SetParentQuietly(value);
                position = worldPosition;
                angle = worldAngle;
            }
        }

        internal void SetParentQuietly(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        internal float angle
        {
            get { return parentTransform == null ? localAngle : parentTransform.angle + localAngle; }
            set { localAngle = parentTransform == null ? value : value - parentTransform.angle; }
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 right
        {
            get { return Turn(Vector3.right, angle); }
            set { angle = Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + Turn(Vector3.Scale(localScale, point), localAngle);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = (parentTransform == null ? point : parentTransform.InverseTransformPoint(point)) - localPosition;
            local = Turn(local, -localAngle);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        /// <summary>
        /// The x and y angles are ignored here, unlike Unity, which turns about all three axes;
        /// only the 2D angle about z changes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localAngle += zAngle;
        }

        /// <summary>
        /// Moves along the object's own axes, as Unity's default Space.Self does.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += Turn(translation, angle);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad), sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public class RectTransform : Transform
    {
    }
}

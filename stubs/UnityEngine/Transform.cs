// Stand-in for the Unity engine's Transform and RectTransform: a hierarchy of positions and scales,
// without rotation. A RectTransform's rect comes from its sizeDelta around a centred pivot.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Setting the parent keeps the world position and scale, as Unity's setter does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                Vector3 worldPosition = position, worldScale = lossyScale;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                localScale = value is null ? worldScale : Divide(worldScale, value.lossyScale);
                position = worldPosition;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null
                ? localPosition
                : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 lossyScale =>
            parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetAsFirstSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public Vector3 InverseTransformPoint(Vector3 point) => Divide(point - position, lossyScale);

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>The upper right corner relative to the anchor, with anchors and pivot centred.</summary>
        public Vector2 offsetMax => (Vector2)localPosition + sizeDelta / 2;
    }
}

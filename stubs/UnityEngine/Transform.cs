// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy (parent, children) and the
// local position, rotation and scale; world values are parent world * TRS(local).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => parentRef == null ? _localPosition : parentRef.localToWorldMatrix.MultiplyPoint3x4(_localPosition);
            set => _localPosition = parentRef == null ? value : parentRef.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentRef == null ? _localRotation : parentRef.rotation * _localRotation;
            set => _localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }

        // Approximation as Unity's: the product of the scales up the hierarchy.
        public Vector3 lossyScale => parentRef == null ? _localScale : Vector3.Scale(parentRef.lossyScale, _localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return parentRef == null ? local : parentRef.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        // Turns the forward axis towards the point, keeping world up as up.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        // --- Hierarchy ---

        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Moves this transform to the end of its parent's children (activation goes in that order).
        public void SetAsLastSibling()
        {
            // A root transform keeps its place here, as the stub keeps no list of scene roots; in
            // Unity it moves to the end of the scene's root objects.
            if (parentRef != null)
            {
                parentRef.children.Remove(this);
                parentRef.children.Add(this);
            }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (Transform t = parent; t != null; t = t.parentRef)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObjectRef.activeInHierarchy;

            // Unlike Unity, which sends OnTransformParentChanged to the moved transform's
            // components, the stub reports only activation changes after a reparent.
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            bool isActive = gameObjectRef.activeInHierarchy;
            if (isActive && !wasActive)
            {
                EngineHost.Activate(gameObjectRef);
            }
            else if (wasActive && !isActive)
            {
                EngineHost.Deactivate(gameObjectRef);
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        // Moves this transform under `parent` (null: the root) without messages or value changes.
        internal void AttachTo(Transform parent)
        {
            parentRef?.children.Remove(this);
            parentRef = parent;
            parent?.children.Add(this);
        }

        internal void CopyLocalValues(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }

        // Puts `other` in this transform's place in the hierarchy (the RectTransform swap).
        internal void ReplaceWith(Transform other)
        {
            if (parentRef != null)
            {
                int index = parentRef.children.IndexOf(this);
                parentRef.children[index] = other;
                other.parentRef = parentRef;
                parentRef = null;
            }
            foreach (Transform child in children)
            {
                child.parentRef = other;
                other.children.Add(child);
            }
            children.Clear();
        }
    }

    // UI transform: positions are in screen pixels; anchoredPosition is localPosition's x and y.
    public class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>
        /// The stub has no anchors or pivot, so this is the local x and y; in Unity it is the
        /// pivot's offset from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}

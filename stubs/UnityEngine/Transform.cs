// A stand-in for the Unity engine: positions through scaled parents, no rotation but a look direction.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => _parent;
        public Vector3 forward { get; private set; } = new Vector3(0, 0, 1);
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition);
            set
            {
                if (_parent is null)
                {
                    _localPosition = value;
                    return;
                }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                _localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        // Keeps the world position, as Unity's default does.
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Attach(p);
            position = pos;
        }

        internal void Attach(Transform p)
        {
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }

        public void Translate(Vector3 translation)
        {
            position += translation;
        }

        // Without rotation, self and world space move alike.
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += translation;
        }

        /// <summary>
        /// Only the forward direction is stored, and no rotation is kept. Children and positions
        /// stay as they were, unlike Unity, where LookAt rotates the transform and carries its
        /// children with it.
        /// </summary>
        public void LookAt(Vector3 worldPosition)
        {
            forward = (worldPosition - position).normalized;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}

// A stand-in for the Unity engine: animators, curves, particles, renderers, colliders and attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Component
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        // Parameter -> method that the clip's animation event calls on this object.
        [SerializeField] private Dictionary<string, string> _events = new Dictionary<string, string>();

        public void SetBool(string name, bool value)
        {
            _values[name] = value;
            if (value && _events.TryGetValue(name, out string method))
                Engine.Send(gameObject, method, null, false);
        }

        public bool GetBool(string name) => _values.TryGetValue(name, out object v) && v is true;
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetInteger(string name, int value) => _values[name] = value;
        public void AddEvent(string parameter, string method) => _events[parameter] = method;
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Linear between keys, held at the ends.
    public class AnimationCurve
    {
        readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        public float Evaluate(float time)
        {
            for (int i = 1; i < _keys.Length; i++)
                if (time < _keys[i].time)
                    return Mathf.Lerp(_keys[i - 1].value, _keys[i].value, (time - _keys[i - 1].time) / (_keys[i].time - _keys[i - 1].time));
            return _keys[_keys.Length - 1].value;
        }
    }

    // Holds the particles that Emit gives it and simulates nothing else.
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        readonly List<Particle> _particles = new List<Particle>();

        // Nothing is drawn, so playing shows nothing.
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                _particles.Add(new Particle { position = transform.position });
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            _particles.AddRange(particles.Take(size));
        }
    }

    public class MeshRenderer : Component
    {
        public int sortingOrder;
        public int sortingLayerID;
    }

    // A circle: radius times its object's scale.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
        internal float WorldRadius => radius * Math.Abs(transform.lossyScale.x);
    }

    public class SpriteRenderer : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Gradient
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }
}

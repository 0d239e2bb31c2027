using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the particles of the ParticleSystem beside it in a straight line toward the targets (the
/// takers near the player).
/// </summary>
public class particleAttractorLinear : MonoBehaviour
{
    [SerializeField] private float _speed = 5;
    public List<Transform> targets = new List<Transform>();
    public List<Transform> targetsToBeAdded = new List<Transform>();
    public List<Transform> targetsToBeRemoved = new List<Transform>();
    private ParticleSystem _system;
    private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1000];

    void Awake()
    {
        _system = GetComponent<ParticleSystem>();
    }

    public void Init()
    {
        targets.Clear();
        targetsToBeAdded.Clear();
        targetsToBeRemoved.Clear();
    }

    void LateUpdate()
    {
        // Changes are queued by dots during the frame and applied here once, so targets is never
        // changed while it is enumerated; destroyed targets go too.
        foreach (Transform t in targetsToBeRemoved)
        {
            targets.Remove(t);
        }
        targets.AddRange(targetsToBeAdded);
        targets.RemoveAll(t => t == null);
        targetsToBeAdded.Clear();
        targetsToBeRemoved.Clear();

        if (targets.Count == 0)
            return;
        int count = _system.GetParticles(_particles);
        for (int i = 0; i < count; i++)
        {
            // Particles are shared out between the targets in turn.
            Vector3 target = targets[i % targets.Count].position;
            _particles[i].position = Vector3.Lerp(_particles[i].position, target, _speed * Time.deltaTime);
        }
        _system.SetParticles(_particles, count);
    }
}

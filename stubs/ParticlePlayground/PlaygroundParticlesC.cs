// Stands for Particle Playground's PlaygroundParticlesC (a particle emitter component) and the manipulator/source types the scripts set; no particles are simulated.
using System.Collections.Generic;
using UnityEngine;

namespace ParticlePlayground
{
    public enum SOURCEC
    {
        State,
        Transform,
        WorldObject
    }

    // A transform reference kept by a manipulator.
    public class PlaygroundTransformC
    {
        public Transform transform;

        public void SetFromTransform(Transform newTransform)
        {
            transform = newTransform;
        }
    }

    public class ManipulatorObjectC
    {
        public PlaygroundTransformC transform = new PlaygroundTransformC();
    }

    // The object particles are emitted from when source is WorldObject.
    public class WorldObject
    {
        public GameObject gameObject;
    }

    public class PlaygroundParticlesC : MonoBehaviour
    {
        public SOURCEC source = SOURCEC.State;
        public Transform sourceTransform;
        public WorldObject worldObject = new WorldObject();
        public List<ManipulatorObjectC> manipulators = new List<ManipulatorObjectC>();
        public Renderer particleSystemRenderer;
        public Gradient lifetimeColor = new Gradient();

        // Seconds a particle lives; a non-looping emission is done after one lifetime.
        public float lifetime = 5f;
        public bool emit = true;
        public bool loop = true;
        public bool disableOnDone;

        private float _emissionTime;
        private bool _wasEmitting;

        private void Awake()
        {
            if (particleSystemRenderer == null)
            {
                particleSystemRenderer = GetComponent<Renderer>();
            }
        }

        // Turns emission on or off; turning it on restarts a non-looping emission.
        public void Emit(bool setEmission)
        {
            emit = setEmission;
            _emissionTime = 0f;
            _wasEmitting = setEmission;
        }

        private void Update()
        {
            if (!emit)
            {
                _wasEmitting = false;
                return;
            }
            if (!_wasEmitting)
            {
                _wasEmitting = true;
                _emissionTime = 0f;
            }
            if (loop)
            {
                return;
            }

            _emissionTime += Time.deltaTime;
            if (_emissionTime >= lifetime)
            {
                emit = false;
                _wasEmitting = false;
                if (disableOnDone)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}

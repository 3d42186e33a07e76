// Stand-ins for the particle effects asset's base files that the game's effect scripts build on: no particles
// are drawn and, with no sound device, nothing is heard.
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, Collision col);
    }

    /// <summary>
    /// An effect that runs for Duration seconds and then stops; a stopped effect removes its object after
    /// StopTime seconds.
    /// </summary>
    public class FireBaseScript : MonoBehaviour
    {
        public AudioSource AudioSource;
        public float StartTime = 1f;
        public float StopTime = 2f;
        public float Duration = 2f;

        float startedAt;
        bool stopped;

        protected virtual void Awake()
        {
            AudioSource = GetComponent<AudioSource>();
        }

        protected virtual void Start()
        {
            startedAt = Time.time;
        }

        protected virtual void Update()
        {
            if (!stopped && Time.time > startedAt + Duration)
                Stop();
        }

        public virtual void Stop()
        {
            stopped = true;
            Destroy(gameObject, StopTime);
        }
    }

    /// <summary>
    /// Plays its source in a loop from Play until Stop.
    /// </summary>
    public class LoopingAudioSource
    {
        AudioSource source;

        public LoopingAudioSource(MonoBehaviour script, AudioSource audioSource, float startTime, float stopTime)
        {
            source = audioSource;
        }

        public void Play()
        {
            source?.Play();
        }

        public void Stop()
        {
            source?.Stop();
        }

        public void Update()
        {
        }
    }
}

using UnityEngine;

namespace Sounds
{
    /// <summary>
    /// Plays the AudioSource on its own GameObject, placed in the world.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class Play3DSound : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, because callers read it right after Instantiate.
        /// </summary>
        public AudioSource Source { get; private set; }

        private void Awake()
        {
            Source = GetComponent<AudioSource>();
        }

        public void Play()
        {
            Source.Play();
        }
    }
}

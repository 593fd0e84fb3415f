/*
 * Plays the named sound through SoundManager once in Start with the options set in the Inspector,
 * or logs a warning when the name is null, empty or whitespace.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Sounds
{
    public class PlaySound : MonoBehaviour
    {
        [SerializeField]
        private string soundName;
        [SerializeField]
        private SoundOptions options;

        void Start()
        {
            if(!string.IsNullOrWhiteSpace(soundName))
                SoundManager.Play(soundName, options);
            else
                Debug.LogWarning("PlaySound needs a sound name provided!");
        }
    }
}

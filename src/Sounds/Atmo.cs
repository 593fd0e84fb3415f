/*
 * Starts the looping base ambience half a second in with a six-second fade-in. Then, every
 * randomEventIntervall real seconds, it may play a random entry from randomEventSounds.
 */
using System.Collections;
using UnityEngine;

namespace Sounds
{
    public class Atmo : MonoBehaviour
    {
        [SerializeField]
        private float randomEventIntervall = 5f;
        [SerializeField]
        private float randomEventProbability = 0.15f;
        [SerializeField]
        private string[] randomEventSounds;

        void Start()
        {
            SoundManager.Play("atmo_base", new SoundOptions
            {
                delay = 0.5f,
                fadeIn = 6,
                loop = true,
                mixerGroupName = "Base"
            });

            StartCoroutine(RandomEventsRoutine());
        }

        private IEnumerator RandomEventsRoutine()
        {
            while(true)
            {
                yield return new WaitForSecondsRealtime(randomEventIntervall);

                // Random.value lies between 0 and 1, so a probability of 0.15 fires on about 15
                // percent of ticks; the pitch ends up between 0.5 and 1.5.
                if(Random.value <= randomEventProbability)
                {
                    SoundManager.Play(randomEventSounds[Random.Range(0, randomEventSounds.Length)], new SoundOptions {
                    mixerGroupName = "RandomEvents",
                    pitch = Random.value + 0.5f
                    });
                }
            }
        }
    }
}

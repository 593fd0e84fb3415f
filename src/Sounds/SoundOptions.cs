/*
 * Serializable bundle of playback values, whose default instance has every number at zero, loop
 * false and no mixer group name.
 */
namespace Sounds{
    using UnityEngine;

    [System.Serializable]
    public struct SoundOptions
    {
        public float volume;
        public bool loop;
        public string mixerGroupName;
        public float pitch;
        public float delay;
        public float fadeIn;
        public float fadeOut;
    }
}        

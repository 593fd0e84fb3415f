/*
 * Inspector-editable entry pairing a name with an AudioClip and a volume modifier, whose slider is
 * limited to 0.01 to 1, exposed through read-only properties.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Sounds {
    [Serializable]
    public class Sound {
        public string Name { get { return name; } }
        public AudioClip Clip { get { return clip; } }
        public float VolumeModifier { get { return volumeModifier; } }

        [SerializeField]
        private string name;
        [SerializeField]
        private AudioClip clip;
        [SerializeField, Range(0.01f, 1f)]
        private float volumeModifier = 1f;
    }
}

// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): sources play and schedule clips on game time,
// keeping volume and pitch; a mixer keeps its exposed values. No sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Game time here, stepping 0.02 s a frame; in Unity, dspTime is the audio system's own
        /// clock, separate from game time.
        /// </summary>
        public static double dspTime => Time.time;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        double start;
        float stoppedTime;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        double elapsed => Math.Max(AudioSettings.dspTime - start, 0);

        /// <summary>
        /// True from Play or PlayScheduled until Stop or the end of a clip that does not loop.
        /// </summary>
        public bool isPlaying => playing && (loop || clip == null || elapsed < clip.length);

        public float time
        {
            get => !playing ? stoppedTime : loop && clip ? (float)(elapsed % clip.length) : (float)elapsed;
            set
            {
                stoppedTime = value;
                start = AudioSettings.dspTime - value;
            }
        }

        public void Play()
        {
            start = AudioSettings.dspTime - stoppedTime;
            playing = true;
        }

        public void PlayScheduled(double time)
        {
            start = time;
            stoppedTime = 0;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            stoppedTime = 0;
        }

        internal override string Show() => !isPlaying ? null
            : AudioSettings.dspTime < start ? $"audio {clip} scheduled at {start:0.00}s"
            : $"audio {clip} at {time:0.00}s volume {volume:0.00} pitch {pitch:0.00}";
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned; Unity returns false when the mixer exposes no
        /// parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

// Stand-in for the Unity engine, not Unity's code: audio clips hold samples; an AudioSource plays
// nothing aloud, but its playback time advances with the frames while it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;

        public int frequency { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

        /// <summary>
        /// The stream flag is ignored here and every clip keeps all its samples in one buffer; in
        /// Unity it marks a clip whose samples a reader callback supplies as it plays.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] destination, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, destination, 0, Math.Min(destination.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
            if (isPlaying && !playing.Contains(this))
                playing.Add(this);
        }

        /// <summary>
        /// Internal here, so game code cannot call it; Unity's Stop is public.
        /// </summary>
        internal void Stop()
        {
            isPlaying = false;
            playing.Remove(this);
        }

        internal static void Clear()
        {
            playing.Clear();
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (AudioSource source in playing.ToArray())
            {
                if (source.destroyed || source.clip == null)
                {
                    source.Stop();
                    continue;
                }
                if (!source.enabled || !source.gameObject.activeInHierarchy)
                    continue;
                source.time += deltaTime;
                if (source.time >= source.clip.length)
                {
                    if (source.loop && source.clip.length > 0f)
                        source.time %= source.clip.length;
                    else
                    {
                        source.time = 0f;
                        source.Stop();
                    }
                }
            }
        }
    }
}

// Replacement for the RhythmTool asset-store plug-in, not its code: it analyses a clip's samples
// for onsets in frames of 1/30 s (the FFT comes from FftSharp) and plays the clip on the object's
// AudioSource. It builds into the game's assembly because it fills the game's Frame struct.
using System;
using System.Numerics;
using UnityEngine;

/// <summary>One band's analysis, a Frame for every 1/30 s of the song.</summary>
[Serializable]
public class Analysis
{
    public Frame[] Frames;
}

[Serializable]
public class Beat { }

/// <summary>
/// NewSong analyses the clip and then sends OnReadyToPlay to this object; Play starts the clip,
/// and CurrentFrame follows its playback.
/// </summary>
public class RhythmTool : MonoBehaviour
{
    const int framesPerSecond = 30;
    const float lowBandTop = 250f;
    const float midBandTop = 2000f;
    // Frames on each side averaged into the threshold, and how far above it an onset must be.
    const int thresholdRadius = 10;
    const float thresholdMultiplier = 1.5f;

    public Analysis Low { get; private set; }
    public Analysis Mid { get; private set; }
    public Analysis High { get; private set; }
    public int TotalFrames { get; private set; }

    public int CurrentFrame
    {
        get { return (int)(GetComponent<AudioSource>().time * framesPerSecond); }
    }

    AudioClip song;

    public void NewSong(AudioClip clip)
    {
        song = clip;
        Analyse(clip);
        SendMessage("OnReadyToPlay", SendMessageOptions.DontRequireReceiver);
    }

    public void Play()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = song;
        source.Play();
    }

    void Analyse(AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        // Frame i starts at sample i * frequency / 30; the FFT window is the next power of two.
        int size = 1;
        while (size * framesPerSecond < clip.frequency)
            size *= 2;
        TotalFrames = (int)(((long)clip.samples * framesPerSecond + clip.frequency - 1) / clip.frequency);

        float[][] magnitudes = new float[3][];
        float[][] flux = new float[3][];
        for (int band = 0; band < 3; band++)
        {
            magnitudes[band] = new float[TotalFrames];
            flux[band] = new float[TotalFrames];
        }

        FftSharp.Windows.Hanning window = new FftSharp.Windows.Hanning();
        double[] previous = null;
        for (int frame = 0; frame < TotalFrames; frame++)
        {
            double[] block = new double[size];
            for (int i = 0; i < size; i++)
            {
                long sample = (long)frame * clip.frequency / framesPerSecond + i;
                if (sample >= clip.samples)
                    break;
                for (int c = 0; c < clip.channels; c++)
                    block[i] += samples[sample * clip.channels + c] / clip.channels;
            }
            Complex[] spectrum = FftSharp.FFT.Forward(window.Apply(block));
            double[] magnitude = FftSharp.FFT.Magnitude(spectrum);
            for (int bin = 0; bin < magnitude.Length; bin++)
            {
                int band = Band(bin * (float)clip.frequency / size);
                magnitudes[band][frame] += (float)magnitude[bin];
                if (previous != null)
                    flux[band][frame] += (float)Math.Max(0, magnitude[bin] - previous[bin]);
            }
            previous = magnitude;
        }

        Low = Onsets(magnitudes[0], flux[0]);
        Mid = Onsets(magnitudes[1], flux[1]);
        High = Onsets(magnitudes[2], flux[2]);
    }

    static int Band(float frequency)
    {
        return frequency < lowBandTop ? 0 : frequency < midBandTop ? 1 : 2;
    }

    /// <summary>
    /// The threshold is the moving average of the flux around a frame; an onset is a local peak of
    /// the flux above it, and its value is how far above.
    /// </summary>
    static Analysis Onsets(float[] magnitude, float[] flux)
    {
        Frame[] frames = new Frame[flux.Length];
        for (int i = 0; i < flux.Length; i++)
        {
            int from = Math.Max(0, i - thresholdRadius), to = Math.Min(flux.Length - 1, i + thresholdRadius);
            float sum = 0;
            for (int j = from; j <= to; j++)
                sum += flux[j];
            frames[i].magnitude = magnitude[i];
            frames[i].flux = flux[i];
            frames[i].threshold = thresholdMultiplier * sum / (to - from + 1);
            bool peak = (i == 0 || flux[i] > flux[i - 1]) && (i == flux.Length - 1 || flux[i] >= flux[i + 1]);
            frames[i].onset = peak && flux[i] > frames[i].threshold ? flux[i] - frames[i].threshold : 0f;
        }
        return new Analysis { Frames = frames };
    }
}

/*
 * Serializable record of one frame's magnitude, flux, threshold, onset and trough values.
 */
using UnityEngine;

[System.Serializable]
public struct Frame
{
	public float magnitude;
	public float magnitudeSmooth;
	public float flux;
	public float threshold;
	public float onset;
	public int onsetRank;
	public float troughAvg;
}

/*
 * Jitters the object around its start position; intensity drops by 0.002 per frame from 0.1, so
 * each burst lasts about 50 frames, then resets and repeats.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour {
	
	private Vector3 initialPosition;
	private float screenshakeDecay;
    private float screenshakeIntensity;
	
	// Use this for initialization
	void Start () {
		initialPosition = transform.position;
		screenshakeIntensity = 0.1f;
		screenshakeDecay = 0.002f;
	}

	
	// Update is called once per frame
	void Update () {
	if(screenshakeIntensity > 0)
		{
			transform.position = initialPosition + Random.insideUnitSphere * screenshakeIntensity / 10;
			screenshakeIntensity -= screenshakeDecay;
		}else
		{
			screenshakeIntensity = 0.1f;
		}
		
	}
}

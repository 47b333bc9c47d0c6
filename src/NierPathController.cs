/*
 * Each frame places the object on the spline by clock time, with minute 360 mapping to 0 and 1440
 * to 1, so minute 720 gives a third; the walk animation follows each step.
 */
using UnityEngine;

public class NierPathController : MonoBehaviour
{
	public BezierSpline path;

	float sixHours = 360;
	float eighteenHours = 1080;

	void Awake()
	{
		GetComponent<Animator>().SetBool("iswalking", true);
	}

	void Update()
	{
		Vector3 targetpoint = path.GetPoint((AnalogClock.Instance.curMinute - sixHours) / eighteenHours);
		GetComponent<Animator>().SetFloat("input_x", targetpoint.x - transform.position.x);
		GetComponent<Animator>().SetFloat("input_y", targetpoint.y - transform.position.y);
		transform.position = targetpoint;
	}

}

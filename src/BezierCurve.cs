/*
 * A quadratic curve defined by three local-space points, whose results are converted to world
 * space through the object's transform.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour {
	public Vector3[] points;

    public void Reset()
    {
        points = new Vector3[]
        {
            new Vector3(1f, 0f, 0f),
		    new Vector3(2f, 0f, 0f),
		    new Vector3(3f, 0f, 0f),
        };
    }

    public Vector3 GetPoint(float t)
    {
        return transform.TransformPoint(Bezier.GetPoint(points[0], points[1], points[2], t));
    }

    public Vector3 GetVelocity(float t)
    {
        // Subtracting the position removes the translation, leaving the derivative only rotated
        // and scaled.
        return transform.TransformPoint( Bezier.GetFirstDerivative(points[0], points[1], points[2], t)) - transform.position;
    }

}

using UnityEngine;

/// <summary>
/// Cubic Bezier curves joined end to end: points 0 to 3 are the first curve, 3 to 6 the next, and
/// so on, local to this object. modes holds one entry per joint, saying how the two handles around
/// it are kept; a looped spline ends where it starts.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points;
    public BezierControlPointMode[] modes;
    public bool loop;

    /// <summary>
    /// World point at t, clamped to 0..1; each curve takes an equal share of t.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        int curveCount = (points.Length - 1) / 3;
        int i;
        t = Mathf.Clamp01(t);
        if (t >= 1f)
        {
            t = 1f;
            i = points.Length - 4;
        }
        else
        {
            t *= curveCount;
            int curve = (int)t;
            t -= curve;
            i = curve * 3;
        }
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    /// <summary>
    /// Moves one point. A joint carries both its handles with it; a handle makes the handle on the
    /// other side of its joint follow the joint's mode.
    /// </summary>
    public void SetControlPoint(int index, Vector3 point)
    {
        if (index % 3 == 0)
        {
            Vector3 delta = point - points[index];
            if (loop && (index == 0 || index == points.Length - 1))
            {
                points[1] += delta;
                points[points.Length - 2] += delta;
                points[0] = point;
                points[points.Length - 1] = point;
            }
            else
            {
                if (index > 0)
                    points[index - 1] += delta;
                if (index + 1 < points.Length)
                    points[index + 1] += delta;
            }
        }
        points[index] = point;
        EnforceMode(index);
    }

    private void EnforceMode(int index)
    {
        int modeIndex = (index + 1) / 3;
        BezierControlPointMode mode = modes[modeIndex];
        if (mode == BezierControlPointMode.Free || (!loop && (modeIndex == 0 || modeIndex == modes.Length - 1)))
            return;

        int middle = modeIndex * 3;
        int fixedIndex = Wrap(index <= middle ? middle - 1 : middle + 1);
        int enforcedIndex = Wrap(index <= middle ? middle + 1 : middle - 1);

        Vector3 tangent = points[middle] - points[fixedIndex];
        if (mode == BezierControlPointMode.Aligned)
            tangent = tangent.normalized * Vector3.Distance(points[middle], points[enforcedIndex]);
        points[enforcedIndex] = points[middle] + tangent;
    }

    // On a loop the first and last points are the same joint, so indices run over the ends.
    private int Wrap(int index)
    {
        if (index < 0)
            return points.Length - 1 + index;
        if (index >= points.Length)
            return index - points.Length + 1;
        return index;
    }
}

/*
 * Holds an ordered list of animation points; index lookups past the end return the last point.
 */
using UnityEngine;

public class AnimationPath : MonoBehaviour {

	public AnimationPoint[] points;

    public AnimationPoint GetPoint(int num)
    {
        if (num >= points.Length)
            return points [points.Length - 1];
        return points [num];
    }

    public bool HasNextPoint(int pointNum, int baleNum)
    {
        // With 5 points, pointNum 2 and baleNum 2 give 2+2+1 = 5, which still fits.
        if (pointNum + baleNum + 1 > points.Length)
            return false;
        return true;
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}

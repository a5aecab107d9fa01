/*
 * Extension helpers that map 3D positions onto the x-z ground plane and back, and convert 2D
 * points between global coordinates and a frame given by two axes and an origin.
 */
using UnityEngine;

public static class VectorUtils 
{
    public static Vector2 xz(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.z);
    }

    public static Vector3 to3D(this Vector2 vec, float height = 0)
    {
        return new Vector3(vec.x, height, vec.y);
    }

    public static Vector2 ToLocalCoordinates(this Vector2 vec, Vector2 xAxis, Vector2 yAxis, Vector2 origin)
    {
        // Get position relative to origin
        Vector2 posFromOrigin = vec - origin;

        // Axes are normalized here but not in ToGlobalCoordinates, so the round trip holds only
        // for unit, perpendicular axes; point (3,4), origin (1,1), xAxis (2,0), yAxis (0,1) gives
        // (2,3).
        var x = Vector2.Dot(xAxis.normalized, posFromOrigin);
        var y = Vector2.Dot(yAxis.normalized, posFromOrigin);

        return new Vector2(x, y);
    }

    public static Vector2 ToGlobalCoordinates(this Vector2 vec, Vector2 xAxis, Vector2 yAxis, Vector2 origin)
    {
        return vec.x * xAxis + vec.y * yAxis + origin;
    }

    public static void GetParallelAndPerpendicular(this Vector2 vec, Vector2 other, out Vector2 parallel, out Vector2 perpendicular)
    {
        // other is taken as unit length; otherwise parallel is scaled by its squared length.
        parallel = Vector2.Dot(other, vec) * other;
        perpendicular = vec - parallel;
    }

    public static Vector2 Rotate(this Vector2 vec, float angle)
    {
        angle *= Mathf.Deg2Rad;

        float cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
        Vector2 xAxis = new Vector2(cos, -sin), yAxis = new Vector2(sin, cos);

        // Rotates counterclockwise by angle degrees, so (1,0) at 90 gives (0,1).
        return new Vector2(Vector2.Dot(xAxis, vec), Vector2.Dot(yAxis, vec));
    }
}

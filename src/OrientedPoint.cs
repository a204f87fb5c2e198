/*
 * A position and rotation pair with a texture v coordinate, used to move points and directions
 * between local and world space.
 */
using UnityEngine;

public struct OrientedPoint
{
    public Vector3 position;
    public Quaternion rotation;
    public float vCoordinate;
    public OrientedPoint(Vector3 position, Quaternion rotation, float vCoordinate = 0f)
    {
        this.position = position;
        this.rotation = rotation;
        this.vCoordinate = vCoordinate;
    }

    public Vector3 LocalToWorld(Vector3 point)
    {
        // Rotates, then translates: with position (0,0,5) and a 90° turn about Y, (1,0,0) maps to
        // (0,0,4); WorldToLocal maps it back.
        return position + rotation * point;
    }

    public Vector3 WorldToLocal(Vector3 point)
    {
        return Quaternion.Inverse(rotation) * (point - position);
    }

    public Vector3 LocalToWorldDirection(Vector3 dir)
    {
        return rotation * dir;
    }
}

/*
 * Holds a quaternion's x, y, z and w as public fields in a [Serializable] class. Implicit
 * conversions both ways let it stand in where a Unity Quaternion is expected.
 */
using System;
using UnityEngine;

/// <summary>
///   <para>Unity Quaternion.</para>
/// </summary>
[System.Serializable]
public class QuaternionSerializable
{
    public float x;
    public float y;
    public float z;
    public float w;

    public QuaternionSerializable(float rX, float rY, float rZ, float rW)
    {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }

    public override string ToString()
    {
        return String.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
    }

    public static implicit operator Quaternion(QuaternionSerializable rValue)
    {
        // The fields are copied across with no normalising, and a null rValue throws a
        // NullReferenceException.
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }

    public static implicit operator QuaternionSerializable(Quaternion rValue)
    {
        return new QuaternionSerializable(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}

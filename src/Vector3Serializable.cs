/*
 * Copies a Vector3's components into private fields of a [Serializable] class. Converting in from
 * a Vector3 is implicit, while converting back needs an explicit cast.
 */
using UnityEngine;

[System.Serializable]
public class Vector3Serializable
{
    private float x;
    private float y;
    private float z;

    /// <summary>
    /// The parameterless constructor leaves all three components at 0.
    /// </summary>
    public Vector3Serializable() {}

    public Vector3Serializable(Vector3 vec3)
    {
        this.x = vec3.x;
        this.y = vec3.y;
        this.z = vec3.z;
    }

    public static implicit operator Vector3Serializable(Vector3 vec3)
    {
        return new Vector3Serializable(vec3);
    }

    public static explicit operator Vector3(Vector3Serializable vec3s)
    {
        return new Vector3(vec3s.x, vec3s.y, vec3s.z);
    }
}

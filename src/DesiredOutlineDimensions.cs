using UnityEngine;

/// <summary>
/// Class to keep the dimesnions of the outline essential for alpahbets
/// </summary>

public class DesiredOutlineDimensions : MonoBehaviour
{
    private Vector3 dimensions;

    //just a blank object which has to be assigned to the Game Frame i.e the parent of the star so that it gives us the parent overall scale
    public Vector3 GetDimensions()
    {
        dimensions = transform.localScale;
        return dimensions;
    }
}

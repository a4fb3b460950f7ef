/*
 * Blends the main camera's projection matrix toward a target over a duration. BlendToMatrix stops
 * any blend in progress, then starts a coroutine that sets an element-wise lerp each frame,
 * starting from the matrix current at the call. When the time runs out it sets the exact target.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour
{
    public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
    {
        Matrix4x4 ret = new Matrix4x4();
       
        // Matrix4x4 takes a single index for each of its 16 elements, and Mathf.Lerp clamps time
        // to 0..1.
        for(int i = 0; i < 16; i ++)
        {
            ret[i] = Mathf.Lerp(from[i], to[i], time);
        }
        
        return ret;
    }
 
    // IEnumerator so we can use yield
    IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
    {
        float startTime = Time.time;
       
        while(Time.time - startTime < duration)
        {
            Camera.main.projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
           
            yield return 1; // wait until next frame
        }
       
        Camera.main.projectionMatrix = dest;
    }
 
    public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
    {
        StopAllCoroutines();
       
        return StartCoroutine(LerpFromTo(Camera.main.projectionMatrix, targetMatrix, duration));
    }
}

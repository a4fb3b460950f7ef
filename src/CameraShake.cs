/*
 * Shakes this object sideways along its local x axis for a given time, with a swing that fades
 * out. ShakeCam sets shakeDuration, starts a LeanTween that eases shakeDamper from 1 to 0 over the
 * same time, and starts the ShakeCameraUpdate coroutine only when none is running. Each frame the
 * coroutine reads isShake, shakeDuration and shakeDamper, counts the duration down, and offsets x
 * from the position it captured when it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private float shakeDuration;
    private bool isShake;
    private Vector3 shakeVec;
    
    private float shakeDamper = 1f;

    private int damperTweenId = -1;
    
    private IEnumerator ShakeCameraUpdate()
    {
        // Captured once per coroutine, so a restarted shake keeps swinging around the same rest x.
        float currxPos = this.transform.localPosition.x;
       
        while (this.isShake)
        {
            if (this.shakeDuration > 0)
            {
                // The cosine swings about ±28.6 and is clamped to ±25. After damping it is mapped
                // from [-25, 25] to [-1.2, 1.2] as 1.2 + (x - 25) * 0.048. For example, 25 gives
                // 1.2, 12.5 gives 0.6 and 0 gives 0.
                var amount = Mathf.Cos(Time.time * 30) * 180 / Mathf.PI * 0.5f;
                amount = Mathf.Clamp(amount, -25, 25);

                amount = amount * this.shakeDamper;

                amount = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(amount, 25, 1.2f, -25, -1.2f);

                this.shakeDuration -= Time.deltaTime;
            
                this.transform.localPosition = new Vector3(currxPos + amount, this.transform.localPosition.y,this.transform.localPosition.z);

                yield return null;
            }
            else
            {
                // Clearing isShake ends the while loop after this frame, so the next ShakeCam
                // starts a fresh coroutine.
                this.isShake = false;
                this.shakeDuration = 0;
                yield return null;
            }
        }
    }

    public void ShakeCam(float time)
    {
        // A shake still running is restarted in place: its coroutine keeps the rest position it
        // captured, and its damper tween gives way to the new one.
        bool wasShaking = this.isShake;
        this.isShake = true;
        this.shakeDuration = time;

        this.shakeDamper = 1f;
        LeanTween.cancel(damperTweenId);
        damperTweenId = LeanTween.value(gameObject, 1, 0, time).setEase(LeanTweenType.easeOutSine).setOnUpdate(
            (val) =>
            {
                this.shakeDamper = val;
            }).uniqueId;
        
        if (!wasShaking)
            StartCoroutine(ShakeCameraUpdate());
    }
}

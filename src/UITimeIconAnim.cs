/*
 * Loops a fill animation on FillImage while the object is active. The fill drains from 1 to 0, the
 * icon flips horizontally, the fill refills to 1, the icon flips back, and the cycle repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITimeIconAnim : MonoBehaviour 
{
    public Image FillImage;
    
    void OnEnable () 
    {
        // Each enable starts a new coroutine from a full fill. Unity stops it when the GameObject
        // is deactivated.
        StartCoroutine(AnimateTime());
    }

    private IEnumerator AnimateTime()
    {
        this.FillImage.fillAmount = 1;
        
        int dir = -1;

        while (true)
        {
            yield return null;
            
            if (dir == -1)
            {
                // At 0.5 per second a drain or a refill takes 2 seconds, so a full round trip
                // takes 4 seconds.
                this.FillImage.fillAmount -= Time.deltaTime * 0.5f;

                if (this.FillImage.fillAmount <= 0)
                {
                     dir *= -1;
                     this.transform.localScale = new Vector3(-1, 1, 1);
                     // Snapping to exactly 0, and to 1 below, keeps each half of the cycle
                     // starting from its end value.
                     this.FillImage.fillAmount = 0;
                }
            }
            else if (dir == 1)
            {
                this.FillImage.fillAmount += Time.deltaTime * 0.5f;
                
                if (this.FillImage.fillAmount >= 1)
                {
                    dir *= -1;
                    this.transform.localScale = new Vector3(1, 1, 1);
                    this.FillImage.fillAmount = 1;
                }
            }
        }
    }
}

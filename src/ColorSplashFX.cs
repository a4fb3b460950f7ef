/*
 * Tints a pooled splash particle effect and plays it. Once the particles stop, the object goes
 * back to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorSplashFX : MonoBehaviour
{

    private ParticleSystem ps;

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();

    }

    public void Init(Color splashColor)
    {
        var main = ps.main;
        main.startColor = splashColor;
        ps.Play();
        StartCoroutine(AutoReturn());
    }

    private IEnumerator AutoReturn()
    {
        // Checks once per frame until the system stops playing.
        while (ps.isPlaying)
            yield return null;

        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }
}

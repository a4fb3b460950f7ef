/*
 * Each time it is enabled, makes the attached particle system use the main camera as its custom
 * simulation space.
 */
using UnityEngine;

public class ParticleCameraSpace : MonoBehaviour
{
    ParticleSystem ps;
    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        if(ps != null)
        {
            var main = ps.main;
            main.customSimulationSpace = Camera.main.transform;
        }
    }

}

using UnityEngine;


/// <summary>
/// Trigger that switches the required block colour when the local player passes through it.
/// </summary>
public class ColorChanger : MonoBehaviour
{

    public static event System.Action<BlockColor> onChangeColor;//event to notify change in colours

    public BlockColor ChangetoCol;//colour to be changed to on trigger
    public ParticleSystem BurstFX;//particle FX for a burst method is colours 
    public ParticleSystem FX;//particle fx to be played

    private MeshRenderer mr;

    void Awake()
    {
        mr = GetComponent<MeshRenderer>();

        // FX settings are overwritten in code on Awake, so inspector values for these fields have
        // no effect.
        if (FX != null)
        {
            var main = FX.main;
            main.startLifetime = 2f;
            var vel = main.startSpeed;
            vel.constantMin = 0.8f;
            vel.constantMax = 1.2f;
            main.startSpeed = vel;
            main.gravityModifier = 0.22f;

            var shape = FX.shape;
            shape.radius = 0.4f;
            shape.angle = 50;

            var emission = FX.emission;
            emission.rateOverTime = 12;
        }
    }

    private void OnEnable()
    {

    }


    // assign a new colour changer
    public void AssignCol(BlockColor bcol)
    {
        ChangetoCol = bcol;
        var main = BurstFX.main;
        // The burst colour always follows the assigned colour; BurstFX must be set or this throws.
        main.startColor = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetColorForBlockColor(bcol);

        if (FX != null)
        {
            var fxMain = FX.main;
            fxMain.startColor = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetColorForBlockColor(bcol);

        }
    }

    //check if the local player is passing through the trigger
    private void OnTriggerEnter(Collider col)
    {
        // Only the local player triggers a change, not other colliders.
        if (col.gameObject == VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer)
        {
            // With no listeners the trigger does nothing at all: no burst, vibration or sound.
            if (onChangeColor != null)
            {
                BurstFX.Play();
                // Burst plays before the event so listeners see the effect already started.
                onChangeColor(ChangetoCol);


                if (VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate)
                {
                    MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
                }

                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ColorChange");
            }
        }
    }
}

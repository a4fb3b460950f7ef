/*
 * Shows a shattered obstacle: Init gives every piece a material chosen by obstacle type and a snow
 * flag, and each enable blasts the piece rigidbodies apart.
 */
using UnityEngine;

public class BrokenObstacle : MonoBehaviour
{
    public Material breakableMat;

    public Material unbreakableMat;

    public Material snowMat;

    public BrokenPiece[] pieces;

    public Rigidbody[] piecesrb;

    public void Init(ObstacleType obsType, bool isSnow = false)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            // Breakable uses snowMat when isSnow is true and breakableMat otherwise; any other
            // type gets unbreakableMat.
            pieces[i].SetMat((obsType == ObstacleType.Breakable) ? (isSnow ? snowMat : breakableMat) : unbreakableMat);
        }
    }

    private void OnEnable()
    {
        Explode();
    }

    private void Explode()
    {
        for (int i = 0; i < piecesrb.Length; i++)
        {
            // The blast centre sits 0.25 above and 1 behind the object; Random.Range with ints
            // gives a spin strength from 10 to 39 about the forward axis.
            piecesrb[i].AddExplosionForce(1200f, new Vector3(base.transform.position.x, base.transform.position.y + 0.25f, base.transform.position.z - 1f), 50f);
            Vector3 torque = base.transform.forward * Random.Range(10, 40);
            piecesrb[i].AddTorque(torque, ForceMode.Impulse);
        }
    }
}

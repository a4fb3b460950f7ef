/*
 * Shows a pooled 3D text that drifts up, and sideways when asked, while it fades out, then returns
 * itself to the pool.
 */
using TMPro;
using UnityEngine;

public class Text3D : MonoBehaviour
{
    public TextMeshPro textMesh;

    public void Init(string msg, float fontSize, float yDelta = 0.5f, float xDelta = 0f)
    {
        // Cancelling first lets a reused label restart cleanly instead of keeping a half-finished
        // fade or move.
        LeanTween.cancel(base.gameObject);
        // Alpha is set back to 1 because the previous fade left it at 0.
        textMesh.color = Color.white;
        textMesh.text = msg;
        textMesh.fontSize = fontSize;

        if (xDelta != 0)
        {
            LeanTween.moveLocalX(gameObject, transform.localPosition.x + xDelta, 0.75f).setEase(LeanTweenType.easeOutCubic);
        }

        LeanTween.moveLocalY(base.gameObject, base.transform.localPosition.y + yDelta, 0.75f).setEase(LeanTweenType.easeOutCubic);

        // The fade lasts 0.5 s and the move 0.75 s, so the text returns to the pool while the move
        // still has 0.25 s left.
        LeanTween.value(base.gameObject, 1f, 0f, 0.5f).setOnUpdate(delegate (float val)
        {
            Color color = textMesh.color;
            color.a = val;
            textMesh.color = color;
        }).setEase(LeanTweenType.easeInCubic)
            .setOnComplete(delegate
            {
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
            });
    }
}

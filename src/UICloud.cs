/*
 * Animates a pooled UI cloud: it fades in, drifts sideways, then fades out and goes back to the
 * pool.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine; using UnityEngine.UI;

public class UICloud : MonoBehaviour, IResetToDefaults {
	public Image cloud;
	public bool isStaticInstantiation;
	public float lifetimeStatic;
	public float moveXStatic;
	public float alphaStatic;
    private void OnEnable() {
        if (isStaticInstantiation) {
			Init(lifetimeStatic, moveXStatic, alphaStatic);
		}
    }
	public void Init(float lifetime, float moveX, float alpha) {
		Color c = cloud.color;
		c.a = 0f;
		cloud.color = c;
		// Cancelling first stops tweens left over from an earlier use of this pooled object, whose
		// completion would otherwise return it to the pool too soon.
		LeanTween.cancel(gameObject);
		LeanTween.alpha(cloud.rectTransform, alpha, 3f);
		// The 3 second fade-in runs alongside the move. The fade-out starts only after the whole
		// lifetime has passed, so a cloud is visible for lifetime plus 3 seconds.
		LeanTween.moveLocalX(gameObject, transform.localPosition.x + moveX, lifetime).setOnComplete(() => {
			LeanTween.alpha(cloud.rectTransform, 0f, 3f).setOnComplete(()=> {
				VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, null);
			});
		});
	}
	public void ResetToDefaults() {
		isStaticInstantiation = false;
	}
}

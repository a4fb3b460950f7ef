/*
 * Adds one point the first time the local player, which must have a rigidbody, enters this
 * trigger, then raises scoreUpdated; ResetToDefaults arms it again for reuse.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class ScoreCheckpoint : MonoBehaviour, IResetToDefaults {
	public static event System.Action scoreUpdated;
	bool isPassed;
	void OnTriggerEnter(Collider col) {
		if (col.attachedRigidbody!=null && col.gameObject.Equals(GameManager.Instance.LocalPlayer)) {
			if (!isPassed) {
				isPassed = true;
				ScoringSystem.Instance.IncreaseScore(1, false);
				if (scoreUpdated != null) {
					scoreUpdated();
				}
			}
		}
	}
	public void ResetToDefaults() {
		isPassed = false;
	}
}

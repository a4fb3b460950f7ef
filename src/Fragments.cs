/*
 * Scatters gem fragments and, after one second, flies each one to the world point under the
 * screen's top-right corner, then returns the whole object to the pool. Initialize shows and
 * unfreezes every fragment and starts the coroutine. Each finished flight hides its fragment and
 * bumps a counter, and the object goes back to the pool once the count equals the number of
 * fragments.
 */
using System.Collections;
using UnityEngine;

public class Fragments : MonoBehaviour
{
    [SerializeField]
    private Transform[] fragments;

    private int fragTweenCompleteCount;
    
    public void Initialize()
    {
        // Reset so a reused object starts counting its finished fragments from zero.
        fragTweenCompleteCount = 0;
        for (int i = 0; i < fragments.Length; i++)
        {
            fragments[i].GetComponent<MeshRenderer>().enabled = true;
            // Non-kinematic for the first second so physics can scatter the fragments before they
            // are flown.
            fragments[i].GetComponent<Rigidbody>().isKinematic = false;
        }

        StartCoroutine(AnimateGems());
    }

    [ContextMenu("AlignChildren")]
    public void GeneratePoints()
    {
        // GetComponentsInChildren includes this transform itself, so it is left out of the
        // fragments.
        fragments = System.Array.FindAll(GetComponentsInChildren<Transform>(), t => t != transform);
        for (int i = 0; i < fragments.Length; i++)
        {
            // Places each fragment at a random point on a sphere of radius 0.25 around the parent.
            Vector3 randomPoint = Random.onUnitSphere * 0.25f;
            fragments[i].localPosition = randomPoint;
        }
    }

    private IEnumerator AnimateGems()
    {
        yield return new WaitForSeconds(1f);

        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        for (int i = 0; i < fragments.Length; i++)
        {
            GameObject gem = fragments[i].gameObject;
            // Made kinematic so physics does not fight the position tween.
            gem.GetComponent<Rigidbody>().isKinematic = true;
            float time = Random.Range(0.75f, 1f);

            LeanTween.move(gem, pos, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                gem.GetComponent<MeshRenderer>().enabled = false;
                GemFragmentCompletedTween();
            });
        }
    }
    
    public void GemFragmentCompletedTween()
    {
        fragTweenCompleteCount++;
        // Equality means the return happens once, when the last fragment finishes; with an empty
        // array no callback runs and the object stays out.
        if (fragTweenCompleteCount == fragments.Length)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
        }
    }
}

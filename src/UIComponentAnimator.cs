using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class UIComponentAnimator : MonoBehaviour {

	public enum AnimType
	{
		SlideDown,
		SlideUp,
		SlideRight,
		SlideLeft,
		Continuous
	}

	public enum ContinuousAnimType
	{
		RotateLeft,
		RotateRight,
		IntervalShake,
		SinScale,
		SinMove
	}

	public enum AnimSpeed
	{
		Normal = 2,
		Slow = 4,
		Fast = 1
	}

	public AnimType animType = AnimType.SlideDown;

	//Extra Variables to be used on certain animation types.

	[SerializeField, HideInInspector]
	private ContinuousAnimType contAnimType = ContinuousAnimType.RotateLeft;

	[SerializeField, HideInInspector]
	private float ShakeDuration = 1;

	[SerializeField, HideInInspector]
	private float ShakeInterval = 1;

	[SerializeField, HideInInspector]
	private float ScaleFactor = 1.2f;

	[SerializeField, HideInInspector]
	private Vector2 MoveValues = new Vector2(0.5f, 0);

	//Generic Variables

	public Vector3 defaultPos = Vector3.zero;

	public float animDelay = 0;

	public AnimSpeed animSpeed;

	private RectTransform rt;
	private Vector3 offScreenPos;

	private const float animSpeedFactor = 2;

	private float shakeDamper;

	private bool isFirst = true;

	private void OnEnable()
	{
		if(!isFirst)
		{
			ExecuteAnimExit(()=> {
				ExecuteAnimEnter();
				isFirst = false;
			}, 0f);	
		}

		if(animType == AnimType.Continuous && isFirst)
        {
            ExecuteContinuousAnim();
        }
	}

	private void OnDisable()
	{
		LeanTween.cancel(gameObject);

		if(animType != AnimType.Continuous && rt != null)
		{		
			rt.transform.localPosition = offScreenPos;
		}

	}
	
	private void Start () 
	{
		if(transform is RectTransform)
		{
			rt = (RectTransform)transform;	

			if(animType != AnimType.Continuous)
			{
				DecideOffScreenPos();

				ExecuteAnimExit(()=> {
					ExecuteAnimEnter();
					isFirst = false;
				}, 0f);
				
			}
			
		}		
	}

	private void ExecuteContinuousAnim()
	{
		shakeDamper = 1;

		if(animDelay != 0)
		{
			LeanTween.value(gameObject, 0, 1, animDelay).setOnComplete(()=>
			{
				StartCoroutine(ContinuousAnimUpdate());
			}).setIgnoreTimeScale(true);
		}
		else
		{
			StartCoroutine(ContinuousAnimUpdate());
		}
	}

	private void DecideOffScreenPos()
	{
		switch(animType)
		{
			case AnimType.SlideDown:
			
			offScreenPos = new Vector3(defaultPos.x, (Screen.height / 2) + 200, defaultPos.z);
			
			break;


			case AnimType.SlideUp:
			
			offScreenPos = new Vector3(defaultPos.x, -200, defaultPos.z);
			
			break;


			case AnimType.SlideRight:
			
			offScreenPos = new Vector3(defaultPos.x - 600, defaultPos.y, defaultPos.z);
			
			break;

			case AnimType.SlideLeft:
			
			offScreenPos = new Vector3(defaultPos.x + 600, defaultPos.y, defaultPos.z);
			
			break;
		}
	}

	private void ExecuteAnimEnter()
	{
		ResetOutOfScreen();

		LeanTween.cancel(gameObject);

        LeanTween.cancel(rt);

		if(animDelay != 0)
		{
			LeanTween.value(gameObject, 0, 1, animDelay).setOnComplete(()=>
			{
				LeanTween.move(rt, defaultPos, (float)animSpeed / 2).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
			}).setIgnoreTimeScale(true);
		}
		else
		{
			LeanTween.move(rt, defaultPos, (float)animSpeed / 2).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		}
	}

	public void ExecuteAnimExit(System.Action callback, float animTime = 0.3f)
	{
		if(animType != AnimType.Continuous)
		{
			LeanTween.cancel(gameObject);

        	LeanTween.cancel(rt);

			LeanTween.move(rt, offScreenPos, animTime).setEase(LeanTweenType.easeInQuad).setIgnoreTimeScale(true).setOnComplete(callback);
		}		
	}

	private void ResetOutOfScreen()
	{
		LeanTween.move(rt, offScreenPos, 0f).setIgnoreTimeScale(true);
	}


	private IEnumerator ContinuousAnimUpdate()
	{
		while(true)
		{
			switch(contAnimType)
			{
				case ContinuousAnimType.RotateLeft:
				
				transform.Rotate(0, 0, 100 * Time.deltaTime);
				
				yield return new WaitForSecondsRealtime(0);
				break;


				case ContinuousAnimType.RotateRight:
				
				transform.Rotate(0, 0, -100 * Time.deltaTime);
				
				yield return new WaitForSecondsRealtime(0);
				break;

				case ContinuousAnimType.IntervalShake:
				
				float AngleAmount = Mathf.Cos(Time.time * 40) * 180 / Mathf.PI * 0.5f;
				
				AngleAmount = Mathf.Clamp(AngleAmount, -15, 15) * shakeDamper;
				
				if(shakeDamper == 1)
				{
					shakeDamper = 0.99f;


					LeanTween.value(gameObject, 0.99f, 0, ShakeDuration).setOnUpdate((float damperVal)=>{
						shakeDamper = damperVal;
					}).setOnComplete(()=>{
						LeanTween.value(gameObject, 1, 0, ShakeInterval).setOnComplete(()=>{
							shakeDamper = 1;
						});
					});
				}
				
				transform.localRotation = Quaternion.Euler(0, 0, AngleAmount);
				
				yield return new WaitForSecondsRealtime(0);

				break;


				case ContinuousAnimType.SinScale:
				
				float scaleOffset = Mathf.Sin(Time.realtimeSinceStartup * 6 * (1f / (float)animSpeed));
				scaleOffset = Mathf.Abs(scaleOffset) * (ScaleFactor-1);
				
				transform.localScale = new Vector3(1 + scaleOffset, 1 + scaleOffset, 1 + scaleOffset);

				yield return new WaitForSecondsRealtime(0);

				break;


				case ContinuousAnimType.SinMove:
				
				if(rt != null)
				{
					float sinValue = Mathf.Sin(Time.realtimeSinceStartup  * 6 * (1f / (float)animSpeed));
					
					Vector3 moveVal = sinValue * MoveValues;
					
					rt.anchoredPosition = new Vector3(defaultPos.x + moveVal.x, defaultPos.y + moveVal.y);
				}

				yield return new WaitForSecondsRealtime(0);

				break;
			}
		}
	}
}

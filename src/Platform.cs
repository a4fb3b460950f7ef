/*
 * A pooled track segment that arranges its color blocks, colors them, may make them move or swap
 * sides, and spawns pickups on them. Any PickupGenerator instances register with it first.
 * Initialize then runs its steps in a fixed order, because later steps read positions and colors
 * that earlier steps set. While initialized, Update measures how far the segment is from the local
 * player and sends it back to the ObjectPool once it falls behind. ResetToDefaults clears the
 * per-use flags, returns any spawned pickups and hands the segment back to the
 * EnvironmentGenerator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Platform : MonoBehaviour, IEnvBlock, IResetToDefaults {

	public OutArea outArea;
	/// <summary>
	/// Each entry's parent transform is what gets positioned and tweened. With two entries, one
	/// sits on each side of the centre line.
	/// </summary>
	public List<ColorBlock> colorBlocks = new List<ColorBlock>();
	public List<PerfectZone> perfectZone;

	/// <summary>
	/// Inspector switches that allow each movement mode. They are checked only after the random
	/// choice in CheckForMoving, so a segment with the switch off does nothing in that case.
	/// </summary>
	public bool canInterchange, canMove;

	private Vector3 _size = Vector3.zero;
	private float _zOffsetFromPlayer = 0f;
	private bool isInit = false;
	private bool isAlphabetBlock = false;
	private bool _isJumpBlock = false;

	//Pickups
	private List<PickupGenerator> pugs = new List<PickupGenerator>();
	private bool isMoving;

	/// <summary>
	/// Half the gap between the two block parents on local x: -1.3 for the first block and +1.3 for
	/// the rest.
	/// </summary>
	private float blockDistance = 1.3f;

	//Mandatory color pos
	private Vector3 mandatoryColorPos = Vector3.zero;

	//alphabets
	private GameObject alphabet = null;

	//Jump block
	private bool _canInterchange = false;
	public GameObject jumpPickup;

	/// <summary>
	/// Copied from the generator's blkCounter on each Initialize.
	/// </summary>
	public int blkNumber = 0;
	
	private void OnEnable()
	{
		GameManager.onGameEnd += GameManager_onGameEnd;
	}

	private void OnDisable()
	{
		GameManager.onGameEnd -= GameManager_onGameEnd;
	}

	private void PlayerController_onBigJump(bool status, Platform plat)
	{
		if (status == true)
		{
			if (colorBlocks.Count > 1)
			{
				for (int i = 0; i < colorBlocks.Count; i++)
				{
					LeanTween.moveLocal(colorBlocks[i].transform.parent.gameObject, Vector3.zero, 0.5f).setOnComplete(() => 
					{
						colorBlocks[0].gameObject.SetActive(false);
					});
				}
			}

			for (int i = 0; i < colorBlocks.Count; i++)
			{
				colorBlocks[i].Init(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.CurrentBlockColor, true, false);
			}
		}
	}

	void GameManager_onGameEnd()
	{
		// This stops the KeepMoving loop, which otherwise runs for as long as isMoving is true.
		StopAllCoroutines();
	}

	public void Initialize()
	{
		// SetBlockPositions runs before RandomizeAndAssignColors, so the shuffled first block
		// already holds its final position when mandatoryColorPos is read. Pickups come last,
		// because InitPickupAlphabet needs that position.
		blkNumber = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.blkCounter;

		isInit = true;

		SetBlockPositions();

		RandomizeAndAssignColors();

		CheckForMoving();

		SetReferences();

		// Only one kind of pickup is spawned. The alphabet flag takes priority over the jump flag,
		// and ordinary generators run only when neither is set.
		if (!isAlphabetBlock && !_isJumpBlock)
		{
			InitPickupGens();
		}
		else
		{
			if (isAlphabetBlock)
			{
				InitPickupAlphabet();
			}
			else if (_isJumpBlock)
			{
				InitJumpPickup();
			}
		}

	}

	/// <summary>
	/// The flags must be set before the shared Initialize runs, because CheckForMoving and the
	/// coloring step read them.
	/// </summary>
	public void Initialize(bool isAlphabetBlock, bool isjumpBlock)
	{
		this.isAlphabetBlock = isAlphabetBlock;
		this._isJumpBlock = isjumpBlock;
		Initialize();
	}

	/// <summary>
	/// Only recolors every block with the given color. It skips positioning, movement and pickups,
	/// but it still sets isInit, so Update will recycle the segment.
	/// </summary>
	public void InitializeCC(BlockColor bcol)
	{
		isInit = true;

		for (int i = 0; i < colorBlocks.Count; i++)
			colorBlocks[i].Init(bcol, false, true);
	}

	void InitPickupAlphabet()
	{
		char c = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentCharacterToBePickedUp();
		alphabet = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Alphabet, c.ToString());
		alphabet.transform.SetParent(colorBlocks[0].transform.parent.transform);
		// The letter takes x and z from the mandatory block and uses a fixed world height of 0.75.
		alphabet.transform.position = new Vector3(mandatoryColorPos.x, 0.75f, mandatoryColorPos.z);
		alphabet.GetComponent<AlphabetPickup>().Initialize();
	}

	void InitJumpPickup()
	{
		jumpPickup = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Pickup, "JumpPickup");
		jumpPickup.transform.SetParent(colorBlocks[0].transform.parent.transform);
		Vector3 pickupPos = colorBlocks[0].transform.position;
		// The pickup is placed 0.75 above the first block after the shuffle.
		jumpPickup.transform.position = new Vector3(pickupPos.x, pickupPos.y + 0.75f, pickupPos.z);
		jumpPickup.transform.localScale = Vector3.one;
	}

	private void InitPickupGens()
	{
		for(int i = 0; i < pugs.Count; i++)
		{
			pugs[i].GeneratePickups();
		}
	}

	public GameObject GetGameObject()
	{
		return this.gameObject;
	}

	public float GetZOffset()
	{
		return _zOffsetFromPlayer;
	}

	public Vector3 GetSize()
	{
		return _size;
	}

	public void RegisterPickupGenerator(PickupGenerator pickupGenScript)
	{
		// Duplicates are ignored, so each generator produces pickups only once per Initialize.
		if (!pugs.Contains(pickupGenScript))
		{
			pugs.Add(pickupGenScript);
		}
	}

	public void RegisterObstacleGenerator(ObstaclesGen obsGen)
	{
	}

	private void SetReferences()
	{
		for (int i = 0; i < colorBlocks.Count; i++)
			colorBlocks[i].Platform = this.gameObject;

		if (outArea != null)
			outArea.Platform = this.gameObject;

		for (int i = 0; i < perfectZone.Count; i++)
		{
			perfectZone[i].Platform = this.gameObject;
		}
	}

	private void CheckForMoving()
	{
		// Big-jump segments never move. Jump segments always do. Other segments use the difficulty
		// manager's chance.
		if (VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.isBigJumpBlock())
		{
			isMoving = false;
		}
		else
		{
			if (_isJumpBlock)
			{
				isMoving = true;
			}
			else
				isMoving = VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetPlatformMoveChance();
		}

		if (isMoving)
		{
			// The result is 0 or 1. On 0 the segment oscillates, but only if canMove is on. On 1
			// swapping is armed for the player's trigger entry.
			int r = Random.Range(0, 2);

			if (r == 0)
			{
				if (canMove)
					StartCoroutine(KeepMoving());
			}
			else
				_canInterchange = true;

		}
	}

	private void SetBlockPositions()
	{
		// Lists with zero or one block keep their authored positions.
		if (colorBlocks.Count <= 1)
			return;
		if (!VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.isBigJumpBlock())
		{
			for (int i = 0; i < colorBlocks.Count; i++)
			{
				Vector3 tempPos = colorBlocks[i].transform.parent.localPosition;
				if (i == 0)
					tempPos.x = -1f * blockDistance;
				else
					tempPos.x = 1f * blockDistance;

				colorBlocks[i].transform.parent.localPosition = tempPos;
			}
		}
		else
		{
			for (int i = 0; i < colorBlocks.Count; i++)
			{
				// On big-jump segments every block parent is stacked at the centre.
				colorBlocks[i].transform.parent.localPosition = Vector3.zero;
			}
		}
	}

	private void RandomizeAndAssignColors()
	{
		if (colorBlocks.Count > 0)
		{
			//shuffle the block list so that the first element is random
			colorBlocks = VELTEREL_Utilities.ShuffleList(colorBlocks);

			// Every block is re-enabled here, because an earlier big-jump use may have hidden the
			// first one.
			for (int i = 0; i < colorBlocks.Count; i++)
			{
				colorBlocks[i].gameObject.SetActive(true);

				//if its a jump block, everything should be mandatory color.
				if (_isJumpBlock)
				{
					if (i == 0)
					{
						colorBlocks[0].Init(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetMandatoryBlockColor(), true, false);
						mandatoryColorPos = colorBlocks[0].transform.position;
					}
					else
					{
						colorBlocks[i].Init(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetMandatoryBlockColor(), true, false);
					}
					
				}
				else
				{
					if (i == 0)
					{
						colorBlocks[0].Init(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetMandatoryBlockColor(), true, false);
						mandatoryColorPos = colorBlocks[0].transform.position;
					}
					else
					{
						// Only the first block of an ordinary segment gets the mandatory color.
						// The others get a random available color and false for the second Init
						// flag.
						colorBlocks[i].Init(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetRandomAvailableBlockColor(), false, false);
					}
				}
			}

			if (VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.isBigJumpBlock())
			{
				colorBlocks[0].gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		if (isInit)
		{
			if (VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer == null)
				return;

			// Example: platform at z=10 and player at z=17 gives -7. Its magnitude is above 6, so
			// the segment is pooled. Clearing isInit first stops it from being returned again on
			// later frames.
			_zOffsetFromPlayer = transform.position.z - VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position.z;

			if (_zOffsetFromPlayer < 0 && Mathf.Abs(_zOffsetFromPlayer) > 6f)
			{
				isInit = false;
				VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject == VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer)
		{
			// Both the inspector switch and the flag armed at runtime must be true. A trigger
			// entry by anything other than the local player is ignored.
			if (canInterchange && _canInterchange)
			{
				InterchangeBlocksPosition();
			}
		}
	}

	IEnumerator KeepMoving()
	{
		float startX = this.gameObject.transform.localPosition.x;

		// Sways ±0.6 around the starting local x. Each 0.5 s tween is followed by a 0.75 s wait,
		// which leaves a 0.25 s pause at each end.
		while (isMoving)
		{
			LeanTween.moveLocalX(this.gameObject, startX + 0.6f, 0.5f);

			yield return new WaitForSeconds(0.75f);

			LeanTween.moveLocalX(this.gameObject, startX - 0.6f, 0.5f);

			yield return new WaitForSeconds(0.75f);
		}
	}

	void InterchangeBlocksPosition()
	{
		for (int i = 0; i < colorBlocks.Count; i++)
		{
			GameObject blockParent = colorBlocks[i].transform.parent.gameObject;
			Vector3 currPos = blockParent.transform.localPosition;			

			// Each block follows a curve that ends at its mirrored x with y and z at 0. For
			// example, -1.3 becomes 1.3. Left blocks bow toward +z and right blocks toward -z, so
			// the pair pass each other instead of overlapping.
			if(currPos.x < 0)
			{
				LTBezierPath path = new LTBezierPath(new Vector3[] { currPos, new Vector3(-currPos.x, 0f, 1f), new Vector3(currPos.x, 0f, 1f), new Vector3(-currPos.x, 0f, 0f) });
				LeanTween.moveLocal(blockParent, path, 1f).setEase(LeanTweenType.linear);
			}
			else
			{
				LTBezierPath path = new LTBezierPath(new Vector3[] { currPos, new Vector3(-currPos.x, 0f, -1f), new Vector3(currPos.x, 0f, -1f), new Vector3(-currPos.x, 0f, 0f) });
				LeanTween.moveLocal(blockParent, path, 1f).setEase(LeanTweenType.linear);
			}
		}
	}

	public Vector3 GetMandatoryColorPos()
	{
		return mandatoryColorPos;
	}

	public void ResetToDefaults()
	{
		isAlphabetBlock = false;
		_isJumpBlock = false;
		_zOffsetFromPlayer = 0f;
		_canInterchange = false;

		for (int i = 0; i < pugs.Count; i++)
		{
			pugs[i].ReturnPickupsToPool();
		}

		// The references are cleared after being returned, so a second reset cannot pool the same
		// object twice.
		if (alphabet != null)
		{
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(alphabet);
		}
		alphabet = null;

		if (jumpPickup != null)
		{
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(jumpPickup);
		}
		jumpPickup = null;

		VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.ReturnEnvBlock(this.gameObject);
	}

}

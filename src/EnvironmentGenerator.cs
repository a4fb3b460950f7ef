/*
 * Builds the endless track procedurally: StartEnvironmentGen starts a coroutine that calls
 * DecideAndGenerateNextBlock at the end of each frame, pulling pooled blocks into a main queue of
 * up to six and a secondary queue of up to three. Each block is placed relative to the last block
 * in its own queue. Blocks leave the queues through ReturnEnvBlock, which removes a block only
 * when it is at the front, so blocks are expected back in spawn order. Alongside generation the
 * class keeps counters that drive alphabet blocks, boost pickups, block scale, fog and colours,
 * and it raises Time.timeScale with elapsed session time. Init must run first to subscribe to
 * events and load the per-level block lists; EndGame stops the coroutine and resets the queues and
 * counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;

[System.Serializable]
public class EnvironmentGenerator : VELTEREL_WB_Singleton<EnvironmentGenerator>, IInitCallBack
{
	/// <summary>
	/// Parsed by ReadInfEnvBlocksXML: each child of the document's second node carries an id
	/// attribute, and its own children carry a name attribute.
	/// </summary>
	public TextAsset InfEnvBlocksXML;

	public LayerMask EnvMask;

	public Texture GlowTex;

	public Color startComboColor;

	public Color maxComboColor;

	public const string EnvBlocksPath = "Prefabs/_Environment/ENV_BLOCKS";

	/// <summary>
	/// Maps a difficulty level id from the XML to its block names; repeated ids append to the same
	/// list, and GetRandomBlockForLvl picks uniformly from it.
	/// </summary>
	private Dictionary<int, List<string>> EnvBlocksForLevelDict = new Dictionary<int, List<string>>();

	private Dictionary<string, LevelMap> _LevelsDataDict = new Dictionary<string, LevelMap>();

	//Vars
	private GameObject currentBlock;

	public GameObject defaultBlockObj;

	public GameObject lastSpawnedBlock;

	public GameObject currentBlockThePlayerIsIn;

	//Combo Paths Prefabs
	private List<EnvironmentBlock> ComboPathsList = new List<EnvironmentBlock>();
	private int comboCount = 0;

	// env blocks
	private Queue<GameObject> _envBlockQ = new Queue<GameObject>();

	/// <summary>
	/// IEnvBlock of each main-queue block, cached at spawn so ResetOriginOfActive can walk them;
	/// Dictionary.Add throws if the same object is added twice without being removed by
	/// ReturnEnvBlock.
	/// </summary>
	private Dictionary<GameObject, IEnvBlock> _blkScriptsDict = new Dictionary<GameObject, IEnvBlock>();

	//-----------------------------
	private Queue<GameObject> _envBlockQ2 = new Queue<GameObject>();

	/// <summary>
	/// Same cache for the secondary queue, filled and emptied alongside _envBlockQ2.
	/// </summary>
	private Dictionary<GameObject, IEnvBlock> _blkScriptsDict2 = new Dictionary<GameObject, IEnvBlock>();

	/// <summary>
	/// Raised by ResetOriginOfActive after the active main blocks have been moved.
	/// </summary>
	public static event Action onOriginReset;

	/// <summary>
	/// canGen keeps StartDynamicEnvGeneration looping; isGameStarted lets Update advance the speed
	/// clock; isCharacterSelectionMode makes Update spin the generator.
	/// </summary>
	private bool canGen = false, loadNext = false, isGameStarted = false, isCharacterSelectionMode = false;

	public bool isBigJumping = false;
	/// <summary>
	/// While this is WaitingForColorChange, GetRandomAvailableBlockColor and GetMandatoryBlockColor
	/// both return CurrentBlockColor.
	/// </summary>
	public BigJumpStatus bigJumpPlatformStatus = BigJumpStatus.NotInProgress;
	public int bigJumpEndBlkCounter = 0;

	/// <summary>
	/// Is waiting for user to resume game
	/// </summary>
	public bool isWaitingForContinue = false;

	/// <summary>
	/// Starts at 1, is lowered by 0.1 on every 30th block down to minBlkScaleMult, and returns to 1
	/// in ResetParams.
	/// </summary>
	public float blkScaleMult = 1.0f;

	/// <summary>
	/// DecideAndGenerateNextBlock adds to a queue only while it holds fewer blocks than these caps.
	/// </summary>
	private int
		maxBlocksInQ = 6, // total no of blocks that can be stored in queue

		maxSecBlksInQ = 3; // total no of secondary type blks that can be stored in queue

	private GameObject _prevQObj;

	/// <summary>
	/// Kept so StopEnvGen can stop the generation coroutine.
	/// </summary>
	private Coroutine CRenvGen;

	public string _startBlockName = "EB_DEF";

	private string _finishBlockName = "EB_FINISH";

	private bool
		isFirst = true,
		isFinish = false,
		isInfiniteLevel = true;

	private LevelMap currLmap;

	/// <summary>
	/// Block counter showing how many blocks are generated till date
	/// </summary>
	public int blkCounter = 0;

	/// <summary>
	/// Block counter showing how many blocks are generated till date
	/// </summary>
	private int totalBlkCounter = 0;

	//Block Randomization Variables
	public int secondaryBlkCount = 0;
	/// <summary>
	/// currentSecondaryBlkIndex walks secondaryBlksList and wraps to 0 after the last entry.
	/// </summary>
	private int nextSecondaryBlkChange = 0,
				currentSecondaryBlkIndex = 0;
	private const int secondaryBlkChangeInterval = 8;

	//Transition blk Variables
	bool transitionBlk = false;
	string transitionBlkName = "Env_blk_5";

	// speed realated vars
	/// <summary>
	/// Time in seconds elapsed since the playerstarted the level no
	/// </summary>
	public float timeElapsedSinceSessionStart = 0f;

	//Boost Pickup Generation Vars
	float nextBoostDistance = 0;
	/// <summary>
	/// A boost is tried once the session score reaches nextBoostDistance + 50; later thresholds are
	/// pushed forward from this average.
	/// </summary>
	float avgBoostDistanceInterval = 1850f;
	/// <summary>
	/// Percent chance passed to GetChance on each boost attempt in TryAndInitBoost.
	/// </summary>
	const int boostChance = 30;
	GameObject boostPickup;

	//Alphabet Pickup Generation Vars
	int lastAlphabetShownBlkInterval = 0;
	/// <summary>
	/// Blocks required since the last alphabet block; drawn from 57 to 63 inclusive because the
	/// integer Random.Range excludes its upper bound.
	/// </summary>
	int nextAlphabetBlkCount = 0;

	/// <summary>
	/// Written to Time.timeScale by SetGameSpeedBasedOnTime.
	/// </summary>
	public float gameSpeed = 1f;
	const float initialGameSpeed = 0.95f;
	const float maxGameSpeed = 1.35f;

	const float minBlkScaleMult = 0.7f;

	const int averageAlphabetBlockInterval = 60;
	public const int maxCombo = 5;

	const int gameSpeedUpdateCount = 10;

	//Game distances
	public const float distanceBetweenBlocks = 3.5f;

	//Color Changer Variables
	public BlockColor CurrentBlockColor;

	/// <summary>
	/// Colour left out when availableBlockColors is filled, and returned by GetMandatoryBlockColor
	/// outside a big jump.
	/// </summary>
	private BlockColor CurrMandatoryColor;

	private int lastColorChangeInterval = 0;
	private int nextColorChangeBlkCount = 0;
	private int maxColorChangeInterval = 20;

	//Fog Changer Variables
	private int lastFogStormInterval = 0;
	/// <summary>
	/// Fog storm scheduling; after a storm the next one is set 15 to 25 blocks past the current
	/// blkCounter.
	/// </summary>
	private int nextFogStormBlkCount = 0;
	private int minFogStormInterval = 15;
	private int maxFogStormInterval = 25;

	const int fogStartDistance = 20;
	const int fogEndDistance = 40;
	private Coroutine fogCR;
	private bool canFog = true;
	#region PlayermilestoneVars
	private int playerProgress = 0;
	#endregion
	#region block color vars

	/// <summary>
	/// Display colour for each BlockColor; GetColorForBlockColor falls back to white for any value
	/// missing here.
	/// </summary>
	private Dictionary<BlockColor, Color> bcolToColDict = new Dictionary<BlockColor, Color>() {
		{ BlockColor.Blue, new Color32 (40, 89, 234, 255) },
		{ BlockColor.Red, new Color32 (255, 65, 65, 255) },
		{ BlockColor.Orange, new Color32 (255, 164, 0, 255) },
		{ BlockColor.Green, new Color32 (105, 223, 67, 255) },
		{ BlockColor.Purple, new Color32 (175, 59, 236, 255) }
	};

	/// <summary>
	/// Handed out in order while bcolIndex is below its count, then picked at random; EndGame
	/// re-sorts it by enum value.
	/// </summary>
	private List<BlockColor> BlockColorsList = new List<BlockColor>() { BlockColor.Red, BlockColor.Blue, BlockColor.Green, BlockColor.Orange, BlockColor.Purple };

	private List<BlockColor> availableBlockColors = new List<BlockColor>();

	/// <summary>
	/// Indices into BlockColorsList, reshuffled after each full pass so start colours come in a
	/// fresh order every pass.
	/// </summary>
	private List<int> accessList = new List<int>() { 0, 1, 2, 3, 4 };
	private int accessListIndex;
	private int bcolIndex;

	#endregion

	/// <summary>
	/// Fixed cycle of secondary platforms, taken one entry per spawn; a repeated entry makes that
	/// block appear twice in a row.
	/// </summary>
	private List<string> secondaryBlksList = new List<string>((new string[] {
		"Env_Blk_1",
		"Env_Blk_1",
		"Env_Blk_2",
		"Env_Blk_2",
		"Env_Blk_T",
		"Env_Blk_3",
		"Env_Blk_4",
		"Env_Blk_T",
		"Env_Blk_5",
		"Env_Blk_T2B",
		"Env_Blk_6",
		"Env_Blk_7",
		"Env_Blk_6B",
		"Env_Blk_T2B",
		"Env_Blk_8",
		"Env_Blk_8B",
		"Env_Blk_T2B",
		"Env_Blk_12",
		"Env_Blk_12",
		"Env_Blk_T2B",
		"Env_Blk_13",
		"Env_Blk_14A",
		"Env_Blk_14",
		"Env_Blk_T2B",
		"Env_Blk_9",
		"Env_Blk_10",
		"Env_Blk_10",
		"Env_Blk_11",
		"Env_Blk_11",
		"Env_Blk_T2C",
		"Env_Blk_T2B2"
	}));

	/// <summary>
	/// Indexed by GameDifficultyManager.GetObstacleBlockIndex for every main block after the first
	/// two spacers.
	/// </summary>
	private List<string> obstaclesList = new List<string>((new string[] {
		"Obs_Blk_1",
		"Obs_Blk_2",
		"Obs_Blk_3"
	}));

	#region Main Functions

	public static event System.Action onBoostStart, onBoostEnding, onBoostEnded;

	/// <summary>
	/// Events that trigger onc character has entered but living the ground Wrapper object. Or exited after selecting character
	/// </summary>
	/// <value>The on character enter exit.</value>
	public static event System.Action<bool> onCharacterEnterExit;

	public static event System.Action onNewGameSpeed;

	public int TotalBlkCount{ get { return totalBlkCounter; } }

	public Dictionary<string, LevelMap> LevelsDataDict { get { return _LevelsDataDict; } }

	/// <summary>
	/// Subscribes to level, world, colour, score and continue events, seeds the colour and spawn
	/// schedules, loads the block lists from XML and only then invokes callBack, so callers can
	/// rely on EnvBlocksForLevelDict being filled.
	/// </summary>
	public void Init (Action callBack)
	{
		LevelLoader.beforeLevelLoad += LevelLoader_beforeLevelLoad;
		GameManager.onHideWorld += GameManager_onHideWorld;
		ColorChanger.onChangeColor += ColorChanger_onChangeColor;

		// The first colour comes from the sequential phase of GetRandomBlockColor and also becomes
		// the mandatory colour, so SetAvailableBlockColors below leaves it out.
		CurrentBlockColor = GetRandomBlockColor ();
		CurrMandatoryColor = CurrentBlockColor;
		SetAvailableBlockColors (1, null);
		ScoringSystem.onScoreUpdated += ScoringSystem_onScoreUpdated;
		UIContinueGameMenu.onContinueGame += UIContinueGameMenu_onContinueGame;

		// Adding 1 makes the integer upper bound inclusive: 15 to 25.
		nextFogStormBlkCount = UnityEngine.Random.Range (minFogStormInterval, maxFogStormInterval + 1);

		nextColorChangeBlkCount = UnityEngine.Random.Range (VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetColorChangeMinInterval (), maxColorChangeInterval + 1);

		nextAlphabetBlkCount = UnityEngine.Random.Range (averageAlphabetBlockInterval - 3, averageAlphabetBlockInterval + 3 + 1);

		// Restored from the value EndGame saves, so the alphabet spacing carries across sessions.
		lastAlphabetShownBlkInterval = PlayerPrefs.GetInt ("LastAlphabetBlkInterval", 0);

		nextBoostDistance = 0;

		nextSecondaryBlkChange = secondaryBlkChangeInterval;

		ReadInfEnvBlocksXML ();
		callBack.Invoke ();
		UISplashScreen.UnRegisterSingleton (gameObject);
	}

	/// <summary>
	/// Once ProcessContinueGame has rebuilt the blocks ahead, time scale is tweened from 0 to 1
	/// over three seconds, ignoring time scale so the tween runs whatever the current scale; only
	/// at the end is isWaitingForContinue cleared, which resumes generation and speed updates.
	/// </summary>
	private void UIContinueGameMenu_onContinueGame ()
	{
		StartCoroutine (ProcessContinueGame (delegate {
			LeanTween.value (gameObject, 0f, 1f, 3f).setOnUpdate ((float val) => {
				Time.timeScale = val;
			}).setOnComplete (() => {
				Debug.Log ("Setting timescale done");
				VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.isWaitingForContinue = false;
			}).setIgnoreTimeScale (true);
		}));
	}

	/// <summary>
	/// Counted here and consumed by SetGameSpeedBasedOnPlayerProgress, which adds speed every
	/// gameSpeedUpdateCount updates.
	/// </summary>
	private void ScoringSystem_onScoreUpdated ()
	{
		playerProgress++;
	}

	#region class event functions

	private void ColorChanger_onChangeColor (BlockColor bcol)
	{
		CurrentBlockColor = bcol;
	}

	/// <summary>
	/// Hiding slides the generator to (5, 0, 5); showing slides it back only if it is not already
	/// at the origin.
	/// </summary>
	private void GameManager_onHideWorld (bool isHide)
	{
		if (isHide) {
			LeanTween.move (gameObject, new Vector3 (5f, 0f, 5f), 0.5f).setEase(LeanTweenType.easeInSine);
		} else {
			if (transform.position != Vector3.zero) {
				LeanTween.move (gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeOutCubic);
			}
		}
	}

	/// <summary>
	/// Going to the skin selector keeps the colour sequence; any other level resets it through
	/// EndGame(true).
	/// </summary>
	private void LevelLoader_beforeLevelLoad (string levelName)
	{
		if (levelName == GameLevels.SkinSelector.ToString ()) {
			EndGame (false);
		} else {
			EndGame (true);
		}
	}

	#endregion

	/// <summary>
	/// Keeps the main blocks up to and including the player's block, lifts every later block and
	/// returns it to the pool with a 0.1 s stagger, waits until the last one has been pooled, then
	/// spawns the same number again dropping in from y = 10. Example: six queued, player at index
	/// 2, so blocks 0 to 2 stay, 3 to 5 rise, and diff = 6 - 3 = 3 new blocks. If the player's
	/// block is not queued, nothing is rebuilt and onComplete runs at once.
	/// </summary>
	IEnumerator ProcessContinueGame (Action onComplete)
	{
		List<GameObject> envBlks = new List<GameObject> (_envBlockQ);
		bool canNewBlocks = false;
		_envBlockQ.Clear ();
		int index = envBlks.IndexOf (currentBlockThePlayerIsIn);
		if (index >= 0) {
			for (int i = 0; i <= index; i++) {
				_envBlockQ.Enqueue (envBlks [i]);
			}
			for (int j = index + 1; j < envBlks.Count; j++) {
				var envBlk = envBlks [j];
				if (j == (envBlks.Count - 1)) {
					// Only the last lifted block's completion sets canNewBlocks, because its delay
					// is the longest and it finishes last.
					LeanTween.moveLocalY (envBlk, 10f, 0.5f).setDelay (j * 0.1f).setIgnoreTimeScale (true).setOnComplete (() => {
						VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (envBlk);
						canNewBlocks = true;
					});
				} else {
					LeanTween.moveLocalY (envBlk, 10f, 0.5f).setDelay (j * 0.1f).setIgnoreTimeScale (true).setOnComplete (() => {
						VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (envBlk);
					});
				}
			}
			while (true) {
				if (canNewBlocks) {
					_prevQObj = currentBlockThePlayerIsIn;
					var diff = (envBlks.Count - (index + 1));
					// Resetting blkCounter makes the regenerated blocks start as spacers and sit
					// at x = 0, as at the start of a run.
					blkCounter = 0;
					bigJumpEndBlkCounter = 0;
					bigJumpPlatformStatus = BigJumpStatus.NotInProgress;
					lastColorChangeInterval -= diff;
					nextColorChangeBlkCount = UnityEngine.Random.Range (VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetColorChangeMinInterval (), maxColorChangeInterval + 1);
					CurrMandatoryColor = CurrentBlockColor;
					SetAvailableBlockColors (1, null);
					// One block per frame; DecideAndGenerateNextBlock returns null when the main
					// queue is already full, and then only the secondary queue is topped up.
					for (int i = 0; i < diff; i++) {
						var go = DecideAndGenerateNextBlock ();
						if (go != null) {
							var tmpLocalP = go.transform.localPosition;
							tmpLocalP.y = 10f;
							go.transform.localPosition = tmpLocalP;
							LeanTween.moveLocalY (go, 0f, 0.5f).setDelay (i * 0.1f).setEase (LeanTweenType.easeOutCubic).setIgnoreTimeScale (true);
						}
						yield return null;
					}
					break;
				}
				yield return null;
			}
		}
		if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Start/ Restart envionment generartion
	/// </summary>
	/// <param name="gameType">Game type to generate environment for</param>
	public void StartEnvironmentGen (GameType gameType)
	{
		canGen = true;
		isFirst = true;
		isFinish = false;
		currLmap = CurrentGame.currentLevelData;
		blkCounter = 0;
		totalBlkCounter = 0;
		lastColorChangeInterval = 0;
		lastFogStormInterval = 0;

		isGameStarted = false;
		timeElapsedSinceSessionStart = 0f;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;

		// With nextBoostDistance at 0 after ResetParams, this only spawns a boost once
		// ContinuousSessionScore has reached 50.
		CheckAndGenerateBoostPickup ();

		if (gameType == GameType.Infinite) {
			isInfiniteLevel = true;
		} else {
			isInfiniteLevel = false;
		}
		CRenvGen = StartCoroutine (StartDynamicEnvGeneration ());
	}

	/// <summary>
	/// Reads the infinite environ blocks XML.
	/// </summary>
	void ReadInfEnvBlocksXML ()
	{
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml (InfEnvBlocksXML.text);
		XmlNodeList nodes = xmlDoc.ChildNodes [1].ChildNodes;
		for (int i = 0; i < nodes.Count; i++) {
			var lvl = int.Parse (nodes [i].Attributes ["id"].Value);
			if (!EnvBlocksForLevelDict.ContainsKey (lvl)) {
				EnvBlocksForLevelDict.Add (lvl, new List<string> ());
			}
			XmlNodeList envBlocks = nodes [i].ChildNodes;
			for (int j = 0; j < envBlocks.Count; j++) {
				EnvBlocksForLevelDict [lvl].Add (envBlocks [j].Attributes ["name"].Value);
			}
		}
	}

	/// <summary>
	/// Passing null to GetNextBlockPosition yields Vector3.zero, so the default platform sits at
	/// the world origin; it is not queued, so the first generated block is also placed from an
	/// empty queue.
	/// </summary>
	public void InitializeDefaultBlock ()
	{
		var platformObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, "Platform_DEF");
		defaultBlockObj = platformObj;
		platformObj.transform.position = GetNextBlockPosition (null, _envBlockQ);
		platformObj.transform.SetParent (transform);

		_prevQObj = platformObj;
	}

	/// <summary>
	/// The speed clock stops during a big jump; in character selection the generator spins 25
	/// degrees per second around Y.
	/// </summary>
	void Update ()
	{
		if (isGameStarted && !isBigJumping) {
			timeElapsedSinceSessionStart += Time.deltaTime;
			SetGameSpeedBasedOnTime ();
		}
		if (isCharacterSelectionMode) {
			transform.Rotate (new Vector3 (0f, 25f * Time.deltaTime, 0f));
		}
	}

	/// <summary>
	/// Generates at most one main and one secondary block per frame, skips frames while waiting for
	/// continue, and ends once canGen is false.
	/// </summary>
	IEnumerator StartDynamicEnvGeneration ()
	{
		while (canGen) {
			if (!isWaitingForContinue) {
				DecideAndGenerateNextBlock ();
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// Counters rise before the block is chosen, so after a reset blkCounter is 1 and 2 for two
	/// spacer blocks and obstacles start at 3. A block becomes an alphabet block when the word is
	/// unfinished, blkCounter is above 3 and enough blocks have passed. Returns the new main block,
	/// or null when the main queue is full.
	/// </summary>
	GameObject DecideAndGenerateNextBlock ()
	{
		GameObject blkObj = null;
		if (_envBlockQ.Count < maxBlocksInQ) {
			blkCounter++;
			totalBlkCounter++;
			lastAlphabetShownBlkInterval++;
			// Runs after totalBlkCounter is raised, so the 30th, 60th and later blocks shrink the
			// scale.
			SetBlockScaleMult ();
			if (blkCounter < 3) {
				blkObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, "Spacer_Blk");
			} else {
				blkObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, obstaclesList[VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetObstacleBlockIndex ()]);
			}
			blkObj.transform.SetParent (transform);
			if (blkObj != null) {
				currentBlock = blkObj;
				lastSpawnedBlock = blkObj;
				var envBlockScr = blkObj.GetComponent<IEnvBlock> ();
				var tmpPos = GetNextBlockPosition (blkObj, _envBlockQ);

				blkObj.transform.localPosition = tmpPos;

				bool isAlphabetBlock = false;

				if (!VELTEREL_WB_Singleton<GameManager>.Instance.isCurrentWordComplete ()) {
					// Example: with nextAlphabetBlkCount 60, the 60th block since the last
					// alphabet block qualifies, and a new 57 to 63 target is drawn.
					if (lastAlphabetShownBlkInterval >= nextAlphabetBlkCount && blkCounter > 3) {
						isAlphabetBlock = true;
						lastAlphabetShownBlkInterval = 0;
					}

					if (isAlphabetBlock) {
						nextAlphabetBlkCount = UnityEngine.Random.Range (averageAlphabetBlockInterval - 3, averageAlphabetBlockInterval + 3 + 1);
					}
				}
				envBlockScr.Initialize (isAlphabetBlock, false);
				_envBlockQ.Enqueue (blkObj);
				_prevQObj = blkObj;

				_blkScriptsDict.Add (blkObj, envBlockScr);
			}

			CheckAndGenerateBoostPickup ();
		}

		//Secondary Platforms
		if (_envBlockQ2.Count < maxSecBlksInQ) {
			// The secondary index advances even if the pool returns null, so that entry is skipped
			// rather than retried.
			GameObject blk2obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, secondaryBlksList [currentSecondaryBlkIndex]);
			if (blk2obj != null) {
				blk2obj.transform.SetParent (transform);
				secondaryBlkCount++;
				var envBlockScr = blk2obj.GetComponent<IEnvBlock> ();
				var tmpPos = GetNextBlockPosition (blk2obj, _envBlockQ2);

				blk2obj.transform.localPosition = tmpPos;
				envBlockScr.Initialize();
				_envBlockQ2.Enqueue (blk2obj);
				_blkScriptsDict2.Add (blk2obj, envBlockScr);
			}

			currentSecondaryBlkIndex++;
			if (currentSecondaryBlkIndex > (secondaryBlksList.Count - 1)) {
				currentSecondaryBlkIndex = 0;
			}
		}

		return blkObj;
	}

	/// <summary>
	/// Builds the pool key from the selected glove name plus a suffix for the platform type; a type
	/// not listed returns null.
	/// </summary>
	private GameObject GetCurrentSkinnedBlock (PlatformType pt)
	{
		GameObject obj = null;
		var glvName = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove ();
		switch (pt) {
		case PlatformType.Default:
			obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, glvName + "_DEF");
			break;
		case PlatformType.Normal:
			obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, glvName);
			break;
		case PlatformType.ColorChanger:
			obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, glvName + "_CC");
			break;
		}
		return obj;
	}

	/// <summary>
	/// Gets the next block gameobject and updates the blkCounter
	/// </summary>
	/// <returns>The next block.</returns>
	GameObject GetNextBlock ()
	{
		string blkId = null;
		if (!isFirst) {
			if (isInfiniteLevel) {
				int lvl = VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetDifficultyParam (blkCounter);
				blkId = GetRandomBlockForLvl (lvl);
			} else {
				if (blkCounter < currLmap._envBlocksList.Count) {
					blkId = currLmap._envBlocksList [blkCounter]._ID;
				} else {
					canGen = false;
					isFinish = true;
					blkId = _finishBlockName;
				}
			}
		} else {
			if (VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel) {
				blkId = "EB_TUT";
			} else {
				blkId = _startBlockName;
			}
		}
		if (blkId != null) {
			var blk = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.EnvBlock, blkId);
			if (blk != null) {
				if (!isFirst && !isFinish) {
					blkCounter++;
				} else {
					isFirst = false;
					isFinish = false;
				}
				return blk;
			}
		}

		return null;
	}

	/// <summary>
	/// Gets the next position for the block based on the last block in the given queue.
	/// </summary>
	/// <returns>The next block position.</returns>
	Vector3 GetNextBlockPosition (GameObject nxtBlock, Queue<GameObject> blkQ)
	{
		if (nxtBlock == null) {
			return Vector3.zero;
		}
		var nextBlockEnvScr = nxtBlock.GetComponent<IEnvBlock> ();
		Vector3 tmpPos = new Vector3 (0f, 0f, 0f);
		GameObject lastObj = null;
		if (blkQ != null && blkQ.Count > 0) {
			lastObj = blkQ.Last ();
		}
		if (lastObj != null) {
			IEnvBlock lastBlockEnvScr = lastObj.GetComponent<IEnvBlock> ();
			Vector3 lastObjPos = lastObj.transform.localPosition;
			if (nextBlockEnvScr.GetSize () == Vector3.zero) {
				tmpPos = new Vector3 (lastObj.transform.localPosition.x + UnityEngine.Random.Range (-0.65f, 0.65f), lastObjPos.y, lastObjPos.z + distanceBetweenBlocks);

				if (Mathf.Abs (tmpPos.x) > (1.2f + 0.05f)) {
					tmpPos.x -= Mathf.Sign (tmpPos.x) * 0.75f;
				}

				if (blkCounter <= 3) {
					tmpPos.x = 0f;
				}

			} else {
				tmpPos = new Vector3 (0f, lastObjPos.y, lastObjPos.z + lastBlockEnvScr.GetSize ().z * 0.5f + nextBlockEnvScr.GetSize ().z * 0.5f);
			}
			return tmpPos;
		}
		return tmpPos;
	}

	#region BOOST SECTION

	/// <summary>
	/// Example: with nextBoostDistance 1850, a boost is tried once the score reaches 1900.
	/// </summary>
	private void CheckAndGenerateBoostPickup ()
	{
		float dist = VELTEREL_WB_Singleton<ScoringSystem>.Instance.ContinuousSessionScore;
		if (dist >= nextBoostDistance + 50) {
			TryAndInitBoost ();
		}
	}

	/// <summary>
	/// Tries to generate boost pickup until it succeeds
	/// </summary>
	private void TryAndInitBoost ()
	{
		bool isPickupGenerated = false;
		int extraChanceCounter = 0;
		while (!isPickupGenerated) {
			if (VELTEREL_Utilities.GetChance (boostChance)) {
				isPickupGenerated = true;
				nextBoostDistance = (nextBoostDistance == 0) ? UnityEngine.Random.Range (avgBoostDistanceInterval - 200f, avgBoostDistanceInterval + 200f) : nextBoostDistance + GetAvgBoostInterval () + (extraChanceCounter * 750);
				InitBoostPickup ();
			} else {
				extraChanceCounter += 1;
			}
		}
	}

	/// <summary>
	/// Only one boost exists at a time: an active one is returned to the pool before the next is
	/// taken.
	/// </summary>
	private void InitBoostPickup ()
	{
		if (boostPickup != null && boostPickup.activeInHierarchy) {
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (boostPickup);
		}
		boostPickup = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.Pickup, "BoostPickup");
		boostPickup.transform.position = GetBoostPosition ();
		boostPickup.GetComponent<Pickup> ().Initialize (PickupType.Boost, 1);
	}

	/// <summary>
	/// x is ±1 because the integer Range(1, 3) gives 1 or 2, and height is 1.5. z is the boost
	/// threshold divided by the distance multiplier for the fuel upgrade level; below level 10, a
	/// random 900 to 1199 value is divided instead.
	/// </summary>
	private Vector3 GetBoostPosition ()
	{
		float xOff = (UnityEngine.Random.Range (1, 3) == 1) ? 1f : -1f;
		float zPos = nextBoostDistance / VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetDistanceMultBasedOnLevel (VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrUpgradeLevelFor (UpgradeType.Fuel));
		if (VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrUpgradeLevelFor (UpgradeType.Fuel) < 10) {
			zPos = UnityEngine.Random.Range (900, 1200) / VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetDistanceMultBasedOnLevel (VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrUpgradeLevelFor (UpgradeType.Fuel));
		}
		return new Vector3 (xOff, 1.5f, zPos);
	}

	/// <summary>
	/// Draws from 300 below the average up to the average, both scaled: with a multiplier of 1 this
	/// is 1550 to 1850.
	/// </summary>
	private float GetAvgBoostInterval ()
	{
		float boostExtraMult = VELTEREL_WB_Singleton<GameManager>.Instance.GetBoostExtraMult ();
		return UnityEngine.Random.Range ((avgBoostDistanceInterval - 300f) * boostExtraMult, avgBoostDistanceInterval * boostExtraMult);
	}

	#endregion

	/// <summary>
	/// Returns null when the level has no entry in EnvBlocksForLevelDict.
	/// </summary>
	private string GetRandomBlockForLvl (int lvl)
	{
		if (EnvBlocksForLevelDict.ContainsKey (lvl)) {
			var count = EnvBlocksForLevelDict [lvl].Count;
			string id = EnvBlocksForLevelDict [lvl] [UnityEngine.Random.Range (0, count)];
			return id;
		}
		return null;
	}

	/// <summary>
	/// Functiont to return Env block back to object pooler
	/// </summary>
	/// <param name="obj">Object.</param>
	public void ReturnEnvBlock (GameObject obj)
	{
		if (_envBlockQ.Count > 0 && _envBlockQ.Peek () == obj) {
			_envBlockQ.Dequeue ();
		}
		if (_blkScriptsDict.ContainsKey (obj)) {
			_blkScriptsDict.Remove (obj);
		}
		if (_envBlockQ2.Count > 0 && _envBlockQ2.Peek () == obj) {
			_envBlockQ2.Dequeue ();
		}
		if (_blkScriptsDict2.ContainsKey (obj)) {
			_blkScriptsDict2.Remove (obj);
		}
	}

	/// <summary>
	/// Moves every cached main block to x = 0, y = 0 and z = the player's local z plus that block's
	/// own offset; secondary blocks are not moved.
	/// </summary>
	public void ResetOriginOfActive ()
	{
		List<IEnvBlock> blks = new List<IEnvBlock> (_blkScriptsDict.Values);
		for (int i = 0; i < blks.Count; i++) {
			blks [i].GetGameObject ().transform.localPosition = new Vector3(0f,0f, VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.localPosition.z + blks[i].GetZOffset());
		}

		if (onOriginReset != null) {
			onOriginReset ();
		}
	}

	public void StopEnvGen ()
	{
		if (CRenvGen != null) {
			StopCoroutine (CRenvGen);
			CRenvGen = null;
		}
	}

	public LevelMap GetLevelMapForLevelID (string id)
	{
		if (_LevelsDataDict.ContainsKey (id)) {
			return _LevelsDataDict [id];
		}
		return null;
	}

	public List<string> GetAllLevelNames ()
	{
		return new List<string> (_LevelsDataDict.Keys);
	}

	/// <summary>
	/// Over two seconds fog starts at 0 and its end comes 12 units closer, holds for ten scaled
	/// seconds, then tweens back to the defaults and schedules the next storm.
	/// </summary>
	IEnumerator startFogStorm ()
	{
		LeanTween.value (gameObject, RenderSettings.fogStartDistance, 0f, 2f).setOnUpdate ((float val) => {
			RenderSettings.fogStartDistance = val;
		});
		LeanTween.value (gameObject, RenderSettings.fogEndDistance, RenderSettings.fogEndDistance - 12f, 2f).setOnUpdate ((float val) => {
			RenderSettings.fogEndDistance = val;
		});
		yield return new WaitForSeconds (10);
		LeanTween.value (gameObject, RenderSettings.fogStartDistance, fogStartDistance, 2f).setOnUpdate ((float val) => {
			RenderSettings.fogStartDistance = val;
		});
		LeanTween.value (gameObject, RenderSettings.fogEndDistance, fogEndDistance, 2f).setOnUpdate ((float val) => {
			RenderSettings.fogEndDistance = val;
		});
		lastFogStormInterval = 0;
		nextFogStormBlkCount = blkCounter + UnityEngine.Random.Range (minFogStormInterval, maxFogStormInterval + 1);
		fogCR = null;
		canFog = true;
	}

	/// <summary>
	/// Piecewise linear speed, reading the helper as a straight line through its two points: before
	/// 120 s the line runs from (0, 0.95) to (65, 1.35), capped at 1.35, so at 30 s speed is about
	/// 0.95 + 30/65 × 0.40 ≈ 1.13. After 120 s it runs from (120, 1.35) toward (180, 1.45),
	/// reaching the 1.5500001 cap at 240 s.
	/// </summary>
	private void SetGameSpeedBasedOnTime ()
	{
		if (isWaitingForContinue) {
			return;
		}

		if (isBigJumping) {
			return;
		}
		if (timeElapsedSinceSessionStart < 120f) {
			float speed = VELTEREL_Utilities.GetLinearlyInterpolatedYForX (timeElapsedSinceSessionStart, 0f, initialGameSpeed, 65f, maxGameSpeed);
			if (speed > maxGameSpeed) {
				speed = maxGameSpeed;
			}
			gameSpeed = speed;
		} else {
			float speed = VELTEREL_Utilities.GetLinearlyInterpolatedYForX (timeElapsedSinceSessionStart, 120f, maxGameSpeed, 180f, 1.45f);
			if (speed > 1.5500001f) {
				speed = 1.5500001f;
			}
			gameSpeed = speed;
		}
		Time.timeScale = gameSpeed;
	}

	#region Player Progress Milestones
	/// <summary>
	/// Adds 0.2 speed, capped at maxGameSpeed, after every gameSpeedUpdateCount score updates, and
	/// raises onNewGameSpeed on every call.
	/// </summary>
	private void SetGameSpeedBasedOnPlayerProgress ()
	{
		if (playerProgress >= gameSpeedUpdateCount) {
			playerProgress = 0;
			gameSpeed += 0.2f;
			if (gameSpeed > maxGameSpeed) {
				gameSpeed = maxGameSpeed;
			}
		}

		if (onNewGameSpeed != null) {
			onNewGameSpeed ();
		}
	}
	#endregion

	/// <summary>
	/// Starts the speed clock that Update advances, from initialGameSpeed.
	/// </summary>
	public void StartGame ()
	{
		timeElapsedSinceSessionStart = 0f;
		isGameStarted = true;
		gameSpeed = initialGameSpeed;
		comboCount = 0;
	}

	/// <summary>
	/// Restores normal time, stops generation and cancels this object's tweens before resetting
	/// state; with resetBCol, bcolIndex returns to 0 on a list sorted by enum value, so colours are
	/// handed out from the lowest enum again.
	/// </summary>
	public void EndGame (bool resetBCol = true)
	{
		Time.timeScale = 1f;
		StopEnvGen ();
        LeanTween.cancel(gameObject, true);
        if (resetBCol) {
			bcolIndex = 0;
			BlockColorsList = BlockColorsList.OrderBy (e => (int)e).ToList<BlockColor> ();
			CurrentBlockColor = GetRandomBlockColor ();
		}
		ResetParams ();
		PlayerPrefs.SetInt ("LastAlphabetBlkInterval", lastAlphabetShownBlkInterval);
	}

	/// <summary>
	/// Empties both queues and caches, clears counters and big-jump state, restores default fog,
	/// stops any storm coroutine, and refills availableBlockColors using the current colour as
	/// mandatory.
	/// </summary>
	void ResetParams ()
	{
		_envBlockQ.Clear ();
		_blkScriptsDict.Clear ();
		_envBlockQ2.Clear ();
		_blkScriptsDict2.Clear ();

		_prevQObj = null;

		canGen = false;

		isGameStarted = false;
		timeElapsedSinceSessionStart = 0f;
		blkCounter = 0;
		secondaryBlkCount = 0;
		nextSecondaryBlkChange = secondaryBlkChangeInterval;
		currentSecondaryBlkIndex = 0;
		transitionBlk = false;
		totalBlkCounter = 0;

		CurrMandatoryColor = CurrentBlockColor;
		isWaitingForContinue = false;
		isBigJumping = false;
		bigJumpPlatformStatus = BigJumpStatus.NotInProgress;
		bigJumpEndBlkCounter = 0;
		currentBlockThePlayerIsIn = null;

		blkScaleMult = 1f;

		nextBoostDistance = 0;

		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;
		if (fogCR != null) {
			StopCoroutine (fogCR);
		}
		fogCR = null;

		SetAvailableBlockColors (1, null);
	}

	public void RandomizeAccessList ()
	{
		accessList = VELTEREL_Utilities.ShuffleList<int> (accessList);
	}

	/// <summary>
	/// Wraps after BlockColorsList.Count steps and reshuffles accessList for the next pass.
	/// </summary>
	void IterateAccessArray ()
	{
		accessListIndex++;
		if (accessListIndex >= BlockColorsList.Count) {
			accessListIndex = 0;
			RandomizeAccessList ();
		}
	}

	/// <summary>
	/// Reads the colour through accessList, so each pass yields the colours in that pass's shuffled
	/// order.
	/// </summary>
	private BlockColor GetNextStartBlockColor ()
	{
		if (accessListIndex < 0) {
			accessListIndex = 0;
		}
		BlockColor blockCol = BlockColorsList [accessList [accessListIndex]];
		IterateAccessArray ();
		return blockCol;
	}

	/// <summary>
	/// totalBlkCounter is raised before this runs, so 0 never reaches the check; 30, 60 and later
	/// do.
	/// </summary>
	private void SetBlockScaleMult ()
	{
		if(totalBlkCounter % 30 == 0){
			blkScaleMult -= 0.1f;
			if (blkScaleMult < minBlkScaleMult) {
				blkScaleMult = minBlkScaleMult;
			}
		}
	}

	/// <summary>
	/// Fills the available block colors with the given mandatory colors and random colors excluding the current mandatory color
	/// </summary>
	private void SetAvailableBlockColors (int totalCount, BlockColor[] mandatory = null)
	{
		availableBlockColors.Clear ();
		if (mandatory != null) {
			for (int i = 0; i < mandatory.Length; i++) {
				availableBlockColors.Add (mandatory[i]);
			}
			for (int i = mandatory.Length; i < totalCount; i++) {
				availableBlockColors.Add (GetRandomBlockColorExcluding (new BlockColor[] { CurrMandatoryColor }));
			}
		} else {
			for (int i = 0; i < totalCount; i++) {
				availableBlockColors.Add(GetRandomBlockColorExcluding(new BlockColor[] { CurrMandatoryColor }));
			}
		}
	}

	/// <summary>
	/// Hands out BlockColorsList in order, one per call, until bcolIndex passes its end, then picks
	/// uniformly at random.
	/// </summary>
	public BlockColor GetRandomBlockColor ()
	{
		if (bcolIndex >= BlockColorsList.Count) {
			return BlockColorsList [UnityEngine.Random.Range (0, BlockColorsList.Count)];
		} else {
			BlockColor bcolor = BlockColorsList [bcolIndex];
			bcolIndex += 1;
			return bcolor;
		}
	}

	public BlockColor GetRandomAltBlockColor ()
	{
		return GetRandomBlockColorExcluding (new BlockColor[] {CurrMandatoryColor});
	}
	/// <summary>
	/// Gets the color for block color.
	/// </summary>
	/// <returns>The color for block color.</returns>
	/// <param name="bcol">Block color.</param>
	public Color GetColorForBlockColor (BlockColor bcol)
	{
		if (bcolToColDict.ContainsKey (bcol))
			return bcolToColDict [bcol];
		else {
			return Color.white;
		}
	}

	/// <summary>
	/// Shares bcolIndex with GetRandomBlockColor; exclusions apply only after the sequential phase
	/// ends.
	/// </summary>
	public BlockColor GetRandomBlockColorExcluding (BlockColor[] exclusions)
	{
		if (bcolIndex >= BlockColorsList.Count) {
			return VELTEREL_Utilities.GetRandomListValueExcluding<BlockColor> (BlockColorsList, exclusions);
		} else {
			BlockColor bcolor = BlockColorsList [bcolIndex];
			bcolIndex += 1;
			return bcolor;
		}
	}

	/// <summary>
	/// During a big jump waiting for a colour change this returns the current colour; otherwise it
	/// picks uniformly from availableBlockColors.
	/// </summary>
	public BlockColor GetRandomAvailableBlockColor ()
	{
		if (bigJumpPlatformStatus == BigJumpStatus.WaitingForColorChange) {
			return CurrentBlockColor;
		} else {
			return availableBlockColors [UnityEngine.Random.Range (0, availableBlockColors.Count)];
		}
	}

	public BlockColor GetMandatoryBlockColor ()
	{
		if (bigJumpPlatformStatus == BigJumpStatus.WaitingForColorChange) {
			return CurrentBlockColor;
		} else {
			return CurrMandatoryColor;
		}
	}

	public bool isBigJumpBlock(){
		if (bigJumpPlatformStatus == BigJumpStatus.WaitingForColorChange) {
			return true;
		}
		return false;
	}

	#endregion

	public Color GetCurrentColor ()
	{
		return GetColorForBlockColor (CurrentBlockColor);
	}
}

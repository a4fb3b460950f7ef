/*
 * Tracks reward objectives tied to game statistics. Init subscribes to stat updates, builds the
 * fixed objective definitions, overlays saved progress onto them and collects completed targets
 * awaiting a claim; saved data can only update targets that already exist, so this order matters.
 * Each stat update advances the matching objective's targets, which mark themselves Completed and
 * register with the manager once they reach their goal. ClaimReward pays out one completed target,
 * persists all objectives, and either resets that target or marks it Claimed. Targets report
 * status changes back through the singleton, which raises objectiveStatusUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class VELTEREL_DR_ObjectivesManager : VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>, IInitCallBack
{
	/// <summary>
	/// Raised by ChangeStatus on each target status change; restoring saved status in
	/// LoadObjsFromData assigns the field directly and raises nothing.
	/// </summary>
	public static event Action objectiveStatusUpdated;

	private Dictionary<string, VELTEREL_DR_Objective> objectivesDict = new Dictionary<string, VELTEREL_DR_Objective>();
	/// <summary>
	/// Completed targets not yet claimed, kept free of duplicates by Contains checks;
	/// IsRewardAvailable reports whether it is non-empty.
	/// </summary>
	private List<VELTEREL_DR_ObjectiveTarget> targetsYetToBeClaimed = new List<VELTEREL_DR_ObjectiveTarget>();

	public void Init (Action callBack)
	{
		GameStatistics.gameStatUpdated += GameStatistics_gameStatUpdated;
		DefineObjectives();
		LoadObjsFromData();
		LoadYetToClaimTargets();
		UISplashScreen.UnRegisterSingleton(gameObject);
		callBack.Invoke();
	}

	void GameStatistics_gameStatUpdated (string statID, GameStat stat, int amountAdded)
	{
		HandleStatUpdated(statID, stat, amountAdded);
	}

	private void DefineObjectives ()
	{
		// Objective IDs equal their stat IDs, which lets HandleStatUpdated find an objective from
		// the stat ID it receives. Both objectives here are cumulative and read directly from the
		// stat, so every in-progress target is set to the stat's total.
		CreateObjective("STAT_HIGHSCORE", "STAT_HIGHSCORE", VELTEREL_DR_ObjectiveType.Progressive, new List<VELTEREL_DR_ObjectiveTarget>(){
			new VELTEREL_DR_ObjectiveTarget("highscore_10",10,0,"Get a highscore of " + 10, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 50)),
			new VELTEREL_DR_ObjectiveTarget("highscore_20",20,0,"Get a highscore of " + 20, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 75)),
			new VELTEREL_DR_ObjectiveTarget("highscore_30",30,0,"Get a highscore of " + 30, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 100)),
			new VELTEREL_DR_ObjectiveTarget("highscore_40",40,0,"Get a highscore of " + 40, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 125)),
			new VELTEREL_DR_ObjectiveTarget("highscore_50",50,0,"Get a highscore of " + 50, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 150)),
			new VELTEREL_DR_ObjectiveTarget("highscore_70",70,0,"Get a highscore of " + 70, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 200)),
			new VELTEREL_DR_ObjectiveTarget("highscore_90",90,0,"Get a highscore of " + 90, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 250)),
			new VELTEREL_DR_ObjectiveTarget("highscore_100",100,0,"Get a highscore of " + 100, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 300)),
			new VELTEREL_DR_ObjectiveTarget("highscore_125",125,0,"Get a highscore of " + 125, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 400)),
			new VELTEREL_DR_ObjectiveTarget("highscore_150",150,0,"Get a highscore of " + 150, VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 500))}, true, true);
		
		CreateObjective("STAT_PLAY_COUNT", "STAT_PLAY_COUNT", VELTEREL_DR_ObjectiveType.Progressive, new List<VELTEREL_DR_ObjectiveTarget>(){
			new VELTEREL_DR_ObjectiveTarget("gamecount_10",10,0,"Play " + 10 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 25)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_25",25,0,"Play " + 25 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 50)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_50",50,0,"Play " + 50 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 75)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_100",100,0,"Play " + 100 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 150)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_150",150,0,"Play " + 150 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 250)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_200",200,0,"Play " + 200 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 300)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_300",300,0,"Play " + 300 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 500)),
			new VELTEREL_DR_ObjectiveTarget("gamecount_500",500,0,"Play " + 500 + " games", VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward("Gems", 1000))}, true, true);
	}

	private void CreateObjective (string id, string associatedStatID, VELTEREL_DR_ObjectiveType objtype, List<VELTEREL_DR_ObjectiveTarget> targets, bool isCumulative = false, bool isDirectRead = false)
	{
		VELTEREL_DR_Objective o = new VELTEREL_DR_Objective(id, associatedStatID, objtype, targets, isCumulative, isDirectRead);
		// Dictionary.Add throws on a duplicate ID, so each objective ID can be defined only once.
		objectivesDict.Add(id, o);
	}

	private void LoadObjsFromData ()
	{
		// Saved objectives supply only curr and status; saved objectives or targets whose IDs are
		// not defined are skipped, and target, text and reward come from the definitions.
		Dictionary<string, VELTEREL_DR_Objective> savedObjectives = GameDataManager.Instance.GetGameObjectives();	
		if (savedObjectives != null && savedObjectives.Count > 0) {
			foreach(var savedObjective in savedObjectives.Values) {
				if (objectivesDict.ContainsKey(savedObjective.id)) {
					List<VELTEREL_DR_ObjectiveTarget> savedTargets = savedObjective.targets;
					for(int i=0; i<savedTargets.Count; i++) {
						VELTEREL_DR_ObjectiveTarget definedTarget = objectivesDict[savedObjective.id].targets.FirstOrDefault(p=>p.id == savedTargets[i].id);
						if (definedTarget != null) {
							definedTarget.curr = savedTargets[i].curr;
							definedTarget.status = savedTargets[i].status;
						}
					}
				}
			}
		}
		// Writes the merged set back so the saved data matches the current definitions, even when
		// nothing was saved before.
		GameDataManager.Instance.SaveObjectives(objectivesDict);
	}

	private void LoadYetToClaimTargets ()
	{
		targetsYetToBeClaimed.Clear();
		foreach(var obj in objectivesDict.Values) {
			for(int i=0; i<obj.targets.Count; i++) {
				// Rebuilt from scratch, so Claimed and InProgress targets are left out.
				if(obj.targets[i].status == VELTEREL_DR_ObjectiveStatus.Completed && !targetsYetToBeClaimed.Contains(obj.targets[i])) {
					targetsYetToBeClaimed.Add(obj.targets[i]);
				}
			}
		}
	}

	private void HandleStatUpdated (string statID, GameStat stat, int amountAdded)
	{
		if (objectivesDict.ContainsKey(statID)) {
			VELTEREL_DR_Objective o = objectivesDict[statID];
			List<VELTEREL_DR_ObjectiveTarget> tars = o.targets;
			// Cumulative objectives advance every InProgress target at once, so one update can
			// complete several; a highscore stat of 35 completes highscore_10, _20 and _30 and
			// sets highscore_40 and later to 35.
			if (o.isCumulative) {
				for(int i=0; i<tars.Count; i++) {
					VELTEREL_DR_ObjectiveTarget t = tars[i];
					if (t.status == VELTEREL_DR_ObjectiveStatus.InProgress) {
						if (o.isDirectReadFromStat) {
							t.SetCount(stat.Count);
						} else {
							t.IncreaseCount(amountAdded);
						}
					}
				}
			} else {
				// Non-cumulative objectives advance only the first InProgress target in list
				// order.
				VELTEREL_DR_ObjectiveTarget t = o.targets.FirstOrDefault(p=>p.status == VELTEREL_DR_ObjectiveStatus.InProgress);
				if (t != null) {
					if (o.isDirectReadFromStat) {
						t.SetCount(stat.Count);
					} else {
						t.IncreaseCount(amountAdded);
					}
				}
			}
		}
	}

	public void AddTargetToYetToClaimList (VELTEREL_DR_ObjectiveTarget t)
	{
		if (!targetsYetToBeClaimed.Contains(t)) {
			targetsYetToBeClaimed.Add(t);
		}
	}

	public void ClaimReward (string objid)
	{
		if (objectivesDict.ContainsKey(objid)) {
			VELTEREL_DR_Objective o = objectivesDict[objid];
			// Pays only the first Completed target in list order, so several completed targets
			// take one call each.
			VELTEREL_DR_ObjectiveTarget t = o.targets.FirstOrDefault(p=>p.status == VELTEREL_DR_ObjectiveStatus.Completed);
			if (t != null) {
				VELTEREL_DR_ObjectiveReward r = t.reward;
				RalraTo.VirtualStorage.GiveItem(r.virtualItemID, r.count);
				AudioManager.Instance.PlayAudioClip("Coins", 1f, 1f, false, false, LeanTweenType.linear, 0f);
				if (targetsYetToBeClaimed.Contains(t)) {
					targetsYetToBeClaimed.Remove(t);
				}
				// Repeated objectives restart the same target from 0; others end at Claimed, a
				// status that no update path in this class changes again.
				if (o.type == VELTEREL_DR_ObjectiveType.Repeated) {
					t.curr = 0;
					t.ChangeStatus(VELTEREL_DR_ObjectiveStatus.InProgress);
				} else {
					t.ChangeStatus(VELTEREL_DR_ObjectiveStatus.Claimed);
				}
			}
			// Saved even when no target was claimable.
			GameDataManager.Instance.SaveObjectives(objectivesDict);
			GameDataManager.Instance.Save();
		}
	}

	public VELTEREL_DR_ObjectiveTarget GetCurrentActiveTargetOfObjective (string objid)
	{
		if (objectivesDict.ContainsKey(objid)) {
			VELTEREL_DR_Objective o = objectivesDict[objid];
			// The target to show is the first one still Completed or InProgress; once all are
			// Claimed, the last target is returned instead.
			VELTEREL_DR_ObjectiveTarget t = o.targets.FirstOrDefault(p=>p.status == VELTEREL_DR_ObjectiveStatus.Completed || p.status == VELTEREL_DR_ObjectiveStatus.InProgress);
			if (t == null) {
				t = o.targets[o.targets.Count-1];
			}
			return t;
		}
		return null;
	}

	public Dictionary<string, VELTEREL_DR_Objective> GetGameObjectives ()
	{
		// Returns the live dictionary, not a copy, so changes made through it affect tracking.
		return objectivesDict;
	}

	public bool IsRewardAvailable ()
	{
		if (targetsYetToBeClaimed.Count > 0) {
			return true;
		}
		return false;
	}

	public void ObjectiveStatusUpdated ()
	{
		if (objectiveStatusUpdated != null) {
			objectiveStatusUpdated();
		}
	}
}

/// <summary>
/// Definition plus progress of one objective: isCumulative chooses whether a stat update advances
/// all InProgress targets or only the first, and isDirectReadFromStat whether it uses the stat's
/// total or the amount added.
/// </summary>
public class VELTEREL_DR_Objective
{
	public string id;
	public string associatedStatID;
	public VELTEREL_DR_ObjectiveType type;
	public List<VELTEREL_DR_ObjectiveTarget> targets;
	public bool isCumulative;
	public bool isDirectReadFromStat;

	public VELTEREL_DR_Objective (string i, string aid, VELTEREL_DR_ObjectiveType t, List<VELTEREL_DR_ObjectiveTarget> targetslist, bool iscumulative = false, bool isdirectread = false)
	{
		id = i;
		associatedStatID = aid;
		type = t;
		targets = targetslist;
		isCumulative = iscumulative;
		isDirectReadFromStat = isdirectread;
	}
}

/// <summary>
/// One step of an objective, where curr counts toward target and is clamped to it on completion.
/// </summary>
public class VELTEREL_DR_ObjectiveTarget
{
	public string id;
	public int target;
	public int curr;
	public string displayStr;
	public VELTEREL_DR_ObjectiveStatus status;
	public VELTEREL_DR_ObjectiveReward reward;

	public VELTEREL_DR_ObjectiveTarget (string id, int t, int c, string ds, VELTEREL_DR_ObjectiveStatus s, VELTEREL_DR_ObjectiveReward r)
	{
		this.id = id;
		target = t;
		curr = c;
		displayStr = ds;
		status = s;
		reward = r;
	}

	/// <summary>
	/// Completion registers the target in the unclaimed list before changing status, so listeners
	/// of the status event already see IsRewardAvailable true.
	/// </summary>
	public void IncreaseCount (int amt)
	{
		curr += amt;
		if (curr >= target) {
			curr = target;
			VELTEREL_DR_ObjectivesManager.Instance.AddTargetToYetToClaimList(this);
			ChangeStatus(VELTEREL_DR_ObjectiveStatus.Completed);
		}
	}

	public void SetCount (int c)
	{
		// Replaces the count rather than adding to it, for stats read as totals; curr 8 with
		// target 10 and c 12 becomes 10 and Completed.
		curr = c;
		if (curr >= target) {
			curr = target;
			VELTEREL_DR_ObjectivesManager.Instance.AddTargetToYetToClaimList(this);
			ChangeStatus(VELTEREL_DR_ObjectiveStatus.Completed);
		}
	}

	public void ChangeStatus (VELTEREL_DR_ObjectiveStatus s)
	{
		status = s;
		VELTEREL_DR_ObjectivesManager.Instance.ObjectiveStatusUpdated();
	}
}

/// <summary>
/// Reward granted on claim: count units of the virtual item virtualItemID, credited through
/// VirtualStorage.GiveItem.
/// </summary>
public class VELTEREL_DR_ObjectiveReward
{
	public string virtualItemID;
	public int count;

	public VELTEREL_DR_ObjectiveReward (string vid, int c)
	{
		virtualItemID = vid;
		count = c;
	}
}

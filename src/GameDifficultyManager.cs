/*
 * Turns session progress and upgrade levels into difficulty values for EnvironmentGenerator and
 * the upgrade systems. Session progress means elapsed seconds and block counts from
 * EnvironmentGenerator. Most curves pass two (x, y) points to
 * VELTEREL_Utilities.GetLinearlyInterpolatedYForX and clamp the result. Chances are turned into a
 * whole percent for VELTEREL_Utilities.GetChance.
 */
using UnityEngine;

public class GameDifficultyManager : VELTEREL_WB_Singleton<GameDifficultyManager>, IInitCallBack
{
  public static int currentDifficultyParam = 1;

	// Use this for initialization
	public void Init (System.Action callBack)
  {
    InitComplete ();
    callBack.Invoke ();
	}

  void InitComplete ()
  {
    UISplashScreen.UnRegisterSingleton (this.gameObject);
  }

  /// <summary>
  /// Returns an integer from 1 to 10. For 7 blocks: (12 / 5.5) × cos²(7 / 1.19) ≈ 2.18 × 0.85 ≈
  /// 1.85, which rounds up to 2.
  /// </summary>
  public int GetDifficultyParam(int genBlockCount)
  {
    // f\left(x\right)=\frac{\left(x+5\right)}{5.5}\cdot\left(\cos\left(x/1.19\right)\right)^{2}
    float x = genBlockCount;
    float y = ( (x + 5f) / 5.5f) * Mathf.Pow (Mathf.Cos (x / 1.19f), 2f);
    y = Mathf.Abs (y);
    int yInt = Mathf.CeilToInt (y);
    yInt = Mathf.Clamp (yInt, 1, 10);
    return yInt;
  }

  public bool GetPlatformMoveChance()
  {
    float timeElapsed = EnvironmentGenerator.Instance.timeElapsedSinceSessionStart;

    // Before 150 seconds the chance follows the points (20 s, 0.05) and (70 s, 0.15). Values under
    // 0.05 become 0 and values over 0.15 are capped. From 150 seconds on, the chance is a flat 25
    // percent.
    if (timeElapsed < 150) {

      float moveChance = VELTEREL_Utilities.GetLinearlyInterpolatedYForX (EnvironmentGenerator.Instance.timeElapsedSinceSessionStart, 20f, 0.05f, 70, 0.15f);

      if (moveChance < 0.05f) {
        moveChance = 0;
      }

      if (moveChance > 0.15f) {
        moveChance = 0.15f;
      }

      return VELTEREL_Utilities.GetChance ((int)(moveChance * 100));
    }

    return VELTEREL_Utilities.GetChance (25);
  }

  public int GetColorChangeMinInterval()
  {
    // Follows the points (0 s, 18) and (90 s, 1), truncated to an int and never below 1.
    int interval = (int)VELTEREL_Utilities.GetLinearlyInterpolatedYForX (EnvironmentGenerator.Instance.timeElapsedSinceSessionStart, 0, 18, 90, 1);

    if (interval < 1) {
      interval = 1;
    }

    return interval;
  }

  public bool GetUnbreakableObstacleChance()
  {
    // Follows the points (10 blocks, 0.2) and (30 blocks, 0.4). Values under 0.2 become 0 and
    // values over 0.4 are capped at 0.4.
    float unbreakableChance = VELTEREL_Utilities.GetLinearlyInterpolatedYForX (EnvironmentGenerator.Instance.TotalBlkCount, 10, .2f, 30, 0.4f);

    if (unbreakableChance < 0.2f) {
      unbreakableChance = 0f;
    }

    if (unbreakableChance > 0.4f) {
      unbreakableChance = 0.4f;
    }

    return VELTEREL_Utilities.GetChance ((int)(unbreakableChance * 100));
  }

  public ObstaclePathPos GetObsPathPos()
  {
    // The integer Random.Range excludes its maximum, so the threshold is 5, 6 or 7. The lane is
    // drawn from enum values 0 to 2.
    if (EnvironmentGenerator.Instance.blkCounter < Random.Range (5, 8)) {
      return ObstaclePathPos.Middle;
    }

    return (ObstaclePathPos)Random.Range (0, 3);
  }

  public float GetMaxForceBasedOnUpgradeLevel(int level)
  {
    // Level 0 gives MaxForceMin and level 15 gives MaxForceMax. Higher levels are capped, but
    // there is no lower clamp.
    float maxForce = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(level, 0, GameManager.MaxForceMin, 15, GameManager.MaxForceMax);

    if (maxForce > GameManager.MaxForceMax)
    {
      maxForce = GameManager.MaxForceMax;
    }

    return maxForce;
  }

  public float GetMinForceBasedOnUpgradeLevel(int level)
  {
    float minForce = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(level, 0, GameManager.MinForceMin, 15, GameManager.MinForceMax);

    if (minForce > GameManager.MinForceMax)
    {
      minForce = GameManager.MinForceMax;
    }

    return minForce;
  }

  public float GetDistanceMultBasedOnLevel(int level)
  {
    float mult = VELTEREL_Utilities.GetLinearlyInterpolatedYForX (level, 0, 3f, 30, 5f);

    if (mult > 5) {
      mult = 5;
    }

    return mult;
  }

  public int GetObstacleBlockIndex()
  {
    int totalBlocks = EnvironmentGenerator.Instance.TotalBlkCount;

    if (totalBlocks < 10) {
      return 0;
    }

    if (totalBlocks < 30) {
      // The roll covers 0 to 100, so 71 values give index 0, 19 give 1 and 11 give 2. At 30 or
      // more blocks, each index is equally likely.
      int chance = Random.Range (0, 101);

      //0 70
      //1 20
      //2 10

      if (chance <= 70) {
        return 0;
      } else if (chance < 90) {
        return 1;
      } else {
        return 2;
      }
    }

    return Random.Range (0, 3);
  }

  /// <summary>
  /// Adds the per-level rate for every level below the given one. Level 3 gives 30, and level 17
  /// gives 16 × 10 + 17.5 = 177.5.
  /// </summary>
  public float GetStrengthBonusPercentageForLevel(int level)
  {
    float bonus = 0;

    for (int i = 0; i < level; i++) {
      bonus += GetStrengthUpgradeMult (i);
    }

    return bonus;
  }

  public float GetStrengthUpgradeMult(int level)
  {
    if (level <= 15) {
      return 10;
    } else if (level <= 25) {
      return 17.5f;
    } else if (level <= 35) {
      return 25f;
    } else if (level <= 50) {
      return 30f;
    } else {
      return 35f;
    }
  }
}

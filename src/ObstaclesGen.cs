/*
 * Places a row of pooled obstacles along a block's length when Initialize is called. The obstacles
 * spread outward from the centre in alternating directions, one per frame, and are offset sideways
 * by pattern: a fixed lane for None, a clamped diagonal for Slanted, or an alternating left-right
 * weave for ZigZag. Once the row is built, GameDifficultyManager may turn the forward-most
 * obstacle unbreakable. ResetToDefaults returns every placed obstacle and empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public enum ObstaclesPattern
{
    None,
    Slanted,
    ZigZag
}

/// <summary>
/// All Env block(environment) will contain a script of similar working.
/// </summary>
public class ObstaclesGen : MonoBehaviour
{
    public ObstaclesPattern pattern;
    public int MinCount = 3;
    public int MaxCount = 6;

    List<GameObject> obstaclesList = new List<GameObject>();
    const int Distance = 3;

    /// <summary>
    /// Lane offsets; the Left and Right x values also bound the Slanted pattern.
    /// </summary>
    Dictionary<ObstaclePathPos, Vector3> obstaclePathPosDict = new Dictionary<ObstaclePathPos, Vector3>()
    {
        {ObstaclePathPos.Middle , new Vector3(0 , -0.25f, 0) },
        {ObstaclePathPos.Left , new Vector3(-2, -0.25f, 0) },
        {ObstaclePathPos.Right , new Vector3(2, -0.25f, 0) },
    };

    private void Awake()
    {
        obstaclesList.Clear();
        IEnvBlock ienv = VELTEREL_Utilities.GetComponentForTypeInParent<IEnvBlock>(gameObject) as IEnvBlock;
        ienv.RegisterObstacleGenerator(this);
    }
    public void Initialize()
    {
        StartCoroutine(GenerateObstacles());
    }

    IEnumerator GenerateObstacles()
    {
        ObstaclePathPos posType = GameDifficultyManager.Instance.GetObsPathPos();
        Vector3 pathPos = Vector3.zero;
        if (pattern == ObstaclesPattern.None)
        {
            // The other patterns leave pathPos at zero, so their y is 0 rather than -0.25.
            pathPos = obstaclePathPosDict[posType];
        }
        int dir = 1;
        int dirS = Random.Range(1, 3) == 1 ? 1 : -1;
        int dirZ = 1;

        int n = Random.Range(MinCount, MaxCount + 1);

        GameObject lastObsInPath = null;
        for (int i = 0; i < n ; i++)
        {
            GameObject obs = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.EnvBlock, "Obstacle");
            obs.GetComponent<Obstacle>().Init(ObstacleType.Breakable);
            // Example with n of 5: mul runs 0, 1, 1, 2, 2 while dir alternates, giving z values of
            // 0, -3, 3, -6, 6.
            int mul = (i + 1) / 2;
            float zPos = dir * mul * Distance;

            if (n % 2 == 0)
            {
                // Adds 1.5 so that even counts sit evenly: n of 4 gives 1.5, -1.5, 4.5, -4.5.
                zPos += Distance * 1.5f / 3f;
            }

            Vector3 pos = pathPos;
            switch (pattern)
            {
                case ObstaclesPattern.Slanted:
                    // With dirS of 1, x runs 0, -0.75, 0.75, -1.5, 1.5, then -2.25 is clamped to
                    // -2, so x follows z along one diagonal; a dirS of -1 mirrors it.
                    float xSlant = dir * mul * 0.75f * dirS;
                    if(xSlant < obstaclePathPosDict[ObstaclePathPos.Left].x)
                    {
                        xSlant = obstaclePathPosDict[ObstaclePathPos.Left].x;
                    }
                    if (xSlant > obstaclePathPosDict[ObstaclePathPos.Right].x)
                    {
                        xSlant = obstaclePathPosDict[ObstaclePathPos.Right].x;
                    }
                    pos.x = xSlant;
                    break;

                case ObstaclesPattern.ZigZag:
                    // dirZ flips on even i, giving x values of -0.55, 0.55, 0.55, -0.55, -0.55;
                    // sorted by z, these alternate sides.
                    if (i % 2 == 0)
                    {
                        dirZ = dirZ *= -1;
                    }
                    float xZig = dirZ * 0.55f * dir;
                    pos.x = xZig;
                    break;
            }

            obs.transform.SetParent(transform);
            obs.transform.localPosition = new Vector3(pos.x, pos.y, zPos);
            obstaclesList.Add(obs);
            if (dir > 0)
            {
                // Forward obstacles are placed in increasing z, so the last one kept is the
                // farthest forward.
                lastObsInPath = obs;
            }
            dir *= -1;
            yield return null;
        }

        // Runs once after the loop; only that one obstacle may become unbreakable.
        lastObsInPath.GetComponent<Obstacle>().Init(GameDifficultyManager.Instance.GetUnbreakableObstacleChance() ? ObstacleType.Unbreakable : ObstacleType.Breakable);
    }



    public void ResetToDefaults()
    {
        for (int i = 0; i < obstaclesList.Count ; i++)
        {
            ObjectPool.Instance.ReturnItemToPool(obstaclesList[i]);
        }

        obstaclesList.Clear();
    }
}

/*
 * Listens to PlayerController collisions; on a hit with this object, it tells GameManager the
 * player ended outside and then asks it to decide between ending and continuing.
 */
using UnityEngine;

public class OutArea : MonoBehaviour, IPlatformComponent
{
    GameObject _platform;

    public GameObject Platform
    {
        get
        {
            return _platform;
        }
        set
        {
            _platform = value;
        }
    }

    public GameObject GetPlatform()
    {
        return Platform;
    }

    private void OnEnable()
    {
        PlayerController.onCollideWith += PlayerController_onCollideWith;
    }

    private void OnDisable()
    {
        PlayerController.onCollideWith -= PlayerController_onCollideWith;
    }

    private void PlayerController_onCollideWith(GameObject obj)
    {
        if (obj == gameObject)
        {
            GameManager.Instance.playerEndedOutside = true;
            GameManager.Instance.CheckForEndOrContinue();
        }
    }
}

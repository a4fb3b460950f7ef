/*
 * Lets a button close the gems purchase menu by returning it to the pool.
 */
using UnityEngine;

public class UIGemsIAPMenu : MonoBehaviour {


    public void CloseMenu()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }

}

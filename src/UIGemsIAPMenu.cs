using UnityEngine;

public class UIGemsIAPMenu : MonoBehaviour {


    public void CloseMenu()
    {
    }

}

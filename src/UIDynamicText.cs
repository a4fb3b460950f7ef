/*
 * Sets a Text's message and font size, using 50 when no size is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDynamicText : MonoBehaviour
{

    public Text TextField;

    public void Initialize(string msg, int fontSize = 50)
    {
        TextField.text = msg;
        TextField.fontSize = fontSize;

    }
}

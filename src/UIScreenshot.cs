/*
 * Holds a canvas and a score text; Inititalize sets the canvas's render camera to the one passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;
using static Tags;

public class UIScreenshot : MonoBehaviour {
    public Canvas canvas;
    public Text scoreText;

    public void Inititalize(Camera renderCam)
    {
        canvas.worldCamera = renderCam;
    }    
}

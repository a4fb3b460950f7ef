/*
 * Raises the static onComponentEvent with this object's CompType when OnComponentEvent is called,
 * and does nothing when there are no subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutorialComponent : MonoBehaviour 
{
    public TutorialComponent CompType;
    
    public static event System.Action<TutorialComponent> onComponentEvent;

    public void OnComponentEvent()
    {
        if (UITutorialComponent.onComponentEvent != null)
        {
            UITutorialComponent.onComponentEvent(CompType);
        }
    }
}

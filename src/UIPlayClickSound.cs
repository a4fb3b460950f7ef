/*
 * Plays the "UIClick" clip whenever a pointer goes down on this UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlayClickSound : MonoBehaviour, IPointerDownHandler {
    public void OnPointerDown(PointerEventData eventData)
    {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }
    
}

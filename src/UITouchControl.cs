/*
 * Turns drags on this UI element into static events. OnBeginDrag stores where the press started
 * and raises onDragStart. Each OnDrag raises uiSwipe with the current pointer position, that start
 * position and the frame's delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UITouchControl : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    public delegate void UISwipe(Vector2 swipeValue, Vector2 startPos, Vector2 delta);
    public static event UISwipe uiSwipe;
    
    private Vector2 startSwipe;
    private Vector2 lastSwipePos;
    
    public static event System.Action onDragStart;
    
    public void OnBeginDrag(PointerEventData data)
    {
        startSwipe = data.pressPosition;
        
        if (UITouchControl.onDragStart != null)
        {
            UITouchControl.onDragStart();
        }
    }

    public void OnDrag(PointerEventData data)
    {
       if(uiSwipe != null)
       {
           // The first argument is the absolute pointer position, not an offset from the start.
           uiSwipe(data.position, startSwipe, data.delta); 
       }
    }
    
}

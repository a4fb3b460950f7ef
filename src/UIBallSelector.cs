using System;
using UnityEngine;

/// <summary>
/// The ball selection screen. onBallSelected carries the id of the ball chosen; UICurrentBallIcon
/// listens to it.
/// </summary>
public class UIBallSelector : MonoBehaviour
{
    public static event Action<string> onBallSelected;
}

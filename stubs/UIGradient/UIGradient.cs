// Stand-in for the UIGradient UI effect component, which UIBGEnvColor only looks up with
// GetComponent: a plain component with no members; it draws nothing.
using UnityEngine;

public class UIGradient : MonoBehaviour
{
}

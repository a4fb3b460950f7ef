// Stand-in for the Swift Shadows plug-in's blob shadow (namespace LostPolygon.SwiftShadows) as
// PlayerController uses it: a plain component that is only switched on and off (enabled); it casts nothing.
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
    public class SwiftShadow : MonoBehaviour
    {
    }
}

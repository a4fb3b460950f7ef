// Stand-in for TextMesh Pro's 3D text component (namespace TMPro) as Text3D uses it: a plain
// component keeping its text, colour and font size; it draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
        public float fontSize;
    }
}

// Stand-in for the TextMeshPro package: a text label on a cell.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text = "";
    }
}

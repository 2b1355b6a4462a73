// Stand-in for TextMesh Pro (TMPro): a text with a colour and a size whose bounds follow its
// text, drawn through a Renderer. No glyphs are drawn; what is shown is read from the text.
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public enum TextContainerAnchors { TopLeft, Top, TopRight, Left, Middle, Right, BottomLeft, Bottom, BottomRight }

    public class TextContainer
    {
        public TextContainerAnchors anchorPosition = TextContainerAnchors.Middle;
    }

    [RequireComponent(typeof(Renderer))]
    public class TextMeshPro : MonoBehaviour, IBoundsSource
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 10f;
        public TextContainer textContainer = new TextContainer();
        Bounds meshBounds;

        /// <summary>The text without its rich-text tags.</summary>
        public string PlainText { get { return Regex.Replace(text ?? "", "<[^>]*>", ""); } }

        /// <summary>Local bounds of the laid-out text as of the last mesh update.</summary>
        public Bounds bounds { get { return meshBounds; } }

        public void ForceMeshUpdate()
        {
            string[] lines = PlainText.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = System.Math.Max(longest, line.Length);
            meshBounds = new Bounds(Vector3.zero, new Vector3(longest * fontSize * 0.06f, lines.Length * fontSize * 0.1f, 0f));
        }

        Bounds IBoundsSource.LocalBounds
        {
            get
            {
                ForceMeshUpdate();
                return meshBounds;
            }
        }
    }
}

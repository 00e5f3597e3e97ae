// Stand-in for TMPro.TMP_Text (TextMeshPro): holds the text, colour and size shown; draws nothing, measures roughly.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        // No font here: a glyph is taken as half an em wide and a line as 1.2 em high.
        private const float GlyphWidthEm = 0.5f;
        private const float LineHeightEm = 1.2f;

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private float _fontSize = 36f;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in VisibleLines())
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * _fontSize * GlyphWidthEm;
            }
        }

        public float preferredHeight
        {
            get { return _text.Length == 0 ? 0f : VisibleLines().Length * _fontSize * LineHeightEm; }
        }

        // The text as a player reads it: rich-text tags such as <b> or <color=#fff> removed, split in lines.
        private string[] VisibleLines()
        {
            StringBuilder visible = new StringBuilder(_text.Length);
            int i = 0;
            while (i < _text.Length)
            {
                char c = _text[i];
                if (c == '<')
                {
                    int close = _text.IndexOf('>', i + 1);
                    if (close > i + 1)
                    {
                        i = close + 1;
                        continue;
                    }
                }
                visible.Append(c);
                i++;
            }
            return visible.ToString().Split('\n');
        }
    }
}

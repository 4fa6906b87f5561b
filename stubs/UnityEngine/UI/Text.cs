// Stand-in for the Unity engine API (UnityEngine.UI.Text), headless; see README.
namespace UnityEngine.UI
{
    /// Holds its string and font settings; no glyph layout.
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private Font m_Font;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private bool m_BestFit;

        [SerializeField]
        private int m_MinSize = 10;

        [SerializeField]
        private int m_MaxSize = 40;

        private TextGenerator generator;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                SetVerticesDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                m_FontSize = value;
                SetVerticesDirty();
            }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { m_BestFit = value; }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { m_MinSize = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }

        /// With best fit the size used is the font size kept within the min and max sizes
        /// (no layout decides it here).
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (generator == null)
                {
                    generator = new TextGenerator();
                }
                // Unity picks the largest size between min and max at which the text fits its
                // rect, regardless of fontSize; here neither text nor rect counts.
                generator.fontSizeUsedForBestFit = m_BestFit ? Mathf.Clamp(m_FontSize, m_MinSize, m_MaxSize) : m_FontSize;
                return generator;
            }
        }
    }
}

/*
 * Holds styles keyed by lowercase id and answers style and font lookups, falling back to a default
 * when an id is null or unknown. The default style and the font table are built lazily on the
 * first lookup and then kept, so styles added or replaced afterwards are not reflected in them.
 */
using System.Collections.Generic;
using System.Drawing;
using Norlania.Library.Converters;

namespace Norlania.Library.Printing
{
    public class StyleDefinitions
    {
        protected IDictionary<string, StyleDefinition> _styles;

        protected StyleDefinition _defaultStyle;

        public StyleDefinitions()
        {
            _styles = new Dictionary<string, StyleDefinition>();
        }

        /// <summary>
        /// The dictionary is stored by reference.
        /// </summary>
        public StyleDefinitions(IDictionary<string, StyleDefinition> styles)
        {
            _styles = styles;
        }

        public void AddStyle(StyleDefinition style)
        {
            // The key is stored as given, but lookups lowercase the id, so a style whose Id has
            // uppercase letters cannot be found after being added here.
            _styles.Add(style.Id, style);
        }

        public StyleDefinition GetStyle(string styleId)
        {
            if (_defaultStyle == null)
            {
                SetDefaultStyle();
            }

            if (styleId == null)
            {
                return _defaultStyle;
            }

            StyleDefinition output;
            // For example, GetStyle("Title") looks up "title". A miss returns the default style.
            if (_styles.TryGetValue(styleId.ToLower(), out output))
            {
                return output;
            }
            return _defaultStyle;
        }

        public IDictionary<string, StyleDefinition> Styles
        {
            get { return _styles; }
            set { _styles = value; }
        }

        protected IDictionary<string, Font> _fonts;
        protected Font _defaultFont;

        public Font GetFont(string styleId)
        {
            InitializeFonts();
            if (string.IsNullOrEmpty(styleId))
            {
                return _defaultFont;
            }
            
            Font output;
            if (_fonts.TryGetValue(styleId.ToLower(), out output))
            {
                return output;
            }
            return _defaultFont;
        }

        protected void InitializeFonts()
        {
            if (_fonts != null)
            {
                return;
            }

            // With no styles, an Arial 10 font becomes the default under the key "default".
            if (_styles == null || _styles.Count == 0)
            {
                _fonts = new Dictionary<string, Font>(1);
                _defaultFont = new Font("Arial", 10);
                _fonts.Add("default", _defaultFont);
                return;
            }

            _fonts = new Dictionary<string, Font>(_styles.Count);
            foreach (var style in _styles.Values)
            {
                _fonts.Add(style.Id.ToLower(), style.Font);
                if (style.Id.Equals("default", System.StringComparison.OrdinalIgnoreCase))
                {
                    _defaultFont = style.Font;
                }
            }

            if (_defaultFont == null)
            {
                _defaultFont = new Font("Arial", 10);
                _fonts.Add("default", _defaultFont);
            }
        }

        private void SetDefaultStyle()
        {
            // The default is the style keyed "default" if present, otherwise an empty
            // StyleDefinition.
            if (_styles.TryGetValue("default", out _defaultStyle))
            {
                return;
            }

            _defaultStyle = new StyleDefinition();
        }
    }

}

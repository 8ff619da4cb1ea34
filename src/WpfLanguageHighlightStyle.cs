/*
 * Wraps a WPF highlighting style so callers can read and set its foreground as a System.Drawing
 * color. The two helpers convert between the WPF and WinForms color types one channel at a time.
 * Key keeps the registry key passed in at construction.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using System.Drawing;
using System.Windows.Media;
using LangAddOn.Language;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// Encapsulates a language syntax highlight style.
    /// </summary>
    internal class WpfLanguageHighlightStyle : ILanguageHighlightStyle
    {
        private IHighlightingStyle style;

        internal WpfLanguageHighlightStyle(IHighlightingStyle style, string key)
        {
            this.style = style;
            Key = key;
        }

        #region ILanguageHighlightStyle interface

        public System.Drawing.Color ForeColor
        {
            // When the style has no foreground, GetValueOrDefault yields the default WPF color,
            // which is transparent black (all channels zero).
            get { return WpfToWinFormsColor(this.style.Foreground.GetValueOrDefault()); }
            // Setting always stores an explicit foreground, even on a style that had none before.
            set { this.style.Foreground = WinFormsToWpfColor(value); }
        }
        #endregion

        #region Utility methods

        internal static System.Windows.Media.Color WinFormsToWpfColor(System.Drawing.Color color)
        {
            // The A, R, G and B bytes are copied unchanged, so a round trip keeps the values, for
            // example (255, 0, 128, 0).
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static System.Drawing.Color WpfToWinFormsColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        #endregion

        /// <summary>
        /// Gets a <see cref="IHighlightingStyleRegistry"/>-based key that identifies the style.
        /// </summary>
        public string Key { get; private set; }
    }
}

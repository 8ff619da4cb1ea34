using System.Drawing;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.Editor
{
    /// <summary>
    /// This is a user control which will do nothing when you click it...
    /// Used by TabbedSyntaxEditor to avoid the problem that when you have a embeded SyntacEditor in a
    /// HorizontalSplitPanel from ActiproWBUtils the first click of the mouse will make
    /// the whole control change size...
    /// </summary>
    class ClickSplitter : Splitter
    {
        public ClickSplitter()
        {
            // Disabled so a mouse click cannot start a resize of the neighbouring editor.
            this.Enabled = false;
        }

        /// <summary>
        /// Zero size keeps the splitter from taking space in the layout.
        /// </summary>
        protected override Size DefaultSize
        {
            get { return new Size(0, 0); }
        }

        /// <summary>
        /// Hides the base property; reads give null and writes are ignored, so callers of this type
        /// cannot set it.
        /// </summary>
        public new Control ClientArea
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public new bool Animate
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public new Border3DStyle BorderStyle3D
        {
            get { return Border3DStyle.Adjust; }
            set{}
        }
    }
}

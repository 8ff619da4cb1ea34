/*
 * Exposes one ICustomIndicatorTag through the ILineIndicator interface and reports its line
 * one-based. With no tag, reads return eUnknown, false or 0, and writes are ignored.
 */
using System;

namespace TabbedSyntaxEditor.Editor.Indicators
{
    public class WpfLineIndicatorInt : ILineIndicator
    {
        private ICustomIndicatorTag lineIndicator;
        /// <summary>
        /// Stores the given tag, and every member forwards to it after the null check.
        /// </summary>
        public WpfLineIndicatorInt(ICustomIndicatorTag lineIndicatorV)
        {
            this.lineIndicator = lineIndicatorV;
        }
        private bool IsValid
        { 
            get
            { 
                return (this.lineIndicator != null);
            }
        }
        #region ILineIndicator Members

        public eIndicatorType Type
        {
            get 
            {
                eIndicatorType res = eIndicatorType.eUnknown;
                if (IsValid)
                {
                    res = lineIndicator.Type;
                }
                return res;
            }
        }

        /// <summary>
        /// Enabled forwards in both directions, so a caller can toggle the tag through this
        /// wrapper.
        /// </summary>
        public bool Enabled
        {
            get
            {
                bool res = false;
                if (IsValid)
                {
                    res = lineIndicator.Enabled;
                }
                return res;
            }
            set
            {
                if (IsValid)
                {
                    lineIndicator.Enabled = value;
                }
            }
        }

        public int LineNo
        {
            get
            {
                int res = 0;
                if (IsValid)
                {
                    // A tag LineNo of 4 is reported as 5; a missing tag gives 0 instead.
                    res = lineIndicator.LineNo + 1;  // in this object the zero indexed
                                                     // line index is used. So make it compatibel.
                }
                return res;
            }
        }

        #endregion
    }
}

/*
 * Adapts a WpfLineIndicatorsManager to the ILineIndicators interface in the same way as the
 * adapter over LineIndicatorsManager. One-based line numbers from callers are reduced by 1 on the
 * way in. ICustomIndicatorTag results are wrapped in WpfLineIndicatorInt, which adds 1 on the way
 * out. A missing manager turns every member into a no-op that returns false, null or nothing.
 */
using System;

namespace TabbedSyntaxEditor.Editor.Indicators
{
    public class WpfLineIndicatorsInt : ILineIndicators
    {
        private WpfLineIndicatorsManager lineIndicatorsManager;
        public WpfLineIndicatorsInt(WpfLineIndicatorsManager lineIndicatorsManagerV)
        {
            this.lineIndicatorsManager = lineIndicatorsManagerV;
        }
        private bool IsValid
        { 
            get
            {
                return (lineIndicatorsManager != null);
            }
        }
        #region ILineIndicators Members

        public bool Add(eIndicatorType indicatorType, int documentLineIndex, bool enable)
        {
            bool res = false;
            if (IsValid)
            {
                res = this.lineIndicatorsManager.Add(indicatorType, documentLineIndex - 1, enable);   // in this object the zero indexed
                                                                                                      // line index is used. So make it compatibel.
            }
            return res;
        }

        public void RemoveOfType(eIndicatorType indicatorType, int documentLineIndex)
        {
            if (IsValid)
            {
                // Arguments are passed in the manager's order, line index first and then type.
                this.lineIndicatorsManager.RemoveOfType(documentLineIndex - 1, indicatorType);  // in this object the zero indexed
                                                                                              // line index is used. So make it compatibel.
            }
        }

        public void RemoveAll()
        {
            if (IsValid)
            {
                this.lineIndicatorsManager.RemoveAll();
            }
        }

        public void RemoveAllOfType(eIndicatorType indicatorType)
        {
            if (IsValid)
            {
                this.lineIndicatorsManager.RemoveAllOfType(indicatorType);
            }
        }


        public bool Contains(eIndicatorType indicatorType)
        {
            bool res = false;
            if (IsValid)
            {
                res = this.lineIndicatorsManager.Contains(indicatorType);
            }
            return res;
        }

        /// <summary>
        /// Null comes back both for a missing manager and for a null list from the manager, so an
        /// empty array means the manager returned an empty one.
        /// </summary>
        public ILineIndicator[] GetList()
        {
            ILineIndicator[] res = null;
            if (IsValid)
            {
                ICustomIndicatorTag[] orgList = this.lineIndicatorsManager.GetList();
                // convert list
                res = CopyVecToInterfaceVec(orgList);
            }
            return res;
        }

        public ILineIndicator[] GetListOfType(eIndicatorType indicatorType)
        {
            ILineIndicator[] res = null;
            if (IsValid)
            {
                ICustomIndicatorTag[] orgList = this.lineIndicatorsManager.GetListOfType(indicatorType);
                // convert list
                res = CopyVecToInterfaceVec(orgList);
            }
            return res;
        }

        /// <summary>
        /// No line number is involved, so movement is delegated without conversion.
        /// </summary>
        public void GotoNext(eIndicatorType indicatorType)
        {
            if (IsValid)
            {
                this.lineIndicatorsManager.GotoNext(indicatorType);
            }
        }

        public void GotoPrevious(eIndicatorType indicatorType)
        {
            if (IsValid)
            {
                this.lineIndicatorsManager.GotoPrevious(indicatorType);
            }
        }

        /// <summary>
        /// Creates new wrappers on each call, one per tag in the same order, around the same tag
        /// objects; null stays null and an empty input gives an empty array.
        /// </summary>
        private ILineIndicator[] CopyVecToInterfaceVec(ICustomIndicatorTag[] lineIndicatorList)
        {
            ILineIndicator[] newList = null;
            if (lineIndicatorList != null)
            {
                newList = new ILineIndicator[lineIndicatorList.GetLength(0)];
                for (int i=0; i<lineIndicatorList.GetLength(0); i++)
                {
                    newList[i] = new WpfLineIndicatorInt(lineIndicatorList[i]);
                }
            }
            return newList;
        }

        #endregion
    }
}

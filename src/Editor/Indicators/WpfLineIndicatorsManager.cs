/*
 * Keeps bookmark, breakpoint, current-statement and error-line markers in a syntax editor document
 * by mapping each eIndicatorType value to a tag class and the tagger class that hosts it in the
 * document's indicator manager. Each public method either switches on the type or loops over all
 * enum values, forwarding to the manager's generic add, find, remove, clear, count or enumerate
 * call for the matching pair. Types with no case are skipped, give false, or give an empty list.
 * Each tag records the line index it was created for, and removal compares against that stored
 * index. The four taggers are chained by ordering keys, and the error tag paints its own arrow
 * glyph.
 */
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Indicators;
using Utility = ActiproSoftware.Text.Utility;
using Windows = ActiproSoftware.Windows;

namespace TabbedSyntaxEditor.Editor.Indicators
{
    public class WpfLineIndicatorsManager
    {
        #region Fields

        private readonly SyntaxEditor syntaxEditor;
        private readonly IIndicatorManager indicatorManager;
        #endregion

        #region Constructors

        public WpfLineIndicatorsManager(SyntaxEditor syntaxEditorV)
        {
            syntaxEditor = syntaxEditorV;
            // Captured once from the document held at construction; every add, remove, find, count
            // and clear below goes through this instance.
            indicatorManager = syntaxEditorV.Document.IndicatorManager;

        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the indicator enabled or disabled; false for a type it does not add. A line index
        /// outside the current snapshot throws when the line is looked up.
        /// </summary>
        public bool Add(eIndicatorType indicatorType, int documentLineIndex, bool enable)
        {
            bool result = true;
            // Looked up before the switch, so a bad index throws even for a type that would not be
            // added.
            var line = syntaxEditor.Document.CurrentSnapshot.Lines[documentLineIndex];

            switch (indicatorType)
            {
                case eIndicatorType.eBookmark:
                    // Each tag stores documentLineIndex as its LineNo, which is the value
                    // RemoveOfType later matches against.
                    indicatorManager.Add<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>(line, new CustomBookmarkIndicatorTag(documentLineIndex) { Enabled = enable });
                    break;
                case eIndicatorType.eBreakpoint:
                    indicatorManager.Add<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>(line, new CustomBreakpointIndicatorTag(documentLineIndex) { Enabled = enable });
                   
                    break;
                case eIndicatorType.eCurrentStatement:
                    indicatorManager.Add<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>(line, new CustomCurrentStatementIndicatorTag(documentLineIndex) { Enabled = enable });
                    break;
                case eIndicatorType.eErrorLine:
                   indicatorManager.Add<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>(line, new CustomErrorIndicatorTag(documentLineIndex) { Enabled = enable });
                    break;
                default:
                    // Like the VBScript side, the other types are not added.
                    result = false;
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Removes at most one indicator of the type, and only when the nearest one found carries
        /// this exact LineNo; types without a case do nothing.
        /// </summary>
        public void RemoveOfType(int documentLineIndex, eIndicatorType indicatorType)
        {
            switch (indicatorType)
            {
                case eIndicatorType.eBookmark:
                    RemoveOfType<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>(documentLineIndex);
                    break;
                case eIndicatorType.eBreakpoint:
                    RemoveOfType<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>(documentLineIndex);
                    break;
                case eIndicatorType.eCurrentStatement:
                    RemoveOfType<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>(documentLineIndex);
                    break;
                case eIndicatorType.eErrorLine:
                    RemoveOfType<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>(documentLineIndex);
                    break;
            }
        }

        private void RemoveOfType<TTagger, TTag>(int documentLineIndex)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : IndicatorTagBase
        {
            ITextSnapshotLine line;

            var options = new TagSearchOptions<TTag>();
            if (documentLineIndex > 0)
                line = syntaxEditor.Document.CurrentSnapshot.Lines[documentLineIndex - 1];
            else
            {
                line = syntaxEditor.Document.CurrentSnapshot.Lines[syntaxEditor.Document.CurrentSnapshot.Lines.Count - 1];
                options.CanWrap = true;
            }

            var tagRange= indicatorManager.FindNext<TTagger, TTag>(line, options);
            // Null when the manager finds no indicator of this type.
            TTag tag = tagRange?.Tag;

            if (tag != null)
            {
                ICustomIndicatorTag customIndicatorTag = tag as ICustomIndicatorTag;
                // Matched on the LineNo stored when the tag was created; a tag found with any
                // other LineNo is left in place.
                if (customIndicatorTag.LineNo == documentLineIndex)
                {
                    indicatorManager.Remove<TTagger, TTag>(tag);
                }
            }
        }

        /// <summary>
        /// Clears every indicator of the type in one call; unhandled types leave the manager
        /// untouched.
        /// </summary>
        public void RemoveAllOfType(eIndicatorType indicatorType)
        {
            switch (indicatorType)
            {
                case eIndicatorType.eBookmark:
                    indicatorManager.Clear<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>();
                    break;
                case eIndicatorType.eBreakpoint:
                    indicatorManager.Clear<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>();
                    break;
                case eIndicatorType.eCurrentStatement:
                    indicatorManager.Clear<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>();
                    break;
                case eIndicatorType.eErrorLine:
                    indicatorManager.Clear<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>();
                    break;
            }
        }

        public void RemoveAll()
        {
            // Visits every enum value, but only the four handled types clear anything.
            foreach (eIndicatorType indicatorType in System.Enum.GetValues(typeof(eIndicatorType)))
                RemoveAllOfType(indicatorType);
        }

        public bool Contains(eIndicatorType indicatorType)
        {
            // Stays zero for unhandled types, which therefore report false.
            int result = 0;

            switch (indicatorType)
            {
                case eIndicatorType.eBookmark:
                    result = indicatorManager.GetCount<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>();
                    break;
                case eIndicatorType.eBreakpoint:
                    result = indicatorManager.GetCount<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>();
                    break;
                case eIndicatorType.eCurrentStatement:
                    result = indicatorManager.GetCount<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>();
                    break;
                case eIndicatorType.eErrorLine:
                    result = indicatorManager.GetCount<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>();
                    break;
            }
            return result>0;
        }

        public ICustomIndicatorTag[] GetList()
        {
            var result = new List<ICustomIndicatorTag>();

            // Concatenates the per-type arrays in the order Enum.GetValues returns, so tags of one
            // type stay together; unhandled types add nothing.
            foreach (eIndicatorType indicatorType in System.Enum.GetValues(typeof(eIndicatorType)))
                result.AddRange(GetListOfType(indicatorType));

            return result.ToArray();
        }

        public ICustomIndicatorTag[] GetListOfType(eIndicatorType indicatorType)
        {
            switch (indicatorType)
            {
                case eIndicatorType.eBookmark:
                    // Each instance found is a tag range; only its tag is kept, so the range
                    // position is dropped.
                    return indicatorManager.GetInstances<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>().Select(t => t.Tag).ToArray();
                case eIndicatorType.eBreakpoint:
                    return indicatorManager.GetInstances<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>().Select(t => t.Tag).ToArray();
                case eIndicatorType.eCurrentStatement:
                    return indicatorManager.GetInstances<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>().Select(t => t.Tag).ToArray();
                case eIndicatorType.eErrorLine:
                    return indicatorManager.GetInstances<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>().Select(t => t.Tag).ToArray();
            }
            // Types without a case get an empty array rather than null.
            return new ICustomIndicatorTag[0];
        }

        public void GotoNext(eIndicatorType indicatorType)
        {
            // Without an active view there is no selection to start from or caret to move, so
            // nothing happens.
            if (syntaxEditor.ActiveView != null)
            {
                switch (indicatorType)
                {
                    case eIndicatorType.eBookmark:
                        GotoNext<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>();
                        break;
                    case eIndicatorType.eBreakpoint:
                        GotoNext<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>();
                        break;
                    case eIndicatorType.eCurrentStatement:
                        GotoNext<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>();
                        break;
                    case eIndicatorType.eErrorLine:
                        GotoNext<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>();
                        break;
                }
            }
        }

        /// <summary>
        /// Searches from the line holding the selection end, wrapping past either end of the
        /// document, and moves the caret to the start of the nearest indicator in the chosen
        /// direction; when none is found the caret stays where it is.
        /// </summary>
        private void GotoNext<TTagger, TTag>(bool searchUp=false)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : IndicatorTagBase
        {
            var line = syntaxEditor.ActiveView.Selection.EndSnapshotOffset.Line;

            var options = new TagSearchOptions<TTag>();
            options.CanWrap = true;
            options.SearchUp = searchUp;

            var nearestIndicatorRange = indicatorManager.FindNext<TTagger, TTag>(line, options);
            if (nearestIndicatorRange != null)
                syntaxEditor.ActiveView.Selection.CaretOffset = nearestIndicatorRange.VersionRange.Translate(syntaxEditor.ActiveView.CurrentSnapshot).StartOffset;
        }

        /// <summary>
        /// Same dispatch as GotoNext, but each private call passes searchUp as true.
        /// </summary>
        public void GotoPrevious(eIndicatorType indicatorType)
        {
            if (syntaxEditor.ActiveView != null)
            {
                switch (indicatorType)
                {
                    case eIndicatorType.eBookmark:
                        GotoNext<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>(true);
                        break;
                    case eIndicatorType.eBreakpoint:
                        GotoNext<CustomBreakpointIndicatorTagger, CustomBreakpointIndicatorTag>(true);
                        break;
                    case eIndicatorType.eCurrentStatement:
                        GotoNext<CustomCurrentStatementIndicatorTagger, CustomCurrentStatementIndicatorTag>(true);
                        break;
                    case eIndicatorType.eErrorLine:
                        GotoNext<CustomErrorIndicatorTagger, CustomErrorIndicatorTag>(true);
                        break;
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// Bookmark tag that keeps the line index it was created for and exposes the base IsEnabled
    /// flag as Enabled.
    /// </summary>
    public class CustomBookmarkIndicatorTag : BookmarkIndicatorTag, ICustomIndicatorTag
    {
        #region Constructors

        public CustomBookmarkIndicatorTag(int line)
        {
            LineNo = line;
        }
        #endregion

        #region ICustomIndicatorTag Members

        public eIndicatorType Type
        {
            get { return eIndicatorType.eBookmark; }
        }

        public bool Enabled
        {
            get
            {
                return base.IsEnabled;
            }

            set
            {
                base.IsEnabled=value;
            }
        }

        /// <summary>
        /// Set only by the constructor, so it keeps the creation index even if the tagged line
        /// later moves.
        /// </summary>
        public int LineNo { get; private set; }

        #endregion
    }
    public class CustomBookmarkIndicatorTagger : IndicatorTaggerBase<CustomBookmarkIndicatorTag>
    {
        #region Constants
        public const string Key = "CustomBookMarkIndicator";
        #endregion

        #region Constructors

        /// <summary>
        /// Ordered after the built-in "Token" tagger; the breakpoint tagger orders itself after
        /// this key, so the four custom taggers form a chain.
        /// </summary>
        public CustomBookmarkIndicatorTagger(ICodeDocument document)
            : base(Key, new Utility.Ordering[] { new Utility.Ordering( "Token", Utility.OrderPlacement.After) }, document, true)
        { }



        #endregion
    }

    /// <summary>
    /// Breakpoint tag with the same line index and Enabled mapping as the bookmark tag.
    /// </summary>
    public class CustomBreakpointIndicatorTag : BreakpointIndicatorTag, ICustomIndicatorTag
    {
        #region Constructors

        public CustomBreakpointIndicatorTag(int line)
        {
            LineNo = line;
        }
        #endregion

        #region ICustomIndicatorTag Members

        public eIndicatorType Type
        {
            get { return eIndicatorType.eBreakpoint; }
        }

        public bool Enabled
        {
            get
            {
                return base.IsEnabled;
            }

            set
            {
                base.IsEnabled = value;
            }
        }

        public int LineNo { get; private set; }

        #endregion
    }
    public class CustomBreakpointIndicatorTagger : IndicatorTaggerBase<CustomBreakpointIndicatorTag>
    {
        #region Constants
        public const string Key = "BreakpointIndicator";
        #endregion

        #region Constructors

        /// <summary>
        /// Ordered after the bookmark tagger's key.
        /// </summary>
        public CustomBreakpointIndicatorTagger(ICodeDocument document)
            : base(Key, new Utility.Ordering[] { new Utility.Ordering(CustomBookmarkIndicatorTagger.Key, Utility.OrderPlacement.After) }, document, true)
        { }



        #endregion
    }

    /// <summary>
    /// Current-statement tag whose Enabled is a plain auto-property on this class, not forwarded to
    /// the base IsEnabled as the bookmark and breakpoint tags do.
    /// </summary>
    public class CustomCurrentStatementIndicatorTag : CurrentStatementIndicatorTag, ICustomIndicatorTag
    {
        #region Constructors

        public CustomCurrentStatementIndicatorTag(int line)
        {
            LineNo = line;
        }
        #endregion

        #region ICustomIndicatorTag Members
        public eIndicatorType Type
        {
            get { return eIndicatorType.eCurrentStatement; }
        }

        public int LineNo { get; private set; }
        public bool Enabled { get; set; }

        #endregion
    }
    public class CustomCurrentStatementIndicatorTagger : IndicatorTaggerBase<CustomCurrentStatementIndicatorTag>
    {
        #region Constants
        public const string Key = "CurrentStatementIndicator";
        #endregion

        #region Constructors

        /// <summary>
        /// Ordered after the breakpoint tagger's key.
        /// </summary>
        public CustomCurrentStatementIndicatorTagger(ICodeDocument document)
            : base(Key, new Utility.Ordering[] { new Utility.Ordering(CustomBreakpointIndicatorTagger.Key, Utility.OrderPlacement.After) }, document, true)
        { }



        #endregion
    }

    /// <summary>
    /// Error tag built directly on IndicatorTagBase; it paints its own glyph through the DrawGlyph
    /// override.
    /// </summary>
    public class CustomErrorIndicatorTag : IndicatorTagBase , ICustomIndicatorTag
    {
        /// <summary>
        /// Starts true; DrawGlyph reads it to decide whether to fill the arrow.
        /// </summary>
        public bool Enabled { get; set; } = true;

        #region Constructors

        public CustomErrorIndicatorTag(int line)
        {
            LineNo = line;
        }
        #endregion
        #region ICustomIndicatorTag Members
        public eIndicatorType Type
        {
            get { return eIndicatorType.eErrorLine; }
        }

        public int LineNo { get; private set; }

        #endregion

        public override void DrawGlyph(Windows.Controls.SyntaxEditor.Implementation.TextViewDrawContext context, Windows.Controls.SyntaxEditor.ITextViewLine viewLine,
            TagSnapshotRange<IIndicatorTag> tagRange, System.Windows.Rect bounds)
        {
            // Square side is the smaller of width minus one and height; under one pixel nothing is
            // drawn.
            var size = System.Math.Min(bounds.Width - 1, bounds.Height);
            if (size< 1)
                return;

            // Centers the square with offsets truncated to whole pixels; e.g. 16 by 16 bounds give
            // side 15 at offset 0, which the inflate below shrinks to 13 by 13 at (1,1).
            var rect = new System.Windows.Rect(
                bounds.Left + (int)((bounds.Width - size) / 2),
                bounds.Top + (int)((bounds.Height - size) / 2),
                size,
                size);

            rect.Inflate(-1, -1);

            // An even height is made odd, e.g. 14 becomes 13, so the arrow's tip has a middle row
            // to sit on.
            if (rect.Height % 2 == 0)
                --rect.Height;

            // Five points outline a rectangle with a pointed right end: the tip at the middle of
            // the right edge, the head starting a third of the width in from the right, and the
            // shaft spanning the middle third of the height; for the 13 by 13 square at (1,1) they
            // are (13,7), (8.67,8.67), (1,8.67), (1,5.33), (8.67,5.33).
            System.Windows.Point[] points = new System.Windows.Point[] {
                                    new System.Windows.Point(rect.Right - 1, rect.Top + (rect.Height / 2) - 0.5),
                                    new System.Windows.Point(rect.Right - 1 - (rect.Width / 3), rect.Bottom - (rect.Height / 3) - 1),
                                    new System.Windows.Point(rect.Left, rect.Bottom - (rect.Height / 3) - 1),
                                    new System.Windows.Point(rect.Left, rect.Top + (rect.Height / 3)),
                                    new System.Windows.Point(rect.Right - 1 - (rect.Width / 3), rect.Top + (rect.Height / 3)),
										};
            System.Windows.Media.PathFigure pathFigure = new System.Windows.Media.PathFigure();
            pathFigure.StartPoint = points[0];
            for (int i = 1; i < points.Length; i++)
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(points[i], true));
            // Closing the figure joins the last point back to the tip.
            pathFigure.IsClosed = true;

            var geometry = new System.Windows.Media.PathGeometry();
            geometry.Figures.Add(pathFigure);

            var baseColor = System.Windows.Media.Color.FromRgb(0x00, 0xDD, 0x37);
            // The light end of the fill is the base color at 1.5 times its HSB brightness, capped
            // at 1.
            var fillEndColor = ActiproSoftware.Windows.Media.UIColor.FromColor(baseColor);

            fillEndColor.HsbBrightness = System.Math.Min(1, fillEndColor.HsbBrightness * 1.5);

            var strokeColor = ActiproSoftware.Windows.Media.UIColor.FromColor(baseColor);
            // The stroke starts at 0.7 of the base brightness and is darkened by 0.7 again below,
            // to about 0.49, before the outline is drawn, so the fill's dark end is lighter than
            // the outline.
            strokeColor.HsbBrightness *= .7f;

            // A disabled error tag gets no fill, only the outline.
            if (Enabled)
            {
                var brush = new System.Windows.Media.LinearGradientBrush(fillEndColor.ToColor(), strokeColor.ToColor(), 45);

                context.FillGeometry(new System.Windows.Point(), geometry, brush);
            }
            strokeColor.HsbBrightness *= .7f;
            // Alpha 150 of 255 leaves the thin 0.4-wide outline partly see-through.
            strokeColor.A = (byte)150;
			System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(strokeColor.ToColor()), 0.4);
			context.DrawGeometry(new System.Windows.Point(), geometry, pen);
		}
    }
    public class CustomErrorIndicatorTagger : IndicatorTaggerBase<CustomErrorIndicatorTag>
    {
        #region Constants
        public const string Key = "ErrorIndicator";
        #endregion

        #region Constructors

        /// <summary>
        /// Ordered after the current-statement tagger's key, so it is last in the chain.
        /// </summary>
        public CustomErrorIndicatorTagger(ICodeDocument document)
            : base(Key, new Utility.Ordering[] { new Utility.Ordering(CustomCurrentStatementIndicatorTagger.Key, Utility.OrderPlacement.After) }, document, true)
        { }



        #endregion
    }
}

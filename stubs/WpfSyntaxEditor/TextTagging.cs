// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Tags, taggers and the indicator tags drawn in the editor's indicator margin.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Text.Tagging
{
    /// <summary>Base of all tags.</summary>
    public interface ITag
    {
    }

    /// <summary>A tag that gives text a classification type.</summary>
    public interface IClassificationTag : ITag
    {
    }

    /// <summary>A tag shown as a glyph in the indicator margin.</summary>
    public interface IIndicatorTag : ITag
    {
    }

    /// <summary>A tag together with the snapshot range it covers.</summary>
    public class TagSnapshotRange<T>
        where T : ITag
    {
        /// <summary>Creates a tagged range.</summary>
        public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag)
        {
            SnapshotRange = snapshotRange;
            Tag = tag;
        }

        /// <summary>The tagged range.</summary>
        public TextSnapshotRange SnapshotRange { get; }

        /// <summary>The tag.</summary>
        public T Tag { get; }
    }

    /// <summary>A tag together with a range that can be moved into later snapshots.</summary>
    public class TagVersionRange<T>
        where T : ITag
    {
        internal TagVersionRange(ITextVersionRange versionRange, T tag)
        {
            VersionRange = versionRange;
            Tag = tag;
        }

        /// <summary>The tag.</summary>
        public T Tag { get; }

        /// <summary>The tagged range.</summary>
        public ITextVersionRange VersionRange { get; }
    }

    /// <summary>Options for searching tags.</summary>
    public class TagSearchOptions<T>
        where T : ITag
    {
        /// <summary>Whether the search continues from the other end of the document.</summary>
        public bool CanWrap { get; set; }

        /// <summary>Whether the search goes towards the start of the document.</summary>
        public bool SearchUp { get; set; }
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    /// <summary>Base of taggers: objects that return tags for ranges of a document.</summary>
    public abstract class TaggerBase<T>
        where T : ITag
    {
        private readonly string key;

        /// <summary>
        /// Creates a tagger for a document; orderings and the language flag are not used by the
        /// stand-in.
        /// </summary>
        protected TaggerBase(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
        {
            this.key = key;
        }

        /// <summary>Returns the tags that intersect the given ranges.</summary>
        public abstract IEnumerable<TagSnapshotRange<T>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter);

        public override string ToString() => key;
    }

    /// <summary>
    /// Base of indicator taggers. The stand-in keeps indicator tags in the document's indicator
    /// manager, so the tagger itself returns no tags.
    /// </summary>
    public abstract class IndicatorTaggerBase<TTag> : TaggerBase<TTag>
        where TTag : class, IIndicatorTag
    {
        /// <summary>Creates an indicator tagger for a document.</summary>
        protected IndicatorTaggerBase(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
            : base(key, orderings, document, isForLanguage)
        {
        }

        public override IEnumerable<TagSnapshotRange<TTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter)
        {
            yield break;
        }
    }

    /// <summary>Base of indicator tags; each kind draws its own glyph.</summary>
    public abstract class IndicatorTagBase : IIndicatorTag
    {
        /// <summary>Draws the glyph into the given bounds of the indicator margin.</summary>
        public abstract void DrawGlyph(TextViewDrawContext context, ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds);

        /// <summary>The largest centred square inside the bounds, one pixel in from each side.</summary>
        internal static Rect GlyphSquare(Rect bounds)
        {
            double size = Math.Max(0, Math.Min(bounds.Width, bounds.Height) - 2);
            return new Rect(bounds.Left + (bounds.Width - size) / 2, bounds.Top + (bounds.Height - size) / 2, size, size);
        }
    }

    /// <summary>A bookmark, drawn as a rounded square.</summary>
    public class BookmarkIndicatorTag : IndicatorTagBase
    {
        /// <summary>Whether the bookmark is enabled; a disabled one is drawn grey.</summary>
        public bool IsEnabled { get; set; } = true;

        public override void DrawGlyph(TextViewDrawContext context, ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds)
        {
            Rect square = GlyphSquare(bounds);
            context?.FillGeometry(new Point(), new RectangleGeometry(square, 2, 2), IsEnabled ? Brushes.SteelBlue : Brushes.LightGray);
        }
    }

    /// <summary>A breakpoint, drawn as a circle; a disabled one only as an outline.</summary>
    public class BreakpointIndicatorTag : IndicatorTagBase
    {
        /// <summary>Whether the breakpoint is enabled.</summary>
        public bool IsEnabled { get; set; } = true;

        public override void DrawGlyph(TextViewDrawContext context, ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds)
        {
            var circle = new EllipseGeometry(GlyphSquare(bounds));
            if (IsEnabled)
                context?.FillGeometry(new Point(), circle, Brushes.Firebrick);
            else
                context?.DrawGeometry(new Point(), circle, new Pen(Brushes.Firebrick, 1));
        }
    }

    /// <summary>The current statement, drawn as a triangle pointing right.</summary>
    public class CurrentStatementIndicatorTag : IndicatorTagBase
    {
        public override void DrawGlyph(TextViewDrawContext context, ITextViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds)
        {
            Rect square = GlyphSquare(bounds);
            var figure = new PathFigure { StartPoint = square.TopLeft, IsClosed = true };
            figure.Segments.Add(new LineSegment(new Point(square.Right, square.Top + square.Height / 2), true));
            figure.Segments.Add(new LineSegment(square.BottomLeft, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            context?.FillGeometry(new Point(), geometry, Brushes.Gold);
        }
    }

    /// <summary>A tag that classifies text with one classification type.</summary>
    public class ClassificationTag : IClassificationTag
    {
        /// <summary>Creates a tag for the classification type.</summary>
        public ClassificationTag(IClassificationType classificationType)
        {
            ClassificationType = classificationType;
        }

        /// <summary>The classification type of the tagged text.</summary>
        public IClassificationType ClassificationType { get; }
    }

    /// <summary>A language service that provides taggers of the given type for code documents.</summary>
    public class CodeDocumentTaggerProvider<TTagger>
        where TTagger : class
    {
        private readonly Type taggerType;

        /// <summary>Creates a provider for the tagger type.</summary>
        public CodeDocumentTaggerProvider(Type taggerType)
        {
            this.taggerType = taggerType;
        }

        public override string ToString() => taggerType?.Name ?? typeof(TTagger).Name;
    }
}

// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Highlighting styles, outlining, indicators and IntelliPrompt of the SyntaxEditor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
    /// <summary>How text of one classification type is drawn. Null means "not set".</summary>
    public interface IHighlightingStyle
    {
        /// <summary>Bold, or null.</summary>
        bool? Bold { get; set; }

        /// <summary>Italic, or null.</summary>
        bool? Italic { get; set; }

        /// <summary>Text colour, or null.</summary>
        Color? Foreground { get; set; }
    }

    /// <summary>Maps classification types to highlighting styles.</summary>
    public interface IHighlightingStyleRegistry
    {
        /// <summary>
        /// The style of a classification type. A type without a style gets a new empty style,
        /// which is registered, so the result is never null.
        /// </summary>
        IHighlightingStyle this[IClassificationType classificationType] { get; }

        /// <summary>Sets the style of a classification type.</summary>
        void Register(IClassificationType classificationType, IHighlightingStyle style);
    }

    /// <summary>Holds the registry that all editors share.</summary>
    public static class AmbientHighlightingStyleRegistry
    {
        /// <summary>The shared registry.</summary>
        public static IHighlightingStyleRegistry Instance { get; } = new HighlightingStyleRegistry();
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    /// <summary>A highlighting style with nothing set.</summary>
    public class HighlightingStyle : IHighlightingStyle
    {
        public bool? Bold { get; set; }

        public bool? Italic { get; set; }

        public Color? Foreground { get; set; }
    }

    internal sealed class HighlightingStyleRegistry : IHighlightingStyleRegistry
    {
        private readonly Dictionary<IClassificationType, IHighlightingStyle> styles = new Dictionary<IClassificationType, IHighlightingStyle>();

        public IHighlightingStyle this[IClassificationType classificationType]
        {
            get
            {
                if (classificationType == null)
                    return new HighlightingStyle();
                if (!styles.TryGetValue(classificationType, out IHighlightingStyle style))
                {
                    style = new HighlightingStyle();
                    styles[classificationType] = style;
                }
                return style;
            }
        }

        public void Register(IClassificationType classificationType, IHighlightingStyle style)
        {
            if (classificationType != null)
                styles[classificationType] = style ?? new HighlightingStyle();
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining
{
    /// <summary>How outlining (folding) regions are made.</summary>
    public enum OutliningMode
    {
        /// <summary>No outlining.</summary>
        None,

        /// <summary>Regions come from the language.</summary>
        Automatic,
    }

    /// <summary>A foldable region; enumerating it gives its child regions.</summary>
    public interface IOutliningNode : IEnumerable<IOutliningNode>
    {
        /// <summary>Whether the region is folded.</summary>
        bool IsCollapsed { get; set; }
    }

    /// <summary>The outlining of a document.</summary>
    public interface IOutliningManager
    {
        /// <summary>The outlining mode.</summary>
        OutliningMode ActiveMode { get; set; }

        /// <summary>The node whose children are the top-level regions.</summary>
        IOutliningNode RootNode { get; }

        /// <summary>Unfolds every region.</summary>
        void ExpandAllOutlining();

        /// <summary>Folds or unfolds the innermost region at an offset.</summary>
        void ToggleOutliningExpansion(TextSnapshotOffset offset);
    }

    /// <summary>Outlining without a language outliner: the root node never gets children.</summary>
    internal sealed class OutliningManager : IOutliningManager
    {
        public OutliningMode ActiveMode { get; set; } = OutliningMode.Automatic;

        public IOutliningNode RootNode { get; } = new OutliningNode();

        public void ExpandAllOutlining()
        {
            Expand(RootNode);
        }

        public void ToggleOutliningExpansion(TextSnapshotOffset offset)
        {
        }

        private static void Expand(IOutliningNode node)
        {
            foreach (IOutliningNode child in node)
            {
                child.IsCollapsed = false;
                Expand(child);
            }
        }
    }

    internal sealed class OutliningNode : IOutliningNode
    {
        private readonly List<IOutliningNode> children = new List<IOutliningNode>();

        public bool IsCollapsed { get; set; }

        public IEnumerator<IOutliningNode> GetEnumerator() => children.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Indicators
{
    /// <summary>The indicators of a document, each kept with the tagger type it belongs to.</summary>
    public interface IIndicatorManager
    {
        /// <summary>Adds an indicator tag to a line.</summary>
        TagVersionRange<TTag> Add<TTagger, TTag>(ITextSnapshotLine line, TTag tag)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;

        /// <summary>Finds the first indicator after (or, searching up, before) the given line, or null.</summary>
        TagVersionRange<TTag> FindNext<TTagger, TTag>(ITextSnapshotLine line, TagSearchOptions<TTag> options)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;

        /// <summary>Removes an indicator tag; false when it was not there.</summary>
        bool Remove<TTagger, TTag>(TTag tag)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;

        /// <summary>Removes all indicators of the tagger type.</summary>
        void Clear<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;

        /// <summary>The number of indicators of the tagger type.</summary>
        int GetCount<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;

        /// <summary>The indicators of the tagger type, in the order they were added.</summary>
        IEnumerable<TagVersionRange<TTag>> GetInstances<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag;
    }

    /// <summary>Indicator storage as a plain list; ranges are not moved by later edits.</summary>
    internal sealed class IndicatorManager : IIndicatorManager
    {
        private readonly ICodeDocument document;
        private readonly List<Entry> entries = new List<Entry>();

        internal IndicatorManager(ICodeDocument document)
        {
            this.document = document;
        }

        public TagVersionRange<TTag> Add<TTagger, TTag>(ITextSnapshotLine line, TTag tag)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            var range = new TextVersionRange(new TextSnapshotRange(document.CurrentSnapshot, line.StartOffset, line.EndOffset));
            entries.Add(new Entry(typeof(TTagger), tag, range));
            return new TagVersionRange<TTag>(range, tag);
        }

        public TagVersionRange<TTag> FindNext<TTagger, TTag>(ITextSnapshotLine line, TagSearchOptions<TTag> options)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            bool up = options != null && options.SearchUp;
            List<Entry> sorted = Of<TTagger>().OrderBy(StartOf).ToList();
            Entry found = up
                ? sorted.LastOrDefault(entry => StartOf(entry) < line.StartOffset)
                : sorted.FirstOrDefault(entry => StartOf(entry) > line.EndOffset);
            if (found == null && options != null && options.CanWrap)
                found = up ? sorted.LastOrDefault() : sorted.FirstOrDefault();
            return found == null ? null : new TagVersionRange<TTag>(found.Range, (TTag)found.Tag);
        }

        public bool Remove<TTagger, TTag>(TTag tag)
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            return entries.RemoveAll(entry => entry.TaggerType == typeof(TTagger) && ReferenceEquals(entry.Tag, tag)) > 0;
        }

        public void Clear<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            entries.RemoveAll(entry => entry.TaggerType == typeof(TTagger));
        }

        public int GetCount<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            return Of<TTagger>().Count();
        }

        public IEnumerable<TagVersionRange<TTag>> GetInstances<TTagger, TTag>()
            where TTagger : IndicatorTaggerBase<TTag>
            where TTag : class, IIndicatorTag
        {
            return Of<TTagger>().Select(entry => new TagVersionRange<TTag>(entry.Range, (TTag)entry.Tag)).ToList();
        }

        private IEnumerable<Entry> Of<TTagger>() => entries.Where(entry => entry.TaggerType == typeof(TTagger));

        private int StartOf(Entry entry) => entry.Range.Translate(document.CurrentSnapshot).StartOffset;

        private sealed class Entry
        {
            internal Entry(Type taggerType, object tag, ITextVersionRange range)
            {
                TaggerType = taggerType;
                Tag = tag;
                Range = range;
            }

            internal Type TaggerType { get; }

            internal object Tag { get; }

            internal ITextVersionRange Range { get; }
        }
    }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    /// <summary>Requests the completion list. The stand-in has no IntelliPrompt, so there is nothing to show.</summary>
    internal sealed class CompletionRequestAction : EditActionBase
    {
        internal CompletionRequestAction()
            : base("RequestIntelliPromptAutoComplete")
        {
        }

        public override void Execute(IEditorView view)
        {
        }
    }
}

using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Text.Implementation;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// A tagger that tags the entire document.
    /// </summary>
    public class WholeTextTagger : TaggerBase<IClassificationTag> {

        // Stores a reference to the document
        private ICodeDocument document;
        /// <summary>
        /// Classification shared by all instances; the static constructor registers it with the
        /// ambient style registry once, so every tag it produces resolves to the same style.
        /// </summary>
        internal static readonly IClassificationType WholeTextClassificationType;

        // Static constructor
        static WholeTextTagger() {
            // Initializes the class type object
            WholeTextTagger.WholeTextClassificationType = new ClassificationType("WholeText");

            // Registers the class type with the ambient highlighting style registry
            AmbientHighlightingStyleRegistry.Instance.Register(WholeTextClassificationType, new HighlightingStyle());
        }
        /// <summary>
        /// Initializes a new instance of the WholeTextTagger class.
        /// </summary>
        /// <param name="document">The <see cref="ICodeDocument"/> for which to provide tags.</param>
        public WholeTextTagger(ICodeDocument document) : 
            base("WholeText", new Ordering[] { new Ordering("Token", OrderPlacement.After) }, document, true) {
            
            // Stores a reference to the document
            this.document = document;
        }
        /// <summary>
        /// Returns the tags for the snapshot ranges.
        /// </summary>
        /// <param name="snapshotRanges">The snapshot ranges to return tags for.</param>
        /// <param name="parameter">An optional parameter.</param>
        /// <returns>An <see cref="IEnumerable{TagSnapshotRange}"/> containing classification tags.</returns>
        public override IEnumerable<TagSnapshotRange<IClassificationTag>> GetTags(NormalizedTextSnapshotRangeCollection snapshotRanges, object parameter) {
            // The whole current snapshot is tagged whatever ranges were requested, so a request
            // for one line still yields a single tag spanning the entire document. The tagger is
            // ordered after "Token", so its style sits on top of token classification.
            yield return new TagSnapshotRange<IClassificationTag>(document.CurrentSnapshot.SnapshotRange, new ClassificationTag(WholeTextClassificationType));
        }
    }
}

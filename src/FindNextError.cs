using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Linq;
using System.Windows.Input;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// Moves the caret to the first parser error on a line below the caret, or wraps to the first
    /// error in the list when none lies below.
    /// </summary>
    public class FindNextError: EditActionBase
    {
        SyntaxEditor syntaxeditor;

        /// <summary>
        /// Created lazily on first access and shared by every instance.
        /// </summary>
        static RoutedCommand command;

        /// <summary>
        /// Creates a new instance of the <see cref="TabbedSyntaxEditor.FindNextError"/> class.
        /// </summary>
        /// <param name="editor">The syntax editor.</param>
        public FindNextError(SyntaxEditor editor)
            : base("FindNextError")
        {
            syntaxeditor = editor;
        }

        /// <summary>
        /// Gets the associated command.
        /// </summary>
        /// <value>The associated command.</value>
        public static RoutedCommand Command
        {
            get
            {
                if (command == null)
                    command = new RoutedCommand("FindNextError", typeof(SyntaxEditor));

                return command;
            }
        }

        public override void Execute(IEditorView view)
        {
            // Only LL parser results carry an error list; any other parse data, or none yet,
            // leaves the caret where it is.
            ILLParseData poLLParser = (syntaxeditor.Document.ParseData as ILLParseData);
            if (poLLParser != null)
            {
                // Null when Errors is null, and a null count compares false with zero, so both the
                // null and the empty list skip the jump.
                int? nErrorCount = poLLParser.Errors?.Count();
                if (nErrorCount > 0)
                {
                    // is there an error, which is below the current caret?
                    int nLogicalLine = syntaxeditor.ActiveView.Selection.CaretPosition.Line;
                    // Picks the first error in enumeration order whose line is past the caret, so
                    // it assumes the errors are listed in document order. Errors on the caret line
                    // itself are skipped.
                    foreach (var Error in poLLParser.Errors)
                    {
                        var Start = Error.PositionRange.FirstPosition;
                        if (Start.Line > nLogicalLine)
                        {
                            syntaxeditor.ActiveView.Selection.CaretPosition = Start;
                            return;
                        }
                    }

                    // if not, start with to error at the top of the file
                    syntaxeditor.ActiveView.Selection.CaretPosition = poLLParser.Errors.First().PositionRange.FirstPosition;
                }
            }
        }
    }
}

/*
 * Runs one find-next step in an editor view, using the find/replace options held by the
 * PythonEditor, and reports errors, "not found" and a return to the starting hit through message
 * boxes. The first hit of a new search stores its start offset and a copy of the options. Later
 * runs with equal options compare each hit with that offset, translated into the current snapshot,
 * to tell when the search has come back around. FindHelper compares, converts and copies the
 * option objects for this.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor
{
    public class CustomFind : EditActionBase
    {
        /// <summary>
        /// Created on the first read of Command and then shared by every instance.
        /// </summary>
        static RoutedCommand command;

        PythonEditor editor;
        /// <summary>
        /// Start of the first hit of the current search. It is kept as a snapshot offset so it can
        /// be translated after the text is edited.
        /// </summary>
        TextSnapshotOffset searchStart;
        /// <summary>
        /// Null until the first hit. The guard in Execute ensures the live options are never null,
        /// so the first run always counts as a new search.
        /// </summary>
        FindReplaceOptions lastOptions;

        public CustomFind(PythonEditor editor) :
            base("CustomFind")
        {
            this.editor = editor;
        }

        public static RoutedCommand Command
        {
            get
            {
                if (command == null)
                    command = new RoutedCommand("CustomFind", typeof(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor));

                return command;
            }
        }

        public ISearchResultSet LastFindReplaceResultSet { get; private set; }

        bool displayMessages = true;

        /// <summary>
        /// Whether the message boxes are shown; while the host suppresses dialogs none is shown.
        /// </summary>
        public bool DisplayMessages
        {
            // A host that suppresses dialogs overrides a true local flag.
            get { return displayMessages && !editor.editorManager.HostSuppressesDialogs; }
            set { displayMessages = value; }
        }

        public override void Execute(IEditorView view)
        {
            // With no editor, no options or empty find text the action does nothing and shows no
            // message.
            if (editor != null && editor.FindReplaceOptions != null &&
              !string.IsNullOrEmpty(editor.FindReplaceOptions.FindText))
            {
                bool newSearch;

                try
                {
                    // Read before searching, because the scroll padding below is derived from it.
                    int visibleLines = view.VisibleViewLines.Count;

                    // Any change to text, flags, direction, scope or search type starts a new
                    // search and resets the wrap start below. The options are kept only once a
                    // hit has set that start, so a search that found nothing counts as new again.
                    newSearch = !FindHelper.FindReplaceOptionsEqual(lastOptions, editor.FindReplaceOptions);

                    var options = FindHelper.ConvertFindReplaceOptions(editor.FindReplaceOptions);
                    // Only Results[0] of this set is used below.
                    LastFindReplaceResultSet = view.Searcher.FindNext(options);

                    if (LastFindReplaceResultSet.Results.Count > 0)
                    {
                        // Cache the original searchStart offset for wrap detection purposes
                        if (newSearch)
                        {
                            TextSnapshotRange result = LastFindReplaceResultSet.Results[0].FindSnapshotRange;
                            searchStart = new TextSnapshotOffset(result.Snapshot, result.StartOffset);
                            // A copy is needed. Storing the live object would make ReferenceEquals
                            // true on every later run, so edits such as the SearchUp changes made
                            // by other actions would never start a new search.
                            lastOptions = FindHelper.CopyFindReplaceOptions(editor.FindReplaceOptions);
                        }

                        // Scroll the next occurrence into view with some padding if it's within
                        // one half screen's worth of lines from the current edge
                        int padding = visibleLines / 2;

                        TextPosition endPosition = LastFindReplaceResultSet.Results[0].FindSnapshotRange.EndPosition;
                        if (!editor.FindReplaceOptions.SearchUp)
                        {
                            if ((endPosition >= view.VisibleViewLines.Last().EndPosition) &&
                              (endPosition.Line + padding <= view.SyntaxEditor.Document.CurrentSnapshot.Lines.Count))
                            {
                                view.Scroller.ScrollLineToVisibleMiddle();
                            }
                        }
                        else
                        {
                            // Searching up, the view is recentred only when the hit ends at or
                            // before the start of the first visible line.
                            if (endPosition <= view.VisibleViewLines.First().StartPosition)
                                view.Scroller.ScrollLineToVisibleMiddle();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Returning here keeps the wrap and not-found checks below from reading a
                    // result set from an earlier run.
                    if (DisplayMessages)
                        MessageBox.Show(editor.MainControl, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message,
                          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                // On a new search the hit has just set searchStart, so this comparison would
                // always match; only repeated searches are checked.
                if (!newSearch)
                {
                    // Check if reached the wrapped search start offset
                    if (LastFindReplaceResultSet.Results.Count > 0)
                    {
                        // The stored offset is translated through any edits since it was recorded
                        // before it is compared with this hit's start.
                        if (LastFindReplaceResultSet.Results[0].FindSnapshotRange.StartOffset == (int)searchStart.TranslateTo(view.SyntaxEditor.Document.CurrentSnapshot, TextOffsetTrackingMode.Negative))
                        {
                            if (DisplayMessages)
                                MessageBox.Show(editor.MainControl, Resource.FindReplaceForm_PastSearchStartOffset_Message,
                                  Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                            // searchStart and lastOptions stay as they are, so the next run
                            // continues past the start without resetting.
                            return;
                        }
                    }
                }

                // Show "not found" notification
                if (LastFindReplaceResultSet.Results.Count == 0 && DisplayMessages)
                {
                    MessageBox.Show(editor.MainControl, Resource.FindReplaceForm_NotFound_Message,
                      Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }


    //Helper class
    static class FindHelper
    {
        /// <summary>
        /// Both null gives true through ReferenceEquals, while exactly one null gives false.
        /// SearchHiddenText and ReplaceText are compared too, so changing either one starts a new
        /// search even though they do not affect the find.
        /// </summary>
        internal static bool FindReplaceOptionsEqual(this FindReplaceOptions a, FindReplaceOptions b)
        {
            return
              ReferenceEquals(a, b) ||
              (
                ((a != null) && (b != null)) &&
                (a.FindText == b.FindText) &&
                (a.ReplaceText == b.ReplaceText) &&
                (a.MatchCase == b.MatchCase) &&
                (a.MatchWholeWord == b.MatchWholeWord) &&
                (a.SearchUp == b.SearchUp) &&
                (a.SearchHiddenText == b.SearchHiddenText) &&
                (a.SearchInSelection == b.SearchInSelection) &&
                (a.SearchType == b.SearchType)
              );
        }

        /// <summary>
        /// SearchHiddenText is not carried over. A search type outside the three cases leaves
        /// PatternProvider at the EditorSearchOptions default.
        /// </summary>
        internal static IEditorSearchOptions ConvertFindReplaceOptions(FindReplaceOptions options)
        {
            EditorSearchOptions editorOptions = new EditorSearchOptions();
            editorOptions.FindText = options.FindText;
            editorOptions.ReplaceText = options.ReplaceText;
            editorOptions.MatchCase = options.MatchCase;
            editorOptions.MatchWholeWord = options.MatchWholeWord;
            editorOptions.SearchUp = options.SearchUp;
            editorOptions.Scope = (options.SearchInSelection ? EditorSearchScope.Selection : EditorSearchScope.Document);

            switch (options.SearchType)
            {
                case FindReplaceSearchType.Normal: editorOptions.PatternProvider = ActiproSoftware.Text.Searching.SearchPatternProviders.Normal; break;
                case FindReplaceSearchType.Wildcard: editorOptions.PatternProvider = ActiproSoftware.Text.Searching.SearchPatternProviders.Wildcard; break;
                case FindReplaceSearchType.RegularExpression: editorOptions.PatternProvider = ActiproSoftware.Text.Searching.SearchPatternProviders.RegularExpression; break;
            }

            return editorOptions;
        }

        /// <summary>
        /// Copies exactly the eight fields that FindReplaceOptionsEqual compares, so the copy
        /// compares equal to its source.
        /// </summary>
        internal static FindReplaceOptions CopyFindReplaceOptions(FindReplaceOptions options)
        {
            return new FindReplaceOptions
            {
                FindText = options.FindText,
                ReplaceText = options.ReplaceText,
                MatchCase = options.MatchCase,
                MatchWholeWord = options.MatchWholeWord,
                SearchUp = options.SearchUp,
                SearchHiddenText = options.SearchHiddenText,
                SearchInSelection = options.SearchInSelection,
                SearchType = options.SearchType,
            };
        }
    }

}

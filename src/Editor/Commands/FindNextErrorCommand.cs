/*
 * Finds the next line below the caret that holds a syntax error in the document's semantic parse
 * data and passes it to LanguageUtils.GotoLine. If no error lies below the caret, it wraps to the
 * first error line.
 */
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using LangAddOn.Language;
using LangAddOn.VBSAddOn;
using LangAddOn.VBSAddOn.Ast;

namespace TabbedSyntaxEditor.Editor.Commands
{
	public class FindNextErrorCommand : EditCommand
	{
		public override void Execute(EditCommandContext context)
		{
			SyntaxEditor syntaxEditor = (SyntaxEditor)context.SyntaxEditor;
			if (syntaxEditor != null)
			{
				Document document = syntaxEditor.Document;
				if(document != null)
				{
					VBSCompilationUnit compilationUnit = document.SemanticParseData as VBSCompilationUnit;

					if (compilationUnit != null && compilationUnit.HasErrors)
					{
						var currentLine = syntaxEditor.Caret.DocumentPosition.Line;
						// Keyed by line, so the list stays sorted ascending and each line keeps
						// only its first error.
						var syntaxErrorsList = new SortedList<int, VBSSyntaxError>();
                        // find all the errors
                        foreach (var syntaxError in compilationUnit.SyntaxErrors)
                        {
							VBSSyntaxError vbsSyntaxError = syntaxError as VBSSyntaxError;
							if (vbsSyntaxError != null)
							{
								// add the first error at a line
								var pos = document.OffsetToPosition(vbsSyntaxError.TextRange.StartOffset);
								if (!syntaxErrorsList.ContainsKey(pos.Line))
									syntaxErrorsList.Add(pos.Line, vbsSyntaxError);
							}
						}

						int gotoLine = syntaxErrorsList.Keys[0];
						for(int i=0;i< syntaxErrorsList.Count;i++)
						{
							int errorLine = syntaxErrorsList.Keys[i];
							if (errorLine > currentLine)
							{
								gotoLine = errorLine;
								break;
							}
						}
						LanguageUtils.GotoLine(syntaxEditor, gotoLine, true);
					}
				}
			}
		}
	}
}

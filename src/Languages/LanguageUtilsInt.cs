using System;
using LangAddOn.VBSAddOn;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.Languages
{
    // Placeholder with the callers' signatures; the language-utilities issue writes it.
    public class LanguageUtilsInt : ILanguageUtils
    {
        public LanguageUtilsInt(VbsEditor editor, VBSSyntaxLanguage language)
        {
            throw new NotImplementedException();
        }

        public bool ReparseDocument() { throw new NotImplementedException(); }
        public bool RenameGlobalObject(string originalName, string newName, int minLineIndex) { throw new NotImplementedException(); }
        public string[] GetGlobalFunctionList() { throw new NotImplementedException(); }
        public bool IsGlobalFunctionDefined(string functionName) { throw new NotImplementedException(); }
        public bool RenameGlobalFunction(string originalName, string newName, int minLineIndex, bool FindAndRenameCallsOnFunction) { throw new NotImplementedException(); }
        public bool GotoGlobalFunction(string functionName) { throw new NotImplementedException(); }
        public bool GetGlobalFunctionInformations(string functionName, out string funcHeader, out string funcBody, out string funcFooter) { throw new NotImplementedException(); }
        public bool SelectGlobalFunction(string functionName) { throw new NotImplementedException(); }
        public bool MarkGlobalFunctionWithSpecialComment(string functionName) { throw new NotImplementedException(); }
        public bool DeleteGlobalFunction(string functionName) { throw new NotImplementedException(); }
        public bool MarkGlobalFunctionListWithSpecialComment(string[] arrFuncNames) { throw new NotImplementedException(); }
        public bool DeleteGlobalFunctionList(string[] arrFuncNames) { throw new NotImplementedException(); }
        public long AddGlobalFucntionCallsNewFirstParameter(string functionName, string parameterValue) { throw new NotImplementedException(); }
        public long AddGlobalFucntionCallsNewFirstParameterList(string[,] arrFuncSignChanges) { throw new NotImplementedException(); }
        public bool DeleteLinesWithSpecialComment() { throw new NotImplementedException(); }
    }
}

using TabbedSyntaxEditor.TabulatorStuff;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    public class SheetsTests
    {
        [Fact]
        public void AddingAVBScriptSheetGivesADocument()
        {
            using (var control = new ToTabbedSyntaxEditor(null))
            {
                IToSheets sheets = control.GetSheets().GetInterface();

                IToSheet sheet = sheets.Add();

                Assert.Equal(1, sheets.Count);
                sheet.Document.Text = "Dim a\na = 1";
                Assert.Equal("Dim a\na = 1", sheet.Document.Text);
                Assert.Equal(2, sheet.Document.LineCount);
            }
        }
    }
}

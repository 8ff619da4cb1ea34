/*
 * A small Windows Forms host for the tabbed editor. It creates a form and the editor, places the
 * editor in the form's window and hooks console writers to the editor's events. It then adds a
 * sheet that uses the language from AddSUDVBSLanguage and loads the file named by the first
 * argument. The form's message loop runs until the form is closed, and GC_PrepareClose is called
 * after that.
 */
using System;
using System.Windows.Forms;
using TabbedSyntaxEditor;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.TabulatorStuff;

namespace HostExample
{
    /// <summary>
    /// A short host: shows the tabbed editor in a form, opens the file named on the command line
    /// in a VBScript sheet with the VBScript language and writes the editor's events to the console.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "Tabbed syntax editor", Width = 800, Height = 600 };
            ToTabbedSyntaxEditorInt editor = new ToTabbedSyntaxEditorInt();
            // Create returns 0 on success; any other value ends the program before anything is
            // shown.
            if (editor.Create() != 0)
            {
                Console.Error.WriteLine("The editor could not be created.");
                return;
            }
            // Reading form.Handle creates the form's window, so the editor gets its parent before
            // Application.Run makes the form visible.
            editor.Show(form.Handle);

            editor.OnDocumentModified += (tab, fileStateChanged) => Console.WriteLine("modified: tab " + tab);
            editor.OnDocumentSelectionChanged += (tab, line, col) => Console.WriteLine("caret: line " + line + ", column " + col);
            editor.OnActiveTabChanged += () => Console.WriteLine("active tab changed");
            editor.OnDocumentExternalModification += (tab, type) => Console.WriteLine("file changed outside: " + type);
            editor.OnQueryContextMenu += (tab, context, menu) =>
            {
                // The item gets ID 1 and is enabled; the handler adds it each time the menu is
                // queried.
                menu.Add("Say hello", 1, true);
                return true;
            };
            editor.OnContextItemClick += item => Console.WriteLine("menu: " + item.Caption);

            string languageKey = editor.Languages.AddSUDVBSLanguage();
            IToSheet sheet = editor.Sheets.Add();
            sheet.Document.LanguageKey = languageKey;
            // The argument is made absolute before loading. A failed load is only reported, and
            // the form still opens.
            if (args.Length > 0 && !sheet.Document.Load(System.IO.Path.GetFullPath(args[0]), eEncoding.UTF8))
            {
                Console.Error.WriteLine("Could not load " + args[0]);
            }

            Application.Run(form);
            // Application.Run blocks until the form closes, so this runs only at shutdown.
            editor.GC_PrepareClose();
        }
    }
}

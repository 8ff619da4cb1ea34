// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor).
// Written from the callers in src/, not from the real library.
// Print options and the print document that prints the editor text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// How long lines wrap.
    /// </summary>
    public enum WordWrapType
    {
        None,
        Character,
        Word,
    }

    /// <summary>
    /// Print options of an editor.
    /// </summary>
    public class PrintSettings
    {
        private readonly SyntaxEditor m_editor;
        private EditorPrintDocument m_printDocument;

        internal PrintSettings(SyntaxEditor editor)
        {
            m_editor = editor;
            DocumentTitle = "";
            WordWrap = WordWrapType.Word;
        }

        /// <summary>The header title.</summary>
        public string DocumentTitle { get; set; }

        public bool ExpandOutliningNodes { get; set; }
        public bool WordWrapGlyphVisible { get; set; }
        public WordWrapType WordWrap { get; set; }
        public bool LineNumberMarginVisible { get; set; }
        public bool OutliningIndicatorsVisible { get; set; }
        public bool SelectionMarginMarksVisible { get; set; }

        /// <summary>The print document that prints the editor text (created on first use).</summary>
        public PrintDocument PrintDocument
        {
            get
            {
                if (m_printDocument == null)
                {
                    m_printDocument = new EditorPrintDocument(this);
                }
                return m_printDocument;
            }
        }

        /// <summary>The page count for the current settings and page margins.</summary>
        public int TotalPageCount
        {
            get
            {
                RectangleF bounds;
                try
                {
                    bounds = PrintDocument.DefaultPageSettings.Bounds;
                    Margins m = PrintDocument.DefaultPageSettings.Margins;
                    bounds = RectangleF.FromLTRB(bounds.Left + m.Left, bounds.Top + m.Top, bounds.Right - m.Right, bounds.Bottom - m.Bottom);
                }
                catch (Exception)
                {
                    bounds = new RectangleF(100, 100, 650, 900);
                }
                int rows = LayoutRows(bounds.Width, PrintCharWidth()).Count;
                int perPage = RowsPerPage(bounds.Height);
                return Math.Max(1, (rows + perPage - 1) / perPage);
            }
        }

        internal Font Font
        {
            get { return m_editor.Font; }
        }

        /// <summary>Rows on one page below the title.</summary>
        internal int RowsPerPage(float height)
        {
            float lineHeight = Font.SizeInPoints * 100f / 72f * 1.2f;
            return Math.Max(1, (int)((height - 2 * lineHeight) / lineHeight));
        }

        /// <summary>Character width in 1/100 inch.</summary>
        internal float PrintCharWidth()
        {
            return Math.Max(1f, m_editor.CharWidth * 100f / 96f);
        }

        /// <summary>The printed rows (wrapped, with line numbers when enabled).</summary>
        internal List<string> LayoutRows(float width, float charWidth)
        {
            Document document = m_editor.Document;
            int digits = document.Lines.Count.ToString().Length;
            int columns = Math.Max(10, (int)(width / charWidth) - (LineNumberMarginVisible ? digits + 1 : 0));
            List<string> rows = new List<string>();
            for (int i = 0; i < document.Lines.Count; i++)
            {
                string text = document.Lines[i].Text.Replace("\t", new string(' ', document.TabSize));
                bool firstRow = true;
                do
                {
                    int take = text.Length;
                    if (WordWrap != WordWrapType.None && take > columns)
                    {
                        take = columns;
                        int space = text.LastIndexOf(' ', columns - 1);
                        if (WordWrap == WordWrapType.Word && space > 0)
                        {
                            take = space + 1;
                        }
                    }
                    string prefix = LineNumberMarginVisible ? (firstRow ? (i + 1).ToString().PadLeft(digits) : new string(' ', digits)) + " " : "";
                    rows.Add(prefix + text.Substring(0, take));
                    text = text.Substring(take);
                    firstRow = false;
                }
                while (text.Length > 0);
            }
            return rows;
        }

        /// <summary>The pages PrintDocument prints, drawn into images (no printer needed).</summary>
        internal List<Image> RenderPages()
        {
            PageImageController controller = new PageImageController();
            PrintController printController = PrintDocument.PrintController;
            PrintDocument.PrintController = controller;
            try
            {
                PrintDocument.Print();
            }
            finally
            {
                PrintDocument.PrintController = printController;
            }
            return controller.Pages;
        }

        /// <summary>Gives each page a white image at 100 dots per inch (the print unit).</summary>
        private sealed class PageImageController : PrintController
        {
            public readonly List<Image> Pages = new List<Image>();

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                Bitmap page = new Bitmap(Math.Max(1, e.PageBounds.Width), Math.Max(1, e.PageBounds.Height));
                page.SetResolution(100, 100);
                Pages.Add(page);
                Graphics g = Graphics.FromImage(page);
                g.Clear(Color.White);
                return g;
            }
        }

        /// <summary>Prints the editor text page by page.</summary>
        private sealed class EditorPrintDocument : PrintDocument
        {
            private readonly PrintSettings m_settings;
            private List<string> m_rows;
            private int m_nextRow;

            public EditorPrintDocument(PrintSettings settings)
            {
                m_settings = settings;
            }

            protected override void OnBeginPrint(PrintEventArgs e)
            {
                base.OnBeginPrint(e);
                m_rows = null;
                m_nextRow = 0;
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                base.OnPrintPage(e);
                Rectangle bounds = e.MarginBounds;
                Font font = m_settings.Font;
                float lineHeight = font.GetHeight(e.Graphics);
                if (m_rows == null)
                {
                    float charWidth = e.Graphics.MeasureString(new string('M', 20), font, PointF.Empty, StringFormat.GenericTypographic).Width / 20f;
                    m_rows = m_settings.LayoutRows(bounds.Width, Math.Max(1f, charWidth));
                }
                float y = bounds.Top;
                using (Font titleFont = new Font(font, FontStyle.Bold))
                {
                    e.Graphics.DrawString(m_settings.DocumentTitle ?? "", titleFont, Brushes.Black, bounds.Left, y);
                }
                y += lineHeight;
                e.Graphics.DrawLine(Pens.Black, bounds.Left, y, bounds.Right, y);
                y += lineHeight;
                while (m_nextRow < m_rows.Count && y + lineHeight <= bounds.Bottom)
                {
                    e.Graphics.DrawString(m_rows[m_nextRow], font, Brushes.Black, bounds.Left, y, StringFormat.GenericTypographic);
                    y += lineHeight;
                    m_nextRow++;
                }
                e.HasMorePages = m_nextRow < m_rows.Count;
            }
        }
    }
}

/*
 * Adapts a ToSyntaxEditor control to the IToDocument and IToSyntaxErrors interfaces, and adds a
 * small garbage-collection helper. Callers pass the editor to the constructor, and most members
 * then forward to it only while that reference is non-null, returning empty strings, zero, false,
 * null or eEncoding.UNKNOWN otherwise. Rows, columns and line indexes are shown to callers
 * counting from one, while the editor counts from zero, so the adapter adds or subtracts one on
 * the way through. Syntax errors are read through a fresh ToSyntaxErrorsInt that wraps the same
 * editor.
 */
using System;
using System.Text;

namespace TabbedSyntaxEditor.Editor
{
	#region ToSyntaxEditor

	public class ToSyntaxEditorInt : IToDocument
	{
		/// <summary>
		/// The wrapped editor, set once in the constructor and possibly null; the IsValid property
		/// reports whether it is non-null, and the guarded members check it before forwarding.
		/// </summary>
		protected ToSyntaxEditor	m_poToSyntaxEditor = null;

		public	ToSyntaxEditorInt(ToSyntaxEditor poToSyntaxEditor)
		{
			this.m_poToSyntaxEditor = poToSyntaxEditor;
		}
		~ToSyntaxEditorInt()
		{
		}

		public string FileNamePath
		{
			get
			{
				string sgRetPath = "";

				if (IsValid == true)
				{
					sgRetPath = this.m_poToSyntaxEditor.FileNamePath;
				}

				return sgRetPath;
			}
		}
		public bool FileWriteProtected
		{
			get
			{
				bool bFileWriteProtected = false;

				if (IsValid == true)
				{
					bFileWriteProtected = this.m_poToSyntaxEditor.IsFileWriteProtected;
				}

				return bFileWriteProtected;
			}
		}
		public string Text
		{
			get
			{
				string sgText = "";

				if (IsValid == true)
				{
					sgText = this.m_poToSyntaxEditor.Text;
				}

				return sgText;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.Text = value;
				}
			}
		}
		public string LanguageKey
		{
			get
			{
				string sgLanguageKey = "";

				if (IsValid == true)
				{
					sgLanguageKey = this.m_poToSyntaxEditor.LanguageKey;
				}

				return sgLanguageKey;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.LanguageKey = value;
				}
			}
		}
		/// <summary>
		/// Unlike most members, this reads the editor without the IsValid check.
		/// </summary>
		public TabbedSyntaxEditor.Languages.ILanguageUtils LanguageUtils
		{
			get
			{
				TabbedSyntaxEditor.Languages.ILanguageUtils poUtils = this.m_poToSyntaxEditor.LanguageUtils;

				return poUtils;
			}
		}
		public bool Modified
		{
			get
			{
				bool bModified = false;

				if (IsValid == true)
				{
					bModified = this.m_poToSyntaxEditor.Modified;
				}

				return bModified;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.Modified = value;
				}
			}
		}
		public bool ReadOnly
		{
			get
			{
				bool bISReadOnly = false;

				if (IsValid == true)
				{
					bISReadOnly = this.m_poToSyntaxEditor.ReadOnly;
				}

				return bISReadOnly;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.ReadOnly = value;
				}
			}
		}
		public int ActiveRow
		{
			get
			{
				int dwActiveRow = 0;

				if (IsValid == true)
				{
					// visible row is < 0 based (but first visible is "1"), so we must add "1"
					dwActiveRow = this.m_poToSyntaxEditor.ActiveRow + 1;
				}

				return dwActiveRow;
			}
			set
			{
				if (IsValid == true)
				{
					// visible row is < 0 based (but first visible is "1"), so we must subtract "1"
					this.m_poToSyntaxEditor.ActiveRow = value - 1;
				}
			}
		}
		public int ActiveColumn
		{
			get
			{
				int dwActiveColumn = 0;

				if (IsValid == true)
				{
					// visible column is 0 based (but first visible is "1"), so we must add "1"
					dwActiveColumn = this.m_poToSyntaxEditor.ActiveColumn + 1;
				}

				return dwActiveColumn;
			}
			set
			{
				if (IsValid == true)
				{
					// visible column is 0 based (but first visible is "1"), so we must subtract "1"
					this.m_poToSyntaxEditor.ActiveColumn = value - 1;
				}
			}
		}
		/// <summary>
		/// The editor's value is returned one greater, so an editor value of 29 reads as 30 here;
		/// there is no setter, so no reverse conversion exists.
		/// </summary>
		public int VisibleRowCount
		{
			get
			{
				int dwVisibleRowCount = 0;

				if (IsValid == true)
				{
					dwVisibleRowCount = this.m_poToSyntaxEditor.VisibleRowCount + 1;
				}

				return dwVisibleRowCount;
			}
		}
		public int FirstVisibleRow
		{
			get
			{
				int dwFirstVisibleRow = 0;

				if (IsValid == true)
				{
					// visible row is < 0 based (but first visible is "1"), so we must add "1"
					dwFirstVisibleRow = this.m_poToSyntaxEditor.FirstVisibleRow + 1;
				}

				return dwFirstVisibleRow;
			}
			set
			{
				if (IsValid == true)
				{
					// visible row is < 0 based (but first visible is "1"), so we must subtract "1"
					this.m_poToSyntaxEditor.FirstVisibleRow = value - 1;
				}
			}
		}
		public int LineCount
		{
			get
			{
				int dwLineCount = 0;

				if (IsValid == true)
				{
					dwLineCount = this.m_poToSyntaxEditor.LineCount;
				}

				return dwLineCount;
			}
		}
		public string FontFamilyName
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.FontFamilyName;
				}

				return "";
			}
			set 
			{
				// Any exception raised by the editor while applying the family name is discarded,
				// so the caller sees no failure and the editor keeps whatever font it then has.
				try
				{
					if (IsValid == true)
					{
						this.m_poToSyntaxEditor.FontFamilyName = value;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		public float FontSize
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.FontSize;
				}

				return 0;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.FontSize = value;
				}
			}
		}
		public bool Italic
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.Italic;
				}

				return false;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.Italic = value;
				}
			}
		}
		public bool Bold
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.Bold;
				}

				return false;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.Bold = value;
				}
			}
		}
		/// <summary>
		/// Forwards without the IsValid check, in both the getter and the setter.
		/// </summary>
		public bool OverwriteMode
		{
			get
			{
				return this.m_poToSyntaxEditor.OverwriteMode;
			}
			set
			{
				this.m_poToSyntaxEditor.OverwriteMode = value;
			}
		}
		public object Tag
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.ExternTag;
				}
				return null;
			}
			set
			{
				if (IsValid == true)
				{
					this.m_poToSyntaxEditor.ExternTag = value;
				}
			}
		}
		/// <summary>
		/// Yields null both when there is no editor and when the editor has no settings object; the
		/// editor's GetSettings is called once for the test and again for the value.
		/// </summary>
		public IToSyntaxEditorSettings Settings
		{
			get
			{
				IToSyntaxEditorSettings poRetSettings = null;

				if (this.m_poToSyntaxEditor != null && this.m_poToSyntaxEditor.GetSettings() != null)
				{
					poRetSettings = this.m_poToSyntaxEditor.GetSettings();
				}

				return poRetSettings;
			}
		}
		/// <summary>
		/// Forwards without the IsValid check.
		/// </summary>
		public IToUndoRedo UndoRedo
		{
			get
			{
				return this.m_poToSyntaxEditor.UndoRedo;
			}
		}
		public eEncoding Encoding
		{
			get
			{
				if (IsValid == true)
				{
					return this.m_poToSyntaxEditor.FileEncoding;
				}

				return eEncoding.UNKNOWN;
			}
		}
		public Indicators.ILineIndicators LineIndicators
		{
			get
			{
				Indicators.ILineIndicators poRetLineInd = null;

				if (IsValid == true)
				{
					poRetLineInd = this.m_poToSyntaxEditor.LineIndicatorsManager;
				}

				return poRetLineInd;
			}
		}
		public Selection.ISelection Selection
		{
			get
			{
				Selection.ISelection poRetSel = null;

				if (IsValid == true)
				{
					poRetSel = this.m_poToSyntaxEditor.SelectionManager;
				}

				return poRetSel;
			}
		}
		/// <summary>
		/// Each read builds a new ToSyntaxErrorsInt over the same editor, so callers get a live
		/// view rather than a copy of the error list.
		/// </summary>
		public IToSyntaxErrors SyntaxErrors
		{
			get
			{
				IToSyntaxErrors poRetErrors = null;

				if (IsValid == true)
				{
					poRetErrors = new ToSyntaxErrorsInt(this.m_poToSyntaxEditor);
				}

				return poRetErrors;
			}
		}

		public void	ResetDoubleBufferCanvas(bool recurse)
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ResetDoubleBufferCanvas(recurse);
			}
		} 
		/// <summary>
		/// Returns false without touching the editor when there is none; otherwise the result is
		/// whatever the editor's LoadFile reports.
		/// </summary>
		public bool Load(string sgFileNamePath, eEncoding encoding)
		{
			bool bRet = false;

			if (IsValid == true)
			{
				bRet = this.m_poToSyntaxEditor.LoadFile(sgFileNamePath, encoding);
			}

			return bRet;
		}
		public void ResetLineModificationState()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ResetLineModificationState();
			}
		}
		public bool Save()
		{
			bool bRet = false;

			if (IsValid == true)
			{
				bRet = this.m_poToSyntaxEditor.SaveFile();
			}

			return bRet;
		}
		/// <summary>
		/// The file is written with CR+LF line endings, whatever terminator the loaded text used.
		/// </summary>
		public bool SaveAs(string sgFileNamePath, eEncoding encoding)
		{
			bool bRet = false;

			if (IsValid == true)
			{
				bRet = this.m_poToSyntaxEditor.SaveFile(sgFileNamePath, encoding, NILineTerminator.CarriageReturnNewline);
			}

			return bRet;
		}
		/// <summary>
		/// Sets the editor's DefaultEmptyFileName, the name supplied for a document that has no
		/// file path yet.
		/// </summary>
		public void SetUnsavedDocFileNameForPrinting(string sgEmptyFileName)
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.DefaultEmptyFileName = sgEmptyFileName;
			}
		}
		public void Print(bool bShowPrintDlg)
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.PrintDocument(bShowPrintDlg);
			}
		}
		public void ShowPrintPrevDlg()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.PrintDocumentPreView();
			}
		}
		public void ShowGoToLineDlg()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ShowGoToLineDlg();
			}
		}
		public void ShowStyleEditorDlg()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ShowStyleEditorDlg();
			}
		}
		public void ShowFindReplaceDlg()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ShowFindReplaceDlg();
			}
		}
		/// <summary>
		/// Activation is done by giving the editor keyboard focus.
		/// </summary>
		public void Activate()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.Focus();
			}
		}
		public void Deactivate()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.Deactivate();
			}
		}
		public void Refresh()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.Refresh();
			}
		}

		public bool AppendText(string textBuffer)
		{
			if (IsValid == true)
			{
				return this.m_poToSyntaxEditor.AppendText(textBuffer);
			}

			return false;
		}
		public bool AppendTextAtCursorPos(string textBuffer)
		{
			if (IsValid == true)
			{
				return this.m_poToSyntaxEditor.AppendTextAtCursorPos(textBuffer);
			}

			return false;
		}

		public string GetTextLine(int documentLineIndex)
		{
			string strText = "";

			if (IsValid == true && documentLineIndex > 0)
			{
				strText = this.m_poToSyntaxEditor.GetTextLine(documentLineIndex - 1);
			}

			return strText;
		}

		public void CopyToClipboard()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.CopyToClipboard();
			}
		}
		public void ExtractToClipboard()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ExtractToClipboard();
			}
		}
		public void PasteFromClipboard()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.PasteFromClipboard();
			}
		}
		/// <summary>
		/// Checks the system clipboard directly rather than the editor, and only when an editor is
		/// wrapped. Either Unicode or ANSI text counts as pasteable text.
		/// </summary>
		public bool IsTextInClipBoard()
		{
			bool bRet = false;
			
			if (IsValid == true)
			{
				try
				{
					// Clipboard access can throw, for example when another process holds the
					// clipboard or the thread is not STA; the catch below turns any such failure
					// into false.
					System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();

					if (data != null)
					{
						// Determine type of content on clipboard
						if (data.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText) ||
							data.GetDataPresent(System.Windows.Forms.DataFormats.Text))
						{
							// There is text data to paste
							bRet = true;
						}
					}
				}
				catch
				{
					bRet = false;
				}
			}

			return bRet;
		}

		public void CompleteWord()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.CompleteWord();
			}
		}
		public void CollapseAllNodes()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.CollapseAllNodes();
			}
		}
		public void ExpandAllNodes()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ExpandAllNodes();
			}
		}
		public void ToggleCurrNode()
		{
			if (IsValid == true)
			{
				this.m_poToSyntaxEditor.ToggleCurrNode();
			}
		}
 
		private bool IsValid
		{
			get
			{
				if (this.m_poToSyntaxEditor != null)
				{
					return true;
				}
				return false;
			}
		}
	}

	#endregion

	#region To SyntaxErrors
	
	/// <summary>
	/// Exposes the editor's error list through IToSyntaxErrors, with the same null guard as the
	/// document adapter.
	/// </summary>
	public class ToSyntaxErrorsInt : IToSyntaxErrors
	{
		protected ToSyntaxEditor	m_poToSyntaxEditor = null;

		public	ToSyntaxErrorsInt(ToSyntaxEditor poToSyntaxEditor)
		{
			this.m_poToSyntaxEditor = poToSyntaxEditor;
		}

		public int Count
		{
			get
			{
				int nCount = 0;

				if (IsValid == true)
				{
					nCount = this.m_poToSyntaxEditor.Count;
				}

				return nCount;
			}
		}
		public string GetErrorDescription(int nIndex)
		{
			string sgRet = "";

			if (IsValid == true)
			{
				sgRet = this.m_poToSyntaxEditor.GetErrorDescription(nIndex);
			}

			return sgRet;
		}
		/// <summary>
		/// Returns -1 when no editor is wrapped. The editor's line number is passed through as is,
		/// without the one-offset applied in the document adapter.
		/// </summary>
		public int GetErrorLineNumber(int nIndex)
		{
			int dwRet = -1;

			if (IsValid == true)
			{
				dwRet = this.m_poToSyntaxEditor.GetErrorLineNumber(nIndex);
			}

			return dwRet;
		}

		private bool IsValid
		{
			get
			{
				if (this.m_poToSyntaxEditor != null)
				{
					return true;
				}
				return false;
			}
		}
	}

	#endregion

	#region helper

	/// <summary>
	/// Forces collection passes, either at once on the calling thread or repeated on a separate
	/// thread.
	/// </summary>
	class GarbargeHelper
	{
		/// <summary>
		/// Returns immediately. The new thread is not marked as a background thread, so it keeps
		/// the process alive until its three passes, spread over about a second and a half, have
		/// finished.
		/// </summary>
		static public void CollectInNewThread()
		{
			System.Threading.Thread oThread = new System.Threading.Thread(CollectLoop);

			oThread.Start();
		}
		static void CollectLoop()
		{
			// Runs three passes with a 500 ms pause after each, giving objects released between
			// passes a later chance to be collected.
			for (int i = 1; i <= 3; i++)
			{
				Collect();
				System.Threading.Thread.Sleep(500);
			}
		}
		static public void Collect()
		{
			// The first collection queues unreachable finalizable objects; waiting for their
			// finalizers and collecting again reclaims the memory those objects held.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
	}

	#endregion
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Drawing;
using System.Collections;

namespace TabbedSyntaxEditor.Editor.Indicators
{
	/// \class LineIndicatorsManager
	///	/// Manager class for line indicators (see <see cref="ActiproSoftware.SyntaxEditor.LineIndicatorsManager"> LineIndicatorsManager)
	/// Handles adding, deleting and removing indicators. Line numbers are 
	/// Syntax editor line numbers (beginning with 0) and not editor numbers (beginning with 1).
	public class LineIndicatorsManager	
	{
		/// <see cref="ActiproSoftware.SyntaxEditor.LineIndicatorsManager"> LineIndicatorsManager</see> for internal handling
		ActiproSoftware.SyntaxEditor.SyntaxEditor sytaxEditor = null;
	
		// \detail  
		// ctor
		public LineIndicatorsManager(ActiproSoftware.SyntaxEditor.SyntaxEditor sytaxEditorV)
		{
			// Every member works on this editor's Document, which must not be null; no check is
			// made here.
			sytaxEditor = sytaxEditorV;
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public bool Add(/*[in] */CustomLineIndicator customLineIndicator, 
						/*[in] */int documentLineIndex)
		{
			bool retValue = false;
			// A null indicator is not added and the method returns false.
			if (customLineIndicator != null)
			{
				ActiproSoftware.SyntaxEditor.LineIndicator lineIndicator 
					= sytaxEditor.Document.LineIndicators.Add(customLineIndicator, documentLineIndex);
				retValue = (lineIndicator != null);
			}
			return retValue;
		}
        
        // \detail
        // \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
        public bool Add(/*[in] */eIndicatorType  indicatorType , 
                        /*[in] */int documentLineIndex,
						/*[in] */bool enable)
        {
            // Types without a case in CreateLineIndikatorByType give null, and Add then returns
            // false.
            CustomLineIndicator customLineIndicator = CreateLineIndikatorByType(indicatorType, enable);
            return this.Add(customLineIndicator, documentLineIndex);
        }
        
        // \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void Remove(/*[in]*/CustomLineIndicator customLineIndicator)
		{
			sytaxEditor.Document.LineIndicators.Remove(customLineIndicator);
		}
		
		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void RemoveAt(/*[in] */int documentLineIndex)
		{
			// Removes every indicator on that document line; the collection's own RemoveAt takes a
			// position in the collection, not a line.
			foreach (ActiproSoftware.SyntaxEditor.LineIndicator line in sytaxEditor.Document.LineIndicators.GetIndicatorsForDocumentLine(documentLineIndex))
				sytaxEditor.Document.LineIndicators.Remove(line);
		}
		

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void RemoveOfType(/*[in] */int documentLineIndex, eIndicatorType indicatorType)
		{	
			// Removes from the collection while the loop runs over GetIndicatorsForDocumentLine;
			// this only holds if that method returns a separate list.
			foreach (ActiproSoftware.SyntaxEditor.LineIndicator line in sytaxEditor.Document.LineIndicators.GetIndicatorsForDocumentLine(documentLineIndex))
			{
				CustomLineIndicator customLine = line as CustomLineIndicator;
				if ((customLine != null) && (customLine.Type == indicatorType))
					this.Remove(customLine);
			}
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void RemoveAllOfType(eIndicatorType indicatorType)
		{
			// Clearing works by name, so every indicator registered under this type's name is
			// removed, whatever class it is.
			sytaxEditor.Document.LineIndicators.Clear(LineIndicatorsManager.GetIndicatorTypeName(indicatorType));
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void RemoveAll()
		{
			sytaxEditor.Document.LineIndicators.Clear();
		}
		
		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public bool Contains(eIndicatorType indicatorType)
		{
			return sytaxEditor.Document.LineIndicators.Contains(LineIndicatorsManager.GetIndicatorTypeName(indicatorType));
		}
		
		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public CustomLineIndicator[] GetList()
		{
            // CopyTo into a CustomLineIndicator array throws if the document holds an indicator of
            // another class.
            CustomLineIndicator[] customLineIndicators  = new CustomLineIndicator[sytaxEditor.Document.LineIndicators.Count];
            sytaxEditor.Document.LineIndicators.CopyTo(customLineIndicators, 0);
			return customLineIndicators;
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public CustomLineIndicator[] GetListOfType(eIndicatorType indicatorType)
		{
			// Only CustomLineIndicator instances are gathered; indicators of other classes are
			// skipped.
			ArrayList allOfTypeIndicators = new ArrayList();
			foreach (ActiproSoftware.SyntaxEditor.LineIndicator line in sytaxEditor.Document.LineIndicators)
			{
				CustomLineIndicator customLine = line as CustomLineIndicator;
				if ((customLine != null) && (customLine.Type == indicatorType))
					allOfTypeIndicators.Add(customLine);
			}
			CustomLineIndicator[] returnValue = new CustomLineIndicator[allOfTypeIndicators.Count];
			allOfTypeIndicators.CopyTo(returnValue);
			return returnValue;
		}
        
		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void GotoNext(eIndicatorType indicatorType)
		{
			// Without a selected view nothing happens.
			if (sytaxEditor.SelectedView != null)
				sytaxEditor.SelectedView.GotoNextLineIndicator(LineIndicatorsManager.GetIndicatorTypeName(indicatorType));
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public void GotoPrevious(eIndicatorType indicatorType)
		{
			if (sytaxEditor.SelectedView != null)
				sytaxEditor.SelectedView.GotoPreviousLineIndicator(LineIndicatorsManager.GetIndicatorTypeName(indicatorType));
		}
        
        // \detail
        // Converts eIndicatorType to the correct indicator name
        public static string GetIndicatorTypeName(eIndicatorType indicatorType)
        {
            // Types not listed below give null.
            string indicatorName = null;
            switch (indicatorType)
            {
                case eIndicatorType.eBreakpoint:
                    indicatorName = ActiproSoftware.SyntaxEditor.BreakpointSpanIndicator.DefaultName;
			        break;
                case eIndicatorType.eCurrentStatement:
                    indicatorName = ActiproSoftware.SyntaxEditor.CurrentStatementSpanIndicator.DefaultName;
			        break;
                case eIndicatorType.eErrorLine:
                    indicatorName = ActiproSoftware.SyntaxEditor.SyntaxErrorSpanIndicator.DefaultName;
			        break;
                case eIndicatorType.eBookmark:
                    indicatorName = ActiproSoftware.SyntaxEditor.BookmarkLineIndicator.DefaultName;
			        break;
                case eIndicatorType.eCustom1:
                case eIndicatorType.eCustom2:
                case eIndicatorType.eCustom3:
                case eIndicatorType.eCustom4:
                case eIndicatorType.eCustom5:
                case eIndicatorType.eCustom6:
                case eIndicatorType.eCustom7:
                case eIndicatorType.eCustom8:
                case eIndicatorType.eCustom9:
                    // Each numbered bookmark gets its own name, for example the bookmark default
                    // name followed by "eCustom3", so each number can be cleared or navigated on
                    // its own.
                    indicatorName = ActiproSoftware.SyntaxEditor.BookmarkLineIndicator.DefaultName + indicatorType.ToString();
			        break;
            }
            return indicatorName;
        }

        // \detail
        // Creates the line indicator of the correct indicator type
        public static CustomLineIndicator CreateLineIndikatorByType(eIndicatorType indicatorType, bool enable)
        {                  
            // Types not listed below give null.
            CustomLineIndicator customLineIndicator = null;
            switch (indicatorType)
            {
                case eIndicatorType.eBreakpoint:
                    customLineIndicator = new BreakpointLineIndicator(enable);
                    break;
                case eIndicatorType.eCurrentStatement:
                    customLineIndicator = new CurrentStatementLineIndicator(enable);
                    break;
                case eIndicatorType.eErrorLine:
                    customLineIndicator = new ErrorLineLineIndicator(enable);
                    break;
                case eIndicatorType.eBookmark:
                    customLineIndicator = new BookmarkLineLineIndicator(enable);
                    break;
                case eIndicatorType.eCustom1:
                case eIndicatorType.eCustom2:
                case eIndicatorType.eCustom3:
                case eIndicatorType.eCustom4:
                case eIndicatorType.eCustom5:
                case eIndicatorType.eCustom6:
                case eIndicatorType.eCustom7:
                case eIndicatorType.eCustom8:
                case eIndicatorType.eCustom9:
                    // The numbered bookmarks share one class, which stores the enum value as its
                    // number.
                    customLineIndicator = new CustomBookmarkLineLineIndicator(indicatorType, enable);
                    break;
            }
            return customLineIndicator;
        }
	}

	/// \class CustomLineIndicator
	/// \brief Custom line indicator arbitrary priority and one of the eIndicatorType as type
	/// abstract class for all
	///	<see cref="ActiproSoftware.SyntaxEditor.LineIndicator"> LineIndicator</see>
	///	<see cref="ActiproSoftware.SyntaxEditor.BreakpointSpanIndicator"> BreakpointSpanIndicator</see>
	///	<see cref="ActiproSoftware.SyntaxEditor.BreakpointSpanIndicator"> BreakpointSpanIndicator</see>
	///	<see cref="ActiproSoftware.SyntaxEditor.CurrentStatementSpanIndicator"> CurrentStatementSpanIndicator</see>
	///	<see cref="ActiproSoftware.SyntaxEditor.SyntaxErrorSpanIndicator"> SyntaxErrorSpanIndicator</see>
	///	<see cref="ActiproSoftware.SyntaxEditor.BookmarkLineIndicator"> BookmarkLineIndicator</see>
	abstract public class CustomLineIndicator : ActiproSoftware.SyntaxEditor.LineIndicator
	{
		/// detail
		/// ctor
		protected CustomLineIndicator(/*[in]*/int displayPriority,
                                      /*[in]*/eIndicatorType indicatorTypeV)
            : base(LineIndicatorsManager.GetIndicatorTypeName(indicatorTypeV), displayPriority)
		{
			// The base name comes from the type, so the name and the Type property always agree.
			indicatorType = indicatorTypeV;
		}
        
        // \detail
		// \see TabbedSyntaxEditor.Indicators.CustomLineIndicator for description
		public eIndicatorType Type
		{
			get 
			{
				return indicatorType;
			}
		}

		// \detail
		// \see TabbedSyntaxEditor.Indicators.CustomLineIndicator for description
		public bool Enabled
		{
			get 
			{
				return enabled;
			}
			set 
			{
                enabled = value;
			}
		}
		
		// \detail
		// \see TabbedSyntaxEditor.Indicators.CustomLineIndicator for description
		public int LineNo
		{
			get 
			{
				return this.DocumentLineIndex;
			}
		}

		// 	\detail
		// indicator type
		private eIndicatorType indicatorType;
		// enabled flag to use in painting
		private bool enabled = true;
        // backColor to use
        private Color backColor = Color.Maroon;
	}

	/// \class BookmarkLineLineIndicator
	/// \brief Bookmark line indicator instance of:
	///	<see cref="ActiproSoftware.SyntaxEditor.BookmarkLineIndicator"> BookmarkLineIndicator</see>
	/// Drawing such a line indicator will be
	/// <summary>
	///  ___________ ___________ _____# eIndicatorType
	/// /           /           /     # (priority: 100) eBookmark
	////___________/___________/    #  DefaultName: ActiproSoftware.SyntaxEditor.BookmarkLineIndicator.DefaultName
	///\           \           \    #  background color: 157,187,243 line color: 82,119,193
	/// \___________\___________\   #
	///</summary>
	public class BookmarkLineLineIndicator : CustomLineIndicator
	{
		/// \detail
		/// ctor with enabled value flag  
		public BookmarkLineLineIndicator() : this(true)
		{
		}
		/// \detail
		/// ctor with enabled value flag  
		public BookmarkLineLineIndicator(bool bEnable)
            : this(100, eIndicatorType.eBookmark, bEnable)
		{           
		}

        protected BookmarkLineLineIndicator(/*[in]*/int displayPriority,
                                            /*[in]*/eIndicatorType indicatorTypeV, 
                                            /*[in]*/bool bEnable)
            : base(displayPriority, indicatorTypeV)
        {
            Enabled = bEnable;
        }

		/// \detail
		/// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		override public void DrawGlyph(/*[in]*/ PaintEventArgs e, /*[in]*/ Rectangle bounds) 
		{
			// The bevel is one twelfth of the height; at height 16 it is 1 pixel.
			int bBoundsWithForIndent = bounds.Height / 12;	// move right bottom edge by 12th of vertical height			
			
			// The previous smoothing mode is saved and restored at the end so that other drawing
			// on the shared Graphics is not changed.
			SmoothingMode smoothingMode = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// Create points -- like drawing the shape with a pen and paper (... line from A to B ...)
			Point[] points = {				new Point(bounds.Left + bBoundsWithForIndent, bounds.Top + 2),
								 new Point(bounds.Right - bBoundsWithForIndent - 1, bounds.Top + 2),
								 new Point(bounds.Right - 1, bounds.Top + bBoundsWithForIndent + 2),
								 new Point(bounds.Right - 1, bounds.Bottom - bBoundsWithForIndent - 3),
								 new Point(bounds.Right - bBoundsWithForIndent - 1, bounds.Bottom - 3),
								 new Point(bounds.Left + bBoundsWithForIndent, bounds.Bottom - 3),
								 new Point(bounds.Left,bounds.Bottom - bBoundsWithForIndent - 3),
								 new Point(bounds.Left, bounds.Top + bBoundsWithForIndent + 2) 
							 };
			
			// The gradient is used only when the line can be navigated to and the indicator is
			// enabled; otherwise the shape is filled solid white.
			Brush backBrush = (CanNavigateTo && Enabled) ? (new TwoColorLinearGradient(Color.White, backColor, 45f).GetBrush(bounds, Sides.Right)) : new SolidBrush(Color.White);

			e.Graphics.FillPolygon(backBrush, points);
			backBrush.Dispose();
            
			Pen pen = new Pen(borderColor);
			e.Graphics.DrawPolygon(pen, points);

			pen.Dispose(); 

			e.Graphics.SmoothingMode = smoothingMode;
		}
        
        // \detail
		// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
        public Color BorderColor
        {
            get 
			{
				return borderColor;
			}
            set
            {
                borderColor = value;
            }
        }
		// \detail
		public Color BackColor
		{
			get 
			{
				return backColor;
			}
			set
			{
				backColor = value;
			}
		}
        
        // handled parameters:
		private Color backColor = Color.FromArgb(157,187,243);
        /// <summary>
        /// This class keeps its own backColor, which hides the base field of the same name; the
        /// Maroon default in the base is never used for drawing here.
        /// </summary>
        private Color borderColor = Color.FromArgb(82,119,193);
	}

	/// \class CustomBookmarkLineLineIndicator
	/// \brief Number of CustomBookmarkLines
	/// Since there is no real support for multiple bookmark indicatos, but with a 
	/// custom bookmark line indicator there are 9 instances possible with an int member.
	/// "1" "2" "3" "4" "5" "6" "7" "8" "9".
	/// These indicators can be deleted from a document individually.
	public class CustomBookmarkLineLineIndicator : BookmarkLineLineIndicator
	{
		/// \detail
		/// ctor with indicatorType enumeration and enabled value flag  
		public CustomBookmarkLineLineIndicator(/*[in]*/eIndicatorType customIndexV) 
            : this(customIndexV, true)
		{
		}
	
		/// \detail
		/// ctor with indicatorType enumeration and enabled flag  
        public CustomBookmarkLineLineIndicator(/*[in]*/eIndicatorType customIndexV,/*[in]*/bool bEnable)
            : base((int)customIndexV, customIndexV, bEnable)
		{
            // Both the display priority and the shown number are the enum value cast to int, so
            // the number drawn depends on the enum's numeric values.
            CustomIndex = (int)customIndexV;
		}

		/// \detail
		/// \see TabbedSyntaxEditor.Indicators.LineIndicatorsManager for description
		public override void DrawGlyph(/*[in]*/PaintEventArgs e, /*[in]*/Rectangle bounds) 
		{
			// The bookmark shape is drawn first, and the number is drawn over it.
			base.DrawGlyph (e, bounds);
			
			SmoothingMode smoothingMode = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			
			// The text starts one fifth of the width in; at width 20 that is 4 pixels.
			int rightMove = bounds.Width/5; // move whole index text to the right by 5th of horizontal width
			Rectangle textBounds = new Rectangle(bounds.Left + rightMove, bounds.Top + 1, bounds.Width - rightMove, bounds.Height - 2);
			string stringToPrint = CustomIndex.ToString();
			// The font and brush are created on each paint and disposed right after drawing.
			Font font = new Font("Courier New", 8);
			Brush brush = new SolidBrush(Color.DarkGray);
			
			e.Graphics.DrawString(stringToPrint, font, brush, textBounds);
			
			font.Dispose();
			brush.Dispose();

			e.Graphics.SmoothingMode = smoothingMode;
		}
		
		/// \detail CustomIndex Getter
		public int CustomIndex //setter and getter
		{
			get
			{
				return customIndex;
			}
			set
			{	
				customIndex = value;
			}
		}

		// custom indicator members
		private int customIndex = 1;

	}
}

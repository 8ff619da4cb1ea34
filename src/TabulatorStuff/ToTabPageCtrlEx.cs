/*
 * Wraps a WinForms TabControl that draws its own tabs as trapezoids and can hide its tab strip so
 * that the selected page fills the whole control. It finds the native scroll-arrow child window
 * that appears when tabs overflow, subclasses it and paints its own arrow images into it. Adding
 * and closing pages run through optional pre-hooks that can veto the change and post-hooks that
 * receive the page index. Context-menu and paste/drag-drop queries from each page's editor are
 * re-raised as this control's own events. ToSheetsInt exposes the pages through IToSheets with
 * 1-based indices.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms; 
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.TabulatorStuff
{
    public class ToTabPageCtrlEx : TabControl
    {
        /// <summary>
        /// Subclass wrapper around the native up-down arrow window; valid only while bUpDown is
        /// true.
        /// </summary>
        private SubClass scUpDown;
        private bool bUpDown;
        /// <summary>
        /// Arrow image strip; the arrow painter draws only when it holds exactly four images.
        /// </summary>
        private ImageList leftRightImages;
        /// <summary>
        /// Background colour that DrawControl fills over the whole client area before drawing the
        /// tabs.
        /// </summary>
        private Color mBackColor = SystemColors.Control;
        /// <summary>
        /// Inset of the page area on each side when the tabs are on top; zero gives the page the
        /// full width.
        /// </summary>
        const int nMargin = 0;
        /// <summary>
        /// Called by CloseTab before anything else; returning false vetoes the close.
        /// </summary>
        public PreRemoveTabHandler OnPreRemoveTabPage;
        public PostRemoveTabHandler OnPostRemoveTabPage;
        /// <summary>
        /// Called by AddNewPage before the page is created; returning false makes it return null.
        /// </summary>
        public PreAddTabHandler OnPreAddTabPage;
        public PostAddTabHandler OnPostAddTabPage;
        ToTabbedSyntaxEditor m_poTabbedSyntaxEditor;
        private bool m_HideTabs;
        protected ToSheetsInt m_poSheetsInt;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Each page's editor is created later, in CreateNewTabPage, and linked back to this
        /// control there.
        /// </summary>
        public ToTabPageCtrlEx(ToTabbedSyntaxEditor poTabbedSyntaxEditor) : base()
        {
            m_poTabbedSyntaxEditor = poTabbedSyntaxEditor;
            // besondere Fokusbehandlung für die Registerkarten (Docs)
            m_poSheetsInt = new ToSheetsInt(this);
            // InitializeComponent sets HideTabs to false, which changes nothing because the field
            // is already false; the next line then switches to hidden tabs, running the setter's
            // full Multiline, UpdateStyles and resize path.
            InitializeComponent();
            HideTabs = true;
            // With UserPaint, OnPaint and DrawControl paint the background and every tab
            // themselves.
            SetStyle(ControlStyles.UserPaint, true);
            DoubleBuffered = false;
            ResizeRedraw = true;
            bUpDown = false;

            // Added and removed pages can make the native control create or destroy its arrow
            // window, so both events look for it again.
            ControlAdded += new ControlEventHandler(TabControl_ControlAdded);
            ControlRemoved += new ControlEventHandler(TabControl_ControlRemoved);

            leftRightImages = new ImageList();
            leftRightImages.ImageSize = new Size(16, 16);

            // The arrow image strip is loaded although the strip starts hidden, so the arrows
            // have their images once the tabs are shown.
            Bitmap ico = TabbedSyntaxEditor.Resource.TabIcons;
            if (ico != null)
            {
                // White pixels of the strip become transparent so only the arrow shapes show.
                ico.MakeTransparent(Color.White);
                // AddStrip cuts the strip into 16x16 images; by the indices used when drawing, 0
                // is right, 1 left, 2 right disabled and 3 left disabled.
                leftRightImages.Images.AddStrip((Image)ico);
            }

            RegisterEvents();
        }
        
        /// <summary>
        /// Lets every page prepare its editor for closing; the foreach casts each page to
        /// ToTabPageEx.
        /// </summary>
        internal void PrepareClose()
        {
            foreach (ToTabPageEx tcp in TabPages)
            {
                tcp.PrepareClose();        
            }
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing && components != null)
            {
                components.Dispose();
                }
            base.Dispose (disposing);
        }

        private void RegisterEvents()
        {
            SelectedIndexChanged += new EventHandler(ToTabPageCtrlEx_SelectedIndexChanged);			
        }

        /// <summary>
        /// Returns null when the 0-based index has no page.
        /// </summary>
        public ToSyntaxEditor GetEditorCtrl(short nIndex)
        {
            ToSyntaxEditor poEditCtrl = null;
            ToTabPageEx poTabPageEx = GetTabPage(nIndex);

            if (poTabPageEx != null)
            {
                poEditCtrl = poTabPageEx.GetEditorCtrl();
            }

            return poEditCtrl;
        }

        #region Interface
        /// <summary>
        /// The same ToSheetsInt instance is returned on every call; it is created in the
        /// constructor.
        /// </summary>
        public IToSheets GetInterface()
		{
			return m_poSheetsInt;
		}

        public ToTabbedSyntaxEditor GetMainForm()
        {
            return m_poTabbedSyntaxEditor;
        }
        #endregion

        #region Properties

        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)] 
        public bool HideTabs
        {
            get { return m_HideTabs; }
            set
            {
                // Setting the current value again does nothing, so the layout work below runs only
                // on a real change.
                if (m_HideTabs != value)
                {
                    m_HideTabs = value; // must be set ahead of Multiline property because of handler for Multiline changed, but not necessarily ahead of UpdateStyles()
                    if (m_HideTabs)
                    {
                        Multiline = true;
                    }
                    else
                    {
                        Multiline = false;
                    }
                    // Re-applies the control styles so the native tab control picks up the new
                    // Multiline state.
                    UpdateStyles();
                    // The pages take the new display rectangle at once, not only at the next resize.
                    OnSizeChanged(EventArgs.Empty);
                }
            }
        }
        #endregion


        protected override void OnDeselecting(TabControlCancelEventArgs e)
        {
            base.OnDeselecting(e);

            // Only a real deselection deactivates the editor of the page that is losing the
            // selection.
            if (e.Action == TabControlAction.Deselecting)
            {
                ToTabPageEx ttp = e.TabPage as ToTabPageEx;
                if (ttp != null)
                {
                    ttp.GetEditorCtrl().Deactivate();
                }
            }
        }

        #region Drawing
        public override Rectangle DisplayRectangle
        {
            get
            {
                // With hidden tabs, the page rectangle is the whole control, so the page covers
                // where the strip would be.
                if (HideTabs)
                {
                    return new Rectangle(0, 0, Width, Height);
                }
                else
                {
                    int tabStripHeight;
                    int itemHeight;

                    // Calculate the height of the tab strip
                    if (Alignment <= TabAlignment.Bottom)
                    {
                        itemHeight = ItemSize.Height;
                    }
                    else
                    {
                        itemHeight = ItemSize.Width;
                    }

                    if (Appearance == TabAppearance.Normal)
                        tabStripHeight = itemHeight * RowCount;
                    else
                        tabStripHeight = itemHeight * RowCount;

                    // Example: ItemSize.Height 20 and RowCount 2 give a 40-pixel strip; with Top
                    // alignment and nMargin 0 the page gets (0, 40, Width, Height - 40).
                    switch (Alignment)
                    {
                        case TabAlignment.Top:
                            return new Rectangle(nMargin, tabStripHeight + nMargin, Width - 2 * nMargin, Height - tabStripHeight - 2 * nMargin);

                        case TabAlignment.Bottom:
                            // Insets the page by 4 pixels on the left, top and right, and ends it
                            // where the bottom strip begins.
                            return new Rectangle(4, 4, Width - 8, Height - tabStripHeight - 4);

                        default:
                            // Left and Right alignment use this rectangle, which reserves the
                            // strip height at the top.
                            return new Rectangle(0, tabStripHeight, Width, Height - tabStripHeight);
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); // we are not sure about the standard implementation, but it seems to run without

            DrawControl(e.Graphics);

        }

        
        /// <summary>
        /// Paints the background, then every tab, clipped so nothing is drawn under the native
        /// arrow buttons.
        /// </summary>
        internal void DrawControl(Graphics g)
        {
            if (!Visible)
                return;

            Rectangle displayRect = DisplayRectangle;
            Rectangle clientRect  = ClientRectangle; // displayrect and clientrect are the same (when the same if tabs are hided )
            
            Brush backBrush = new SolidBrush(mBackColor);
            g.FillRectangle(backBrush, clientRect);
            backBrush.Dispose();

            // The original clip is kept so it can be restored after the tabs are drawn.
            Region outsideRegion = g.Clip;

            Rectangle tabStripLeft;
            int rex_width = displayRect.Width;

            // Do not cache the height of the scUpDown control. When we go from one tab to one page, Windows can change
            // the UpDown's height for the same tab control height value.  This will hide our Tab Page buttons
            if (bUpDown && Win32.IsWindowVisible(scUpDown.Handle))
            {
                Rectangle rect = new Rectangle();
                Win32.GetWindowRect(scUpDown.Handle, ref rect);
                // The arrow window's X, converted to client coordinates, becomes the clip width;
                // for example, arrows starting at x = 400 stop tab drawing at x = 400 when
                // displayRect.Left is 0.
                rex_width = RectangleToClient(rect).X;
            }

            // Set clipping to remove tab header and left/right navigation button areas that we draw
            // (this MUST be done to remove any flicker)
            // rex_width: evtl muss hier die rechte grenze der TabControl-area verwendet werden
            tabStripLeft = new Rectangle( displayRect.Left, clientRect.Top, rex_width, clientRect.Height);
            g.SetClip(tabStripLeft);

            int i = 0;
            // Tabs are drawn in index order, so a later tab overlaps an earlier one where they
            // touch.
            while (i < TabCount)
            {
                DrawTab(g, TabPages[i], i);
                ++i;
            }

            g.Clip = outsideRegion;
        }

        /// <summary>
        /// Draws one tab as a filled and outlined trapezoid, followed by its optional image and
        /// centered caption.
        /// </summary>
        internal void DrawTab(Graphics g, TabPage tabPage, int nIndex)
        {
            Rectangle tabBounds = GetTabRect(nIndex);
            RectangleF tabTextArea = (RectangleF)GetTabRect(nIndex);

            bool selected = (SelectedIndex == nIndex);

            // Five points close the polygon, with the last point repeating the first; corners
            // slant in by 6 pixels on the side facing away from the page.
            Point[] pt = new Point[5];
            if (Alignment == TabAlignment.Top)
            {
                pt[0] = new Point(tabBounds.Left, tabBounds.Bottom);
                pt[1] = new Point(tabBounds.Left + 6, tabBounds.Top);
                pt[2] = new Point(tabBounds.Right - 6, tabBounds.Top);
                pt[3] = new Point(tabBounds.Right, tabBounds.Bottom);
                pt[4] = new Point(tabBounds.Left, tabBounds.Bottom);
            }
            else
            {
                pt[0] = new Point(tabBounds.Left, tabBounds.Top);
                pt[1] = new Point(tabBounds.Right, tabBounds.Top);
                pt[2] = new Point(tabBounds.Right - 6, tabBounds.Bottom);
                pt[3] = new Point(tabBounds.Left + 6, tabBounds.Bottom);
                pt[4] = new Point(tabBounds.Left, tabBounds.Top);
            }


            Brush br = null;
            // The selected tab is filled white; the others use their page's BackColor.
            if (selected)
                br = new SolidBrush(Color.White);
            else
                br = new SolidBrush(tabPage.BackColor);

            g.FillPolygon(br, pt);
            br.Dispose();
            g.DrawPolygon(SystemPens.WindowText, pt);


            Pen p = new Pen(tabPage.BackColor);
            Pen p2 = new Pen(Color.White);
            switch (Alignment)
            {
                case TabAlignment.Top:
                    if (selected)
                    {
                        g.DrawLine(SystemPens.ControlDark, tabBounds.Left + 6, tabBounds.Top, tabBounds.Right - 6, tabBounds.Top);
                    }
                    else
                    {
                        g.DrawLine(SystemPens.ControlDark, tabBounds.Left, tabBounds.Bottom - 3, tabBounds.Right, tabBounds.Bottom - 3);
                        g.DrawLine(SystemPens.ControlDark, tabBounds.Left + 6, tabBounds.Top, tabBounds.Right - 6, tabBounds.Top);
                    }
                    break;

                case TabAlignment.Bottom:
                    if (selected)
                    {
                        // Three lines in the page colour over the top edge of a selected bottom
                        // tab hide its outline so it joins the page above it.
                        g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top, tabBounds.Right - 1, tabBounds.Top);
                        g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top - 1, tabBounds.Right - 1, tabBounds.Top - 1);
                        g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top - 2, tabBounds.Right - 1, tabBounds.Top - 2);
                    }
                    break;
            }

            p.Dispose();
            p2.Dispose();

            // Draw the Image if it is available
            StringFormat stringFormat;
            // The image is drawn only if the page has an image index and the control has an
            // ImageList with that entry.
            if (tabPage.ImageIndex >= 0 && ImageList != null && ImageList.Images[tabPage.ImageIndex] != null)
            {
                int imageMargin = 8;
                int imageSpacer = 2;
                Image image = ImageList.Images[tabPage.ImageIndex];

                Rectangle imageRectangle = new Rectangle(tabBounds.X + imageMargin, tabBounds.Y + 1,
                    image.Width, image.Height);
                // Example: a 16-pixel-wide image shifts the text area right by 8 + 16 + 2 = 26
                // pixels and narrows it by the same amount.
                float shift = imageMargin + image.Width + imageSpacer;

                // Centres the image vertically below the 1-pixel top offset; a 20-pixel tab and a
                // 16-pixel image place it 3 pixels below the tab's top.
                imageRectangle.Y += (tabBounds.Height - image.Height) / 2;
                tabTextArea.X += shift;
                tabTextArea.Width -= shift;
                g.DrawImage(image, imageRectangle);
            }
            // Raises the text by 2 pixels within the tab.
            tabTextArea.Offset(0.0F, -2.0F);

            // Draw the String
            stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            br = new SolidBrush(tabPage.ForeColor);
            g.DrawString(tabPage.Text, Font, br, tabTextArea, stringFormat);
            br.Dispose();
            stringFormat.Dispose();
        }

        /// <summary>
        /// Paints both arrow buttons into the up-down window's own device context, so coordinates
        /// are relative to that window.
        /// </summary>
        internal void DrawLeftRightNavigationButtonIcons(Graphics g)
        {
            if (leftRightImages == null || leftRightImages.Images.Count != 4)
                return;

            Rectangle displayRect = ClientRectangle;

            Rectangle rect = new Rectangle();
            // A client rectangle has its origin at 0,0, so rect also covers the whole arrow window
            // for filling.
            Win32.GetClientRect(scUpDown.Handle, ref rect);

            Brush backBrush = new SolidBrush(SystemColors.Control);
            g.FillRectangle(backBrush, rect);
            backBrush.Dispose();

            Pen rectPen = new Pen(SystemColors.ControlDark);
            Rectangle borderRect = rect;
            borderRect.Inflate(new Size(-1, -1));
            g.DrawRectangle(rectPen, borderRect);
            rectPen.Dispose();

            // Example: a 40x20 arrow window gives halfWidth 20, yImg 2 and halfWidthImg 2, so the
            // left image sits at (2,2) and the right at (22,2).
            int halfWidth = rect.Width / 2;
            int yImg = (rect.Height - 16) / 2;
            int halfWidthImg = (halfWidth - 16) / 2;

            Rectangle leftRect = new Rectangle(halfWidthImg, yImg, 16, 16);
            Rectangle rightRect = new Rectangle(halfWidth + halfWidthImg, yImg, 16, 16);

            // DRAW LEFT BUTTON
            Image img = leftRightImages.Images[1];   // LEFT
            if (img != null)
            {
                if (TabCount > 0)
                {
                    Rectangle tabStrip = GetTabRect(0);
                    // The left arrow is enabled when the first tab has scrolled past the left
                    // edge; otherwise the disabled image is drawn. Nothing is drawn without tabs.
                    if (tabStrip.Left < displayRect.Left)
                        g.DrawImage(img, leftRect);
                    else
                    {
                        img = leftRightImages.Images[3]; // LEFT  DISABLED
                        if (img != null)
                            g.DrawImage(img, leftRect);
                    }
                }
            }

            // DRAW RIGHT BUTTON
            img = leftRightImages.Images[0];   // RIGHT
            if (img != null)
            {
                if (TabCount > 0)
                {
                    Rectangle tabStrip = GetTabRect(TabCount - 1);
                    // The right arrow is enabled when the last tab reaches under the arrow window,
                    // which occupies the right end of the client width.
                    if (tabStrip.Right > (displayRect.Width - rect.Width))
                        g.DrawImage(img, rightRect);
                    else
                    {
                        img = leftRightImages.Images[2];   // RIGHT DISABLED
                        if (img != null)
                            g.DrawImage(img, rightRect);
                    }
                }
            }
        }
        #endregion

        #region TABCONTROL LAYOUT CODE

        private void TabControl_ControlAdded(object sender, ControlEventArgs e)
        {
            FindUpDown();
            UpdateUpDown();
        }

        private void TabControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            FindUpDown();  // No UpDown Window will exist when the last TabPage is removed
            UpdateUpDown();
        }

        /// <summary>
        /// Walks the native child windows in z-order and subclasses the first up-down window once;
        /// bUpDown guards against subclassing it twice.
        /// </summary>
        private void FindUpDown()
        {
            // Attempt to find an updown window amongst the tab controls children
            // and subclass it. We need to do this because we cannot guarantee that
            // an ControlAdded notification will have been recieved when the actual updown
            // is actually added

            // Search children for updown
            bool found = false;
            // Reading Handle makes WinForms create the native window if it does not exist yet.
            IntPtr hwnd = Win32.GetWindow(this.Handle, Win32.Constants.GW_CHILD);
            while (hwnd != IntPtr.Zero)
            {
                char[] name = new char[33];
                // Reads up to 32 characters of the window class name into the 33-character buffer.
                int length = Win32.GetClassName(hwnd, name, 32);
                string sname = new string(name, 0, length);

                // msctls_updown32 is the common-controls class of the scroll arrows that the
                // native tab control creates when single-line tabs overflow.
                if (sname == "msctls_updown32")
                {//Found, subclass it
                    found = true;
                    if (bUpDown)
                        break; // Already subclassed
                    scUpDown = new SubClass(hwnd, true);
                    scUpDown.SubClassedWndProc += new SubClass.SubClassWndProcEventHandler(scUpDown_SubClassedWndProc);
                    bUpDown = true;
                    break;
                }

                hwnd = Win32.GetWindow(hwnd, Win32.Constants.GW_HWNDNEXT);
            }

            // Only the flag is cleared; scUpDown keeps its old wrapper, and the flag stops later
            // code from using it.
            if (!found && bUpDown)
            {//no updown and we are subclassed, so undo
                bUpDown = false;
            }
        }


        /// <summary>
        /// With hidden tabs the arrows are hidden; otherwise a visible arrow window is invalidated
        /// and erased so the subclassed procedure repaints it.
        /// </summary>
        private void UpdateUpDown()
        {
            // Make sure that the updown is visible or not, as appropriate
            // We do this because we hide/show the updown when HideTabs Property is set
            if (bUpDown)
            {
                if (HideTabs)
                {
                    // Hide the Updown control (when hiding tabs)
                    if (Win32.IsWindowVisible(scUpDown.Handle))
                    {
                        // Show command 0 hides the window.
                        Win32.ShowWindow(scUpDown.Handle, 0);
                    }
                }
                else
                {
                    if (Win32.IsWindowVisible(scUpDown.Handle))
                    {
                        Rectangle rect = new Rectangle();
                        Win32.GetClientRect(scUpDown.Handle, ref rect);
                        Win32.InvalidateRect(scUpDown.Handle, ref rect, true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes over WM_PAINT for the arrow window; returning 1 marks the message as handled, and
        /// every other message gets the default handling.
        /// </summary>
        private int scUpDown_SubClassedWndProc(ref Message m)
        {
            // Handle messages for the UpDown Arrows on the TabControl
            int msg = m.Msg;

            if (msg == Win32.Constants.WM_PAINT)
            {
                // Moved to a direct drawing scheme because when we Invalidate the updown to request a
                // a repaint, windows validates the location of the updown arrows, and will not request a repaint
                // as a result of the WM_SETTEXT on invalidate. A solution to this would be to invalidate the None type
                // tab strip, which would result in a repaint of the updown arrow buttons.

                // Have to take over and we do NOT want an invalidate created
                if (HideTabs)
                {
                    // Do not show updown (when we are in hide tabs)
                    if (Win32.IsWindowVisible(scUpDown.Handle))
                    {
                        Win32.ShowWindow(scUpDown.Handle, 0);
                    }
                }
                else
                {
                    // The window DC is released right after drawing because it is a shared system
                    // resource.
                    IntPtr dc = Win32.GetWindowDC(scUpDown.Handle);
                    Graphics g = Graphics.FromHdc(dc);
                    DrawLeftRightNavigationButtonIcons(g);
                    g.Dispose();
                    Win32.ReleaseDC(scUpDown.Handle, dc);

                    m.Result = IntPtr.Zero;

                    // now tell windows to validate the updown area
                    Rectangle rect = new Rectangle();
                    Win32.GetClientRect(scUpDown.Handle, ref rect);
                    // Windows keeps sending WM_PAINT while a region is invalid, so validating it
                    // here ends the cycle, since no BeginPaint or EndPaint is called.
                    Win32.ValidateRect(scUpDown.Handle, ref rect);
                }
                return 1;  //Dont rely on windows painting, we have to do it directly
            }

            return 0; // do default method
        }
        #endregion

        #region Contextmenu
        /// <summary>
        /// A right-click on a tab header raises OnQueryContextMenu with the tab's index and a fresh
        /// menu; clicks outside every header do nothing.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                System.Drawing.Point point = e.Location;
                bool retval = false;
                EditorContextMenu context;

                for (int i = 0; i < this.TabPages.Count && retval == false; i++)
                {
                    if (GetTabRect(i).Contains(point))
                    {
                        // tabpage!
                        context = new EditorContextMenu();

                        // The result is ignored, and the method returns after the first tab that
                        // contains the point.
                        this.RaiseOnQueryContextMenu(i, eContextMenuContext.eTab, ref context, this, point);
                        return;
                    }
                }
            }
        }

        public event QueryContextMenuInternHandler OnQueryContextMenu;

        /// <summary>
        /// Returns false when nobody subscribes; otherwise it returns the subscriber's answer.
        /// </summary>
        private bool RaiseOnQueryContextMenu(int tabIndex, eContextMenuContext context, ref EditorContextMenu contextMenu, Control control, System.Drawing.Point menuLocation)
        {
            bool result = false;
            if (OnQueryContextMenu != null)
            {
                result = OnQueryContextMenu(tabIndex, context, ref contextMenu, control, menuLocation);
            }

            return result;
        }

        /// <summary>
        /// Attached to each page's editor in CreateNewTabPage, so one subscriber to this control
        /// serves the queries of every page.
        /// </summary>
        private bool TabPageCtrl_Document_QueriesContextMenu(int tabIndex, eContextMenuContext context, ref EditorContextMenu contextMenu, System.Windows.Forms.Control control, System.Drawing.Point menuLocation)
        {
            return RaiseOnQueryContextMenu(tabIndex, context, ref contextMenu, control, menuLocation);
        }
        #endregion

        #region Drag'n'drop
        /// <summary>
        /// Attached to each page's editor in CreateNewTabPage; forwards the editor's
        /// paste/drag-drop query to this control's OnPasteDragDrop.
        /// </summary>
        private bool ToTabPageCtrlEx_OnPasteDragDrop(int tabIndex, ePasteDragDropSource ePasteDragDropSource, IDataObject dataObj, out string sgText)
        {
            return RaiseOnPasteDragDrop(tabIndex, ePasteDragDropSource, dataObj, out sgText);
        }

        private bool RaiseOnPasteDragDrop(int tabIndex, ePasteDragDropSource ePasteDragDropSource, IDataObject dataObj, out string sgDropText)
        {
            // The out text is null and the result is false when nobody subscribes.
            sgDropText = null;
            bool result = false;
            if (OnPasteDragDrop != null)
            {
                result = this.OnPasteDragDrop.Invoke(tabIndex, ePasteDragDropSource, dataObj, out sgDropText);
            }
            return result;
        }

        public event PasteDragDropHandler OnPasteDragDrop;

        #endregion
        #region Tab handling
        /// <summary>
        /// Closes the page at the 0-based index, then disposes the page and its editor; a page that
        /// is not a ToTabPageEx is left in place.
        /// </summary>
        public void CloseTab(int i)
        {
            // The pre-hook runs before the index is used, so it can veto the close of any index.
            if (this.OnPreRemoveTabPage != null && this.OnPreRemoveTabPage.Invoke(i) == false)
                return;

            ToTabPageEx trg = this.TabPages[i] as ToTabPageEx;

            if (trg != null)
            {
                ToSyntaxEditor ed = trg.GetEditorCtrl();
                // editor vor dem löschen vorbereiten... (behandelt auch derzeit die außenverbindung vor der löschung...
                if (ed != null)
                {
                    ed.PrepareClose();
                }

                // Focus leaves the page first: otherwise its removal moves the focus on while the
                // selected index still counts the page (Mono's TabControl.OnEnter then throws).
                // The page may hold the active control while another window has the focus.
                ContainerControl container = GetContainerControl() as ContainerControl;
                if (trg.ContainsFocus || (container != null && trg.Contains(container.ActiveControl)))
                {
                    this.Focus();
                }
                // Reg.kante lösen
                this.TabPages.Remove(this.TabPages[i]);

                // The post-hook receives the old index, which now belongs to the next page, if
                // there is one.
                if (this.OnPostRemoveTabPage != null)
                    this.OnPostRemoveTabPage.Invoke(i);


                // zerstörung
                if (ed != null)
                {
                    // Disposal happens only after removal and the post-hook, so neither of them
                    // sees a disposed editor.
                    ed.Dispose();
                }
                trg.Dispose();
                ed = null;
                trg = null;
            }
        }

		/// <summary>
		/// Type is passed on to the new page; ToSheetsInt uses 1 in Add and 2 in Addx.
		/// </summary>
		public ToTabPageEx AddNewPage(int Type)
        {
            if (this.OnPreAddTabPage != null && this.OnPreAddTabPage.Invoke() == false)
                return null;

            ToTabPageEx ttp = this.CreateNewTabPage(Type);
            
            if (ttp != null)
            {
                this.TabPages.Add(ttp);
            }

            if (this.OnPostAddTabPage != null)
                this.OnPostAddTabPage.Invoke(ttp.GetIndex());

            return ttp;
        }

        private ToTabPageEx CreateNewTabPage(int Type)
        {// Für das Erstellen und wieder-erstellen einer Registerkarte (Doc)
            ToTabPageEx ttp = new ToTabPageEx(this, Type);

            if (ttp != null)
            {
                // Replaces the page's designer caption with a placeholder until a caller sets one.
                ttp.Text = "<Empty>";
            }

            // Linking the editor's events here makes every page created through this control
            // forward its queries.
            if (ttp.GetEditorCtrl() != null)
            {
                ttp.GetEditorCtrl().OnQueryContextMenu += new TabbedSyntaxEditor.Editor.QueryContextMenuInternHandler(
                    this.TabPageCtrl_Document_QueriesContextMenu);
                ttp.GetEditorCtrl().OnPasteDragDropNew += new TabbedSyntaxEditor.Editor.PasteDragDropHandler(
                    this.ToTabPageCtrlEx_OnPasteDragDrop);
            }

            return ttp;
        }

        /// <summary>
        /// 0-based; returns null for negative or too-large indices, and the cast requires a
        /// ToTabPageEx.
        /// </summary>
        public ToTabPageEx GetTabPage(short nIndex)
        {
            ToTabPageEx ttp = null;

            if (nIndex >= 0 && nIndex < TabPages.Count)
            {
                ttp = (ToTabPageEx)TabPages[nIndex];
            }

            return ttp;
        }
        #endregion

		#region Kühne Umrechnung aus den Vorgaben zur Fokusunterstützung

		/// <summary>
		/// When a new tab is selected, its editor takes the focus, the arrows are updated, and the
		/// control is redrawn, since the selected tab's fill changes.
		/// </summary>
		private void ToTabPageCtrlEx_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (SelectedTab != null)
			{
				ToTabPageEx pTtp = SelectedTab as ToTabPageEx;
				if (pTtp != null)
				{
                    if (pTtp.GetEditorCtrl() != null)
                        pTtp.GetEditorCtrl().Focus();
				}

                UpdateUpDown();
                Invalidate();
			}
            
		}

		#endregion

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            // Prevent Key-based Tab selection CTRL + PgUp/PgDown
            if (ke.Control)
            {
                // Prior and Next are PageUp and PageDown; with Ctrl they would switch tabs, so
                // they never reach the base handler.
                if (ke.KeyCode == Keys.Prior || ke.KeyCode == Keys.Next)
                    return;
            }
            base.OnKeyDown(ke);
        }

        internal ToEnvironment EditorEnvironment 
        { 
            get { return m_poTabbedSyntaxEditor.EditorEnvironment; } 
        }

        #region Component Designer generated code
        /// <summary>
        /// Sets HideTabs to false while the field is still false, so the setter does nothing here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Multiline = false;
            this.Alignment = System.Windows.Forms.TabAlignment.Top;
            this.HideTabs = false;
            this.HotTrack = false;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Padding = new System.Drawing.Point(0);
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// IToSheets view of a ToTabPageCtrlEx whose public indices are 1-based; each call turns them
    /// into the control's 0-based indices.
    /// </summary>
    public class ToSheetsInt : IToSheets
	{
        protected ToTabPageCtrlEx m_poTabPageCtrl;
        /// <summary>
        /// Given only to pages created by Addx, and only at creation; later changes do not reach
        /// existing pages.
        /// </summary>
        private String m_PythonPath;

		public ToSheetsInt(ToTabPageCtrlEx poTabPageCtrl)
		{
			m_poTabPageCtrl = poTabPageCtrl;
		}

        #region Abhängigkeiten

        private bool IsValid
		{
			get { return (m_poTabPageCtrl != null);}
		}
		#endregion

		#region Interface IToSheets
		public IToSheet ActiveSheet
		{
			get 
            {
				if (IsValid)
				{
					ToTabPageEx ttp = (ToTabPageEx)m_poTabPageCtrl.SelectedTab;
					if (ttp != null)
					{
						return ttp.GetSheetInterface();
					}
				}
				return null;
			}
		}

		public bool TabsVisible
		{
			get 
            {
				if (IsValid)
				{
					// TabsVisible is the inverse of HideTabs on the control.
					return (!m_poTabPageCtrl.HideTabs);
				}
				return false;
			}
			set
            {
				if (m_poTabPageCtrl != null)
				{
					m_poTabPageCtrl.HideTabs = !value;
				}
			}
		}

        public int Count
        {
            get
            {
                if (IsValid)
                {
                    return m_poTabPageCtrl.TabPages.Count;
                }
                return 0;
            }
        }

        public string PythonPath
        {
            set
            {
                m_PythonPath = value;
            }
        }


		/// <summary>
		/// Creates a type 1 page and returns its sheet, or null when the pre-add hook vetoes the
		/// page.
		/// </summary>
		public IToSheet Add()
		{ // Neue Registerkarte, URLs
			if (IsValid)
			{
				ToTabPageEx ttp = m_poTabPageCtrl.AddNewPage(1);
				if (ttp != null)
				{
					return ttp.GetSheetInterface();
				}
			}
			return null;
		}

        public IToSheet Addx()
		{ // Neue Registerkarte, Expressions
			if (IsValid)
			{
				ToTabPageEx ttp = m_poTabPageCtrl.AddNewPage(2);
				if (ttp != null)
				{
                    // Only type 2 pages receive the stored path.
                    ttp.GetEditorCtrl().m_Pythonpath = m_PythonPath;
					return ttp.GetSheetInterface();
				}
			}
			return null;
		}

        public void Remove(int nIndex)
        {
            if (IsValid)
            {
                // Example: nIndex 3 closes TabPages[2]; 0, negatives and numbers above Count are
                // ignored.
                if (nIndex > 0 && (nIndex - 1) < m_poTabPageCtrl.TabPages.Count)
                {
                    // CloseTab disposes the editor and the page once it has removed them.
                    m_poTabPageCtrl.CloseTab(nIndex - 1);
                }
            }
        }

        public void RemoveAll()
        {
            if (IsValid)
            {
                // Each page is closed as Remove closes one, the last first.
                for (int i = m_poTabPageCtrl.TabPages.Count - 1; i >= 0; i--)
                {
                    m_poTabPageCtrl.CloseTab(i);
                }
            }
        }

        public IToSheet Item(int nIndex) 
        {
            IToSheet retval = null;
            if (IsValid)
            {
                // 1-based; GetTabPage returns null for an index that is too large.
                if (nIndex > 0)
                {
                    ToTabPageEx ttp = m_poTabPageCtrl.GetTabPage((short)(nIndex - 1));
                    if (ttp != null)
                    {
                        retval = ttp.GetSheetInterface();
                    }
                }
            }
            return retval;
        }   

        /// <summary>
        /// Selects the 1-based page if it is not already selected and returns its sheet; returns
        /// null for 0, negatives, or an index that SelectTab rejects.
        /// </summary>
        public IToSheet ActivateSheet(int nIndex)
        {
            ToTabPageEx ttp; IToSheet retval = null;
            try
            {
                if (IsValid)
                {
                    if (nIndex > 0)
                    {
                        if (m_poTabPageCtrl.SelectedIndex != (nIndex - 1))
                        {// vorher zeichen wegen moni & polling

                            ToTabPageEx effttp = (ToTabPageEx)m_poTabPageCtrl.SelectedTab;
                            // SelectTab throws ArgumentOutOfRangeException for a bad index, which
                            // the catch below turns into null.
                            m_poTabPageCtrl.SelectTab(nIndex - 1);

                            if (effttp != null)
                            {// Frei-zeichnen...
                                ToSyntaxEditor ed = effttp.GetEditorCtrl();
                                if (ed != null)
                                {
                                    // The editor of the page that was selected before has its
                                    // double-buffer canvas reset.
                                    ed.ResetDoubleBufferCanvas(true);
                                }
                            }
                        }

                        // Read again after the switch, so the returned sheet is the page that is
                        // actually selected now.
                        ttp = (ToTabPageEx)m_poTabPageCtrl.SelectedTab;
                        if (ttp != null)
                        {
                            retval = ttp.GetSheetInterface();
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                retval = null;
            }
            return retval;
        }
        #endregion
	}
}

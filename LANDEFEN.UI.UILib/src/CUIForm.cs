/*
 * Runs a floating, always-on-top toolbar that drives an interactive layout editor over the main
 * window's first SplittableView. Each mode button sets CUIState, whose setter exits the old mode
 * and enters the new one. Entering a mode builds a semi-transparent overlay form holding a
 * LayoutPanel sized to the view, and exiting closes it. The panel builds hit-testable descriptors
 * from the view tree and, on mouse and drag-drop events, splits panes, sets the rubber pane,
 * deletes or moves toolbar buttons, drags splitters or replaces a leaf pane with a dropped
 * control. The single editor instance lives in a static field that the panel reads for the current
 * mode, and layouts can be saved to file and a start-up file chosen.
 */
using LANDEFEN.UI.CustomControls;
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.Kernel.IO.Xml;
using System.Collections;

namespace LANDEFEN.UI.UILib
	{
	/// <summary>
	/// Editor modes. None has no enter or exit action, so assigning it only tears down the previous
	/// mode's overlay.
	/// </summary>
	public enum CUIState
		{
		None,
		Split,
		Populate,
		Adjust,
		Rubber, 
		Delete,
		Move
		}

	public class CUIForm: SmartForm
		{
		/// <summary>
		/// The one open editor. CUIMode refuses to make a second while this is set, and Dispose
		/// clears it so a new editor can be opened later. LayoutPanel reads the mode through it, so
		/// it must be set before any panel is built.
		/// </summary>
		static CUIForm msForm;

		/// <summary>
		/// Borderless overlay at 0.3 opacity, rebuilt on every mode entry and closed on every exit.
		/// </summary>
		Form mTransparentForm;
		LayoutPanel mLayoutPanel;
		Form mToolForm;

		/// <summary>
		/// Only stored here; the setter also repaints the overlay panel so its drawing can follow
		/// the flag.
		/// </summary>
		bool mDraggingAction;

		PushButton	mSplitBut;
		PushButton	mPopulateBut;
		PushButton	mAdjustBut;
		PushButton	mDeleteBut;
		PushButton	mMoveBut;
		PushButton	mRubberBut;

		/// <summary>
		/// True only while ReInit re-applies the current mode; the six mode handlers return at once
		/// while it is set, so button check changes made during the rebuild do not change the mode.
		/// </summary>
		bool mReinit;
		CUIState mState;
		V12Label mDefaultLabel;

		/// <summary>
		/// Lays out a single column toolbar, sizes the client area to it, and makes the editor a
		/// topmost, taskbar-less window owned by the application's main form.
		/// </summary>
		public CUIForm()
			{
			AutoLayoutPanel toolbar = new AutoLayoutPanel( AutoLayoutPanelStyle.Column);
			toolbar.OffsetTop = 10;
			toolbar.OffsetLeft = UIInfo.ColumnWidth(1)/2;
			AddCUIControls( toolbar );
			toolbar.Anchor = AnchorStyles.Top |	AnchorStyles.Bottom |
				AnchorStyles.Left | AnchorStyles.Right; 
			// Five columns wide and the toolbar's grid height plus 20 pixels, which leaves room
			// below the 10-pixel top offset.
			toolbar.Size = new Size( UIInfo.ColumnWidth(5), toolbar.TotalGridHeight + 20 );

			ClientSize = toolbar.Size;
			TopMost = true;
			Owner = App.TopLevelForm;
			ShowInTaskbar = false;
			Text = StringTable.GetString( "CUI_Customize UI" );

			Controls.Add( toolbar );
			}

		/// <summary>
		/// No equality check: the setter always runs the exit for the old value and then the enter
		/// for the new one. ReInit relies on this, assigning the current mode to itself to rebuild
		/// the overlay from the view's present layout.
		/// </summary>
		internal CUIState CUIState
			{
			get
				{
				return mState;
				}
			set
				{
				ExitCurrentMode();

				mState = value;

				EnterCurrentMode();
				}
			}

		/// <summary>
		/// A state of None matches no case, so nothing is torn down.
		/// </summary>
		void ExitCurrentMode()
			{
			switch ( mState )
				{
				case CUIState.Split:
					ExitSplitMode();
					break;
				case CUIState.Populate:
					ExitPopulateMode();
					break;
				case CUIState.Adjust:
					ExitAdjustMode();
					break;
				case CUIState.Rubber:
					ExitRubberMode();
					break;
				case CUIState.Delete:
					ExitDeleteMode();
					break;
				case CUIState.Move:
					ExitMoveMode();
					break;
				}
			}

		void EnterCurrentMode()
			{
			switch ( mState )
				{
				case CUIState.Split:
					EnterSplitMode();
					break;
				case CUIState.Populate:
					EnterPopulateMode();
					break;
				case CUIState.Adjust:
					EnterAdjustMode();
					break;
				case CUIState.Rubber:
					EnterRubberMode();
					break;
				case CUIState.Delete:
					EnterDeleteMode();
					break;
				case CUIState.Move:
					EnterMoveMode();
					break;
				}
			}

		/// <summary>
		/// Called after a delete or a completed button move so the overlay's descriptors describe
		/// the changed control tree.
		/// </summary>
		internal void ReInit()
			{
			mReinit = true;
			CUIState = mState;
			mReinit = false;
			}

		//CUI is a bit of a funny beast since some modes are better activated
		//by modeless buttons. The way that we retain the state is to create
		//and destroy the layout panel in each mode or submode under the assumption
		//that it is expensive to keep the panel and quick to create it. Then upon
		//exiting the mode, we destroy the window. This way the state is retained
		//and also the init of the panel uses what ever is in the view. All of this
		//is done in such a manner that we do not unnecesarily get flicker because
		//quite often several of the state changing functions will not do anything
		//by taking advantage of the current state and not doing a Exit followed by
		//an Enter if we are going to be in the same state after.

		public static void CUIMode()
			{
			// A second call while an editor is open does nothing; it neither shows nor activates
			// the existing one.
			if (msForm != null)
				return;

			msForm = new CUIForm();
			msForm.Show();
			}

		/// <summary>
		/// Null when no editor is open.
		/// </summary>
		public static CUIForm Form
			{
			get
				{
				return msForm;
				}
			}

		/// <summary>
		/// Only the disposing path tears down the current mode, which closes the overlay and, in
		/// Populate mode, the drop-source window. The static instance is cleared on both paths.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if ( disposing )
				ExitCurrentMode();

			base.Dispose( disposing );

			msForm = null;
			}

		/// <summary>
		/// Clearing the field matters: MoveHandler and ResizeHandler stay subscribed to the view
		/// after a mode exits and do nothing once this is null.
		/// </summary>
		void CloseTranparentForm()
			{
			if (mTransparentForm != null)
				mTransparentForm.Close();

			mTransparentForm = null;
			}

		//Perhaps an obviously more memory efficient way of doing this:
		//Create the layout panel once in the constructor and derive the type of
		// dragging and dropping based on the mode. The argument against is that the
		//window we are splitting does have a min size and to actually allow it to
		//be smaller you shrink the full desktop down while the panel fits. Then you
		//can initalize again and it works as before.

		public void EnterSplitMode()
			{
			CreateLayoutPanel();
			}

		public void EnterPopulateMode()
			{
			CreateLayoutPanel();
			// Populate is the only mode that also opens the drop-source palette, owned by the main
			// form.
			CreateToolForm(App.TopLevelForm);
			}

		public void EnterAdjustMode()
			{
			CreateLayoutPanel();
			}

		/// <summary>
		/// Each exit closes the overlay and unchecks its own button; the null checks cover calls
		/// made before AddCUIControls has built the buttons.
		/// </summary>
		public void ExitAdjustMode()
			{
			CloseTranparentForm();

			if (mAdjustBut != null)
				mAdjustBut.Checked = false;
			}

		public void EnterDeleteMode()
			{
			CreateLayoutPanel();

			if (mDeleteBut != null)
				mDeleteBut.Checked = true;
			}

		public void ExitDeleteMode()
			{
			CloseTranparentForm();

			if (mDeleteBut != null)
				mDeleteBut.Checked = false;
			}

		public void EnterMoveMode()
			{
			CreateLayoutPanel();

			if (mMoveBut != null)
				mMoveBut.Checked = true;
			}

		public void ExitMoveMode()
			{
			CloseTranparentForm();

			if (mMoveBut != null)
				mMoveBut.Checked = false;
			}

		public void EnterRubberMode()
			{
			CreateLayoutPanel();

			if (mRubberBut != null)
				mRubberBut.Checked = true;
			}

		public void ExitRubberMode()
			{
			CloseTranparentForm();

			if (mRubberBut != null)
				mRubberBut.Checked = false;
			}

		/// <summary>
		/// Places the overlay at the view's client origin in screen coordinates and gives it the
		/// view's size, so a point in the panel equals the same point in the view's client area.
		/// The drag handlers rely on this when they convert drop points with the view's
		/// PointToClient.
		/// </summary>
		void CreateLayoutPanel()
			{
			SplittableView topWindow = GetTopmostSplittableView();

			mLayoutPanel = new LayoutPanel(topWindow);
			mLayoutPanel.LocationHint = new Point( 0, 0 );
			// The hint uses this editor form's Width and Height; the panel's actual Size was
			// already set to the view's size by InitView in its constructor.
			mLayoutPanel.SizeHint = new Size( Width, Height );

			mTransparentForm = new Form();
			mTransparentForm.StartPosition = FormStartPosition.Manual;
			// Assumes the view's top-level control is a Form; otherwise the cast throws.
			mTransparentForm.Owner = (Form)topWindow.TopLevelControl;
			mTransparentForm.FormBorderStyle = FormBorderStyle.None;
			mLayoutPanel.Anchor = AnchorStyles.Top |
				AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mTransparentForm.ShowInTaskbar = false;
			mTransparentForm.Opacity = 0.3;

			Point sourcePoint = topWindow.PointToScreen(new Point(0, 0));
			mTransparentForm.Location = sourcePoint;
			mTransparentForm.Size = topWindow.Size;

			// These keep the overlay aligned when the main window moves or the view resizes. Each
			// call to this method adds one more subscription to each event.
			topWindow.TopLevelControl.Move += new EventHandler( MoveHandler );
			topWindow.Resize += new EventHandler( ResizeHandler );

			mTransparentForm.Controls.Add( mLayoutPanel );

			mTransparentForm.Show();
			// Windows keeps this topmost editor above the new overlay; Mono with no window manager
			// does not, and the editor's buttons were hidden under it.
			BringToFront();
			}

		void CreateToolForm(Control owner)
			{
			mToolForm = new ToolForm(owner);
			mToolForm.Show();
			}

		/// <summary>
		/// Re-reads the view's screen origin rather than using the sender, because the sender is
		/// the top-level window while the overlay must line up with the view inside it.
		/// </summary>
		void MoveHandler( object sender, EventArgs args )
			{
			SplittableView topmost = GetTopmostSplittableView();
			Point sourcePoint = topmost.PointToScreen(new Point(0, 0));

			if (mTransparentForm != null)
				mTransparentForm.Location = sourcePoint;
			}

		/// <summary>
		/// Rebuilds the descriptors before resizing the overlay, so outlines and splitters match
		/// the view's new geometry.
		/// </summary>
		void ResizeHandler( object sender, EventArgs args )
			{
			if (mTransparentForm != null)
				{
				if (mLayoutPanel != null)
					mLayoutPanel.InitView();

				mTransparentForm.Size = GetTopmostSplittableView().Size;
				}
			}

		public void ExitSplitMode()
			{
			CloseTranparentForm();

			if (mSplitBut != null)
				mSplitBut.Checked = false;
			}

		/// <summary>
		/// Besides the overlay, closes the drop-source palette and clears its field so the next
		/// Populate entry makes a fresh one.
		/// </summary>
		public void ExitPopulateMode()
			{
			CloseTranparentForm();

			if (mToolForm != null)
				mToolForm.Close();

			mToolForm = null;

			if (mPopulateBut != null)
				mPopulateBut.Checked = false;
			}

		/// <summary>
		/// Adds six toggle-style mode buttons, each mapping checked to its mode and unchecked to
		/// None. Then it adds three buttons bound to action IDs, plus save, reset, a start-up file
		/// label and a set-start-up button, all four columns wide.
		/// </summary>
		void AddCUIControls( AutoLayoutPanel toolbar )
			{
			mSplitBut = new PushButton();
			mSplitBut.Text = StringTable.GetString( "CUI_Split" );
			mSplitBut.CheckButtonStyle = true;
			mSplitBut.CheckChanged += new EventHandler( LayoutModeHandler );
			toolbar.Append( mSplitBut, UIInfo.ColumnWidth(4) );

			mPopulateBut = new PushButton();
			mPopulateBut.Text = StringTable.GetString( "CUI_Populate" );
			mPopulateBut.CheckButtonStyle = true;
			mPopulateBut.CheckChanged += new EventHandler( PopulateModeHandler );
			toolbar.Append( mPopulateBut, UIInfo.ColumnWidth(4) );

			mAdjustBut = new PushButton();
			mAdjustBut.Text = StringTable.GetString( "CUI_Adjust" );
			mAdjustBut.CheckButtonStyle = true;
			mAdjustBut.CheckChanged += new EventHandler( AdjustModeHandler );
			toolbar.Append( mAdjustBut, UIInfo.ColumnWidth(4) );

			mDeleteBut = new PushButton();
			mDeleteBut.Text = StringTable.GetString( "CUI_Delete" );
			mDeleteBut.CheckButtonStyle = true;
			mDeleteBut.CheckChanged += new EventHandler( DeleteModeHandler );
			toolbar.Append( mDeleteBut, UIInfo.ColumnWidth(4) );

			mMoveBut = new PushButton();
			mMoveBut.Text = StringTable.GetString( "CUI_Move" );
			mMoveBut.CheckButtonStyle = true;
			mMoveBut.CheckChanged += new EventHandler( MoveModeHandler );
			toolbar.Append( mMoveBut, UIInfo.ColumnWidth(4) );

			mRubberBut = new PushButton();
			mRubberBut.Text = StringTable.GetString( "CUI_Set Rubber" );
			mRubberBut.CheckButtonStyle = true;
			mRubberBut.CheckChanged += new EventHandler( RubberModeHandler );
			toolbar.Append( mRubberBut, UIInfo.ColumnWidth(4) );

			ActionItemButton cmd = new ActionItemButton(
				"Action.CustomControls.ActionGroupsUI.Floater" );
			toolbar.Append( cmd, UIInfo.ColumnWidth(4) );

			PushButton save = new PushButton();
			save.Text = StringTable.GetString( "CUI_Save UI" );
			save.Click += new EventHandler( SaveUIHandler );
			toolbar.Append( save, UIInfo.ColumnWidth(4) );

			cmd = new ActionItemButton( "Action.UI.SplitterTest" );
			toolbar.Append( cmd, UIInfo.ColumnWidth(4) );

			cmd = new ActionItemButton(
				"Actions.Category.Actions.UserInterface.Desktops");
			toolbar.Append( cmd, UIInfo.ColumnWidth(4) );

			PushButton reset = new PushButton();
			reset.Text = StringTable.GetString( "CUI_Reset" );
			reset.Click += new EventHandler( ResetHander );
			toolbar.Append( reset, UIInfo.ColumnWidth(4) );

			mDefaultLabel = new V12Label();
			// Only the part after the last backslash is shown. With no backslash, LastIndexOf
			// returns -1, so Substring(0) shows the whole string; for "a\\b.ui" the label ends
			// with "b.ui".
			string origPath = DesktopManager.StandardFile;
			mDefaultLabel.Text = StringTable.GetString( "CUI_Start-up" ) +
				origPath.Substring( origPath.LastIndexOf( '\\' ) + 1 );
			mDefaultLabel.TextAlign = ContentAlignment.MiddleCenter;
			toolbar.Append( mDefaultLabel, UIInfo.ColumnWidth(4) );

			reset = new PushButton();
			reset.Text = StringTable.GetString( "CUI_Set Start-up" );
			reset.Click += new EventHandler( SetDefaultHandler );
			toolbar.Append( reset, UIInfo.ColumnWidth(4) );
			}

		/// <summary>
		/// Starts in the "User Interface\\Desktops" folder under the application's base directory,
		/// filtered by the localized filter string.
		/// </summary>
		internal SaveFileDialog SaveUIDialog()
			{
			return new System.Windows.Forms.SaveFileDialog() {
								InitialDirectory =
								AppDomain.CurrentDomain.BaseDirectory +
								"User Interface\\Desktops",
								Filter = StringTable.GetString( "CUI_Filter" ),
							  	FilterIndex = 0 };
			}
			
		/// <summary>
		/// Saves the current top view only when the user confirms. Exceptions from SaveUI are not
		/// caught here.
		/// </summary>
		void SaveUIHandler( object sender, EventArgs args )
			{
			SaveFileDialog sfd = SaveUIDialog();

			if ( sfd.ShowDialog() == DialogResult.OK )
				SaveUI( sfd.FileName, GetTopmostSplittableView() );
			}

		internal OpenFileDialog DefaultUIDialog()
			{
			return new System.Windows.Forms.OpenFileDialog() {
								InitialDirectory =
								AppDomain.CurrentDomain.BaseDirectory +
								"User Interface\\Desktops",
								Filter = StringTable.GetString( "CUI_Filter" ),
							  	FilterIndex = 0 };
			}
			
		/// <summary>
		/// Stores only the chosen file's name, without its directory, as the start-up file, then
		/// refreshes the label from the stored value.
		/// </summary>
		void SetDefaultHandler( object sender, EventArgs args )
			{
			OpenFileDialog ofd = DefaultUIDialog();

			if ( ofd.ShowDialog() == DialogResult.OK )
				{
				DesktopManager.StandardFile = GetFilePart( ofd.FileName );
				string fp = DesktopManager.StandardFile;
				mDefaultLabel.Text = StringTable.GetString( "CUI_Start-up" ) +
					fp.Substring( fp.LastIndexOf( '\\' ) + 1 );
				}
			}

		/// <summary>
		/// Cuts at the last slash of either kind, so "dir/sub\\name.ui" gives "name.ui". A path
		/// with no separator gives LastIndexOfAny of -1, and the whole string is returned.
		/// </summary>
		string GetFilePart( string path )
			{
			return path.Substring( path.LastIndexOfAny( new char[] { '\\', '/' } ) + 1 );
			}

		void ResetHander( object sender, EventArgs args )
			{
			DesktopManager.ResetDesktop();
			}

		/// <summary>
		/// Returns the first SplittableView among the main form's direct children, in Controls
		/// order, or null when there is none. Callers use the result without a null check, so a
		/// main form with no such child is a precondition violation.
		/// </summary>
		static SplittableView GetTopmostSplittableView()
			{
			Form mainForm = App.TopLevelForm;

			foreach ( Control cont in mainForm.Controls )
				{
				SplittableView sv = cont as SplittableView;
				if ( sv != null )
					return sv;
				}

			return null;
			}

		/// <summary>
		/// The sender is cast to PushButton; these handlers are wired only to the toolbar's mode
		/// buttons.
		/// </summary>
		void LayoutModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Split : CUIState.None;
			}

		void PopulateModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Populate : CUIState.None;
			}

		void AdjustModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Adjust : CUIState.None;
			}

		void DeleteModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Delete : CUIState.None;
			}

		void MoveModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Move : CUIState.None;
			}

		void RubberModeHandler( object sender, EventArgs args )
			{
			if (mReinit)
				return;

			PushButton pBut = (PushButton) sender;
			CUIState = pBut.Checked ? CUIState.Rubber : CUIState.None;
			}

		/// <summary>
		/// Describes the given view as a UIDesc and serializes it to the file. The finally block
		/// closes the writer even when serialization throws, and the exception still reaches the
		/// caller.
		/// </summary>
		internal void SaveUI( string uiFile, SplittableView sv )
			{
			StreamWriter writer = null;

			try
				{
				UIDesc desc = new UIDesc( sv );
				Serializer serialize = new Serializer();

				writer = new StreamWriter( uiFile );

				serialize.Serialize( writer, desc );
				}
			finally
				{
				if (writer != null)
					writer.Close();
				}
			}

		/// <summary>
		/// Deserializes the file as a UIDesc and casts the result.
		/// </summary>
		internal static UIDesc LoadDesktop( string uiFile )
			{
			Serializer serialize = new Serializer();

			StreamReader reader = new StreamReader( uiFile );

			Object desc = serialize.Deserialize( reader, typeof(UIDesc) );

			reader.Close();

			return (UIDesc)desc;
			}

		/// <summary>
		/// Builds live controls from a saved description, activates them as the desktop, and shows
		/// them in a new CustomControlForm the size of the main window.
		/// </summary>
		void LoadUI( string uiFile )
			{
			UIDesc desc = LoadDesktop( uiFile );

			Control cont = desc.CreateUI();

			DesktopManager.ActivateDesktop( cont );

			CustomControlForm cuiForm = new CustomControlForm();
			cuiForm.Size = GetTopmostSplittableView().TopLevelControl.Size;
			cuiForm.SetControl( cont, desc.CD );
			cuiForm.Show();
			}

		/// <summary>
		/// Setting this repaints the overlay panel when one exists.
		/// </summary>
		internal bool DraggingAction
			{
			get
				{
				return mDraggingAction;
				}
			set
				{
				mDraggingAction = value;

				if (mLayoutPanel != null)
					mLayoutPanel.Invalidate();
				}
			}

		internal CUIState State
			{
			get
				{
				return mState;
				}
			}

		/// <summary>
		/// Drop-source palette for Populate mode. It has no control box, so the user cannot close
		/// it; ExitPopulateMode closes it.
		/// </summary>
		class ToolForm: SmartForm
			{
			public ToolForm( Control owner )
				{
				AutoLayoutPanel toolbar = new AutoLayoutPanel( AutoLayoutPanelStyle.Column );

				StartPosition = FormStartPosition.Manual;
				Owner = (Form)owner;
				toolbar.Anchor = AnchorStyles.Top |
					AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ShowInTaskbar = false;
				TopMost = true;
				Name = "CustomControlsSource";
				Text = StringTable.GetString( "CUI_Drop Source" );
				FormBorderStyle = FormBorderStyle.FixedToolWindow;
				MaximizeBox = false;
				MinimizeBox = false;
				ControlBox = false;
				toolbar.Size = new Size(310, 750);
				ClientSize = toolbar.Size;

				//Fix the location after we get the real size
				Rectangle bounds = SystemInformation.WorkingArea;
				// Pins the palette near the right edge of the working area: with a right edge of
				// 1920, x is 1920 - 310 - 10 = 1600 and y is 20.
				Location = new Point( bounds.Right - toolbar.Width - 10, 20 );
				Controls.Add( toolbar );
				AddControlButtons( toolbar );
				}

			// One button per dockable custom control, grouped by category; a button dragged onto
			// a pane drops a new instance of its control there.
			void AddControlButtons( AutoLayoutPanel toolbar )
				{
				// Groups dockable class descriptors by category. The table finds a category's list
				// and the array keeps the lists for sorting. A null category becomes "", which
				// sorts before any named category.
				Hashtable tables = new Hashtable();
				ArrayList cats = new ArrayList();
				foreach ( ACustomControlClassDesc cd in ACustomControlClassDesc.CustomControlClassDescs )
					{
					if ( !cd.Dockable )
						continue;
					string cat = cd.ActionCategoryID == null ? "" : cd.ActionCategoryID;
					CatTable ct = (CatTable) tables[cat];
					if ( ct == null )
						{
						ct = new CatTable( cat );
						tables[cat] = ct;
						cats.Add( ct );
						}
					ct.Add( cd );
					}
				cats.Sort();
				foreach ( CatTable ct in cats )
					{
					V12Label label = new V12Label();
					label.Text = ct.ToString();
					toolbar.Append( label, UIInfo.ColumnWidth(6) );
					// Each category's entries are sorted by their own ordering before a button is
					// made per entry; the button's Tag carries the descriptor for the drag.
					ct.Sort();
					foreach ( ACustomControlClassDesc cd in ct )
						{
						PushButton but = new PushButton();
						but.Text = cd.Name;
						but.Tag = cd;
						but.MouseDown += new MouseEventHandler( DragHandler );
						toolbar.Append( but, UIInfo.ColumnWidth(6) );
						}
					}
				}

			/// <summary>
			/// Starts a copy drag on mouse down. The ControlContainer it carries is what
			/// LayoutPanel.DragOverHandler accepts anywhere and DropControl turns into a new
			/// control instance.
			/// </summary>
			void DragHandler( object sender, MouseEventArgs args )
				{
				Control but = (Control) sender;
				but.DoDragDrop( new ControlContainer( (ACustomControlClassDesc) but.Tag ), DragDropEffects.Copy );
				}
			}

		/// <summary>
		/// One category's descriptors. Lists order by their category name using string.CompareTo,
		/// which compares by the current culture.
		/// </summary>
		class CatTable : ArrayList, IComparable
			{
			string mCategory;

			public CatTable( string category )
				{
				mCategory = category;
				}

			public override string ToString()
				{
				return mCategory;
				}

			public int CompareTo( object obj ) 
				{
				CatTable ct = (CatTable)obj;

				return mCategory.CompareTo( ct.mCategory );
				}
			}

		/// <summary>
		/// Draws outlines or splitters over the view and turns mouse and drag-drop input into
		/// layout edits. Its coordinates match the view's client coordinates because the overlay is
		/// placed exactly over the view.
		/// </summary>
		internal class LayoutPanel : AutoLayoutPanel
			{
			SplittableView mView;

			// we use ArrayLists here that contain ControlDesc structure so that management
			// of the set is easier
			ArrayList mControlDescs; //child controls
			/// <summary>
			/// Filled only in Adjust mode and only read while the mode is Adjust.
			/// </summary>
			ArrayList mSplitterDescs;  //splitter controls

			/// <summary>
			/// Result of the latest hit test: whether any descriptor's border is under the pointer.
			/// It is passed to every descriptor's Paint.
			/// </summary>
			bool mHitBorder = false;
			/// <summary>
			/// True from mouse down to mouse up, and passed into hit tests and painting.
			/// </summary>
			bool mDragging = false;
			int mMouseX = 0;
			int mMouseY = 0;
			/// <summary>
			/// Set on mouse down in Adjust mode to the first splitter under the pointer, and
			/// cleared on mouse up.
			/// </summary>
			SplitterDesc mDraggingSplitter = null; //splitter being dragged
			/// <summary>
			/// Set by DragDropHandler when an action lands on a toolbar during StartButtonMove's
			/// drag, which blocks until the drop ends; it tells StartButtonMove to remove the
			/// original button.
			/// </summary>
			bool mDropSuccesful;

			/// <summary>
			/// InitView runs here and reads CUIForm.Form.State, so the editor instance must already
			/// exist. Double-buffered user painting avoids flicker from the frequent Invalidate
			/// calls made by hit testing.
			/// </summary>
			public LayoutPanel( SplittableView sv ) :
				base( AutoLayoutPanelStyle.Column )
				{
				BackColor = Color.Black;
				mView = sv;
				InitView();

				SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
				SetStyle( ControlStyles.UserPaint, true );
				SetStyle( ControlStyles.AllPaintingInWmPaint, true );

				AllowDrop = true;
				DragOver += new DragEventHandler( DragOverHandler );
				DragDrop += new DragEventHandler( DragDropHandler );
				}

			/// <summary>
			/// Rebuilds the descriptors from the view's current tree. Every mode except Adjust and
			/// None builds control descriptors; Adjust leaves the control list empty and rebuilds
			/// only the splitters.
			/// </summary>
			public void InitView()
				{
				Size = mView.Size;

				if (mControlDescs == null)
					mControlDescs = new ArrayList();
				else
					mControlDescs.Clear();

				if ( CUIForm.Form.State == CUIState.Populate ||
					CUIForm.Form.State == CUIState.Split ||
					CUIForm.Form.State == CUIState.Rubber ||
					CUIForm.Form.State == CUIState.Delete ||
					CUIForm.Form.State == CUIState.Move )
					CreateControlDescs( mView, 0, 0, 0, 0, 0, mControlDescs);

				if ( CUIForm.Form.State == CUIState.Adjust )
					{
					if (mSplitterDescs == null)
						mSplitterDescs = new ArrayList();
					else
						mSplitterDescs.Clear();

					CreateSplitterDescs( mView );
					}
				
				Invalidate();
				}

			/// <summary>
			/// Level for a child's left outline. Under a Row-style parent, only the first child
			/// anchored left gets the parent's level plus one and the others restart at 0. Under a
			/// Column-style parent, any left-anchored child gets plus one and the rest keep the
			/// parent's level. A parent that is not a SplittableView always gives plus one.
			/// Example: a Row parent at level 1 gives its first, left-anchored child 2 and later
			/// children 0.
			/// </summary>
			int LeftLineLevel( Control cont, Control parent, int i, int curLevel )
				{
				IAutoLayoutControl childALC = (IAutoLayoutControl) cont;
				IAutoLayoutControl parentALC = (IAutoLayoutControl) parent;
				SplittableView sv = parent as SplittableView;

				if (sv == null)
					return curLevel + 1;

				if (sv.Style == AutoLayoutPanelStyle.Row)
					{
					// for the first control we have with style of vertical the lines on the
					//  left come from the parents left
					if ( i == 0 && childALC.TestFlag( AutoLayoutControlFlags.AnchorLeft ) )
						return curLevel + 1;
					else
						return 0;
					}
				else
					{
					if ( childALC.TestFlag( AutoLayoutControlFlags.AnchorLeft ) )
						return curLevel + 1;
					else
						return curLevel;
					}
				}

			/// <summary>
			/// Mirror of LeftLineLevel for the right edge: under a Row-style parent only the
			/// parent's LastControl, when anchored right, continues the count.
			/// </summary>
			int RightLineLevel( Control cont, Control parent, int i, int curLevel )
				{
				IAutoLayoutControl childALC = (IAutoLayoutControl) cont;
				IAutoLayoutControl parentALC = (IAutoLayoutControl) parent;
				SplittableView sv = parent as SplittableView;

				if (sv == null)
					return curLevel + 1;

				if (sv.Style == AutoLayoutPanelStyle.Row)
					{
					// for the last control we have with style of vertical the lines on the
					//  right come from the parents right
					if ( sv.LastControl == childALC &&
						childALC.TestFlag( AutoLayoutControlFlags.AnchorRight ) )
						return curLevel + 1;
					else
						return 0;
					}
				else
					{
					if ( childALC.TestFlag( AutoLayoutControlFlags.AnchorRight ) )
						return curLevel + 1;
					else
						return curLevel;
					}
				}

			/// <summary>
			/// Same rule for top edges, with the roles swapped: the first-child test applies under
			/// a Column-style parent.
			/// </summary>
			int TopLineLevel( Control cont, Control parent, int i, int curLevel )
				{
				IAutoLayoutControl childALC = (IAutoLayoutControl) cont;
				IAutoLayoutControl parentALC = (IAutoLayoutControl) parent;
				SplittableView sv = parent as SplittableView;

				if (sv == null)
					return curLevel + 1;

				if (sv.Style == AutoLayoutPanelStyle.Column)
					{
					// for the first control we have with style of horizontal the lines on the
					//  top comes from the parents top
					if ( i == 0 && childALC.TestFlag( AutoLayoutControlFlags.AnchorTop ) )
						return curLevel + 1;
					else
						return 0;
					}
				else
					{
					if ( childALC.TestFlag( AutoLayoutControlFlags.AnchorTop ) )
						return curLevel + 1;
					else
						return curLevel;
					}
				}

			/// <summary>
			/// Bottom-edge counterpart: under a Column-style parent only the LastControl anchored
			/// bottom continues the count.
			/// </summary>
			int BottomLineLevel( Control cont, Control parent, int i, int curLevel )
				{
				IAutoLayoutControl childALC = (IAutoLayoutControl) cont;
				IAutoLayoutControl parentALC = (IAutoLayoutControl) parent;
				SplittableView sv = parent as SplittableView;

				if (sv == null)
					return curLevel + 1;

				if (sv.Style == AutoLayoutPanelStyle.Column)
					{
					// for the last control we have with style of horizontal the lines at the
					//  bottom comes from the parents bottom
					if ( sv.LastControl == childALC &&
						childALC.TestFlag( AutoLayoutControlFlags.AnchorBottom ) )
						return curLevel + 1;
					else
						return 0;
					}
				else
					{
					if ( childALC.TestFlag( AutoLayoutControlFlags.AnchorBottom ) )
						return curLevel + 1;
					else
						return curLevel;
					}
				}

			/// <summary>
			/// Adds a descriptor for the control and then, recursively, for its children, so the
			/// list is in preorder with parents before children. A control whose ShowControl is
			/// false is skipped with its whole subtree. Every visited control must implement
			/// IAutoLayoutControl or the cast throws.
			/// </summary>
			public void CreateControlDescs( Control cont,
											int leftLevel,
											int rightLevel,
											int topLevel,
											int bottomLevel,
											int level,
											ArrayList controlDescs)
				{
				IAutoLayoutControl childALC = (IAutoLayoutControl) cont;

				if (!childALC.ShowControl)
					return;

				ControlDesc cd = new ControlDesc( cont, mView, this,
					leftLevel, rightLevel,
					topLevel, bottomLevel,
					level );
				
				controlDescs.Add( cd );

				// In the call path from InitView the parameter and the field are the same list, so
				// this count marks where this control's descendants will start.
				int pos = mControlDescs.Count;

				bool isToolbar = cont is RowToolbar || cont is ColumnToolbar;

				// Recursion always enters SplittableViews, and enters toolbars only in Delete and
				// Move modes, so only then do toolbar buttons get their own descriptors.
				if (cont is SplittableView ||
					( isToolbar &&
					( CUIForm.Form.State == CUIState.Delete ||
					CUIForm.Form.State == CUIState.Move ) ) )
					{
					int i = 0;
					foreach (Control c in cont.Controls)
						{
						int cntLeftLevel = LeftLineLevel( c, cont, i, leftLevel);
						int cntRightLevel = RightLineLevel( c, cont, i, rightLevel);
						int cntTopLevel = TopLineLevel( c, cont, i, topLevel);
						int cntBottomLevel = BottomLineLevel( c, cont, i, bottomLevel);

						CreateControlDescs( c, cntLeftLevel, cntRightLevel,
							cntTopLevel, cntBottomLevel, level + 1,
							controlDescs);
						i++;
						}
					}

				// No descriptors were added after this one, so the control has no visible children
				// and counts as a leaf.
				if (controlDescs.Count == pos)
					cd.IsLeaf = true;
				}

			/// <summary>
			/// Makes one splitter for each adjacent pair in window order. Before the rubber control
			/// is reached, the pair is skipped when its first control has a fixed extent; from the
			/// rubber on, it is skipped when the second one does. Example: for order [a, r, b] with
			/// r as rubber, (a, r) depends on a and (r, b) depends on b. A view with no windows
			/// gives a loop bound of -1 and makes no splitters.
			/// </summary>
			private void CreateSplitterDescs( Control cont )
				{
				//we know that the splitters only live in SplittableView
				SplittableView sv = cont as SplittableView;
				if (sv == null)
					return;

				//get the index of the rubber control in sv.Controls
				int rubberIndex = sv.RubberIndex;
				bool searching = true;

				//make a splitter for control pair
				int[] order = sv.GetWindowOrder();
				for (int i=0; i<order.Length - 1; i++)
					{
					if (order[i] == rubberIndex)
						searching = false;

					Control cont1 = sv.Controls[order[i]];
					Control cont2 = sv.Controls[order[i + 1]];
					ACustomControlClassDesc cd1 = CustomControlsManager.GetClassDesc( cont1 );
					ACustomControlClassDesc cd2 = CustomControlsManager.GetClassDesc( cont2 );

					if (searching)
						{
						if (!FixedExtentContainer( sv, cd1, cont1 ))
							{
							SplitterDesc splitterDesc = new SplitterDesc(
								cont1, cd1,
								cont2, cd2,
								searching, mView );
							mSplitterDescs.Add( splitterDesc );
							}
						}
					else
						{
						if (!FixedExtentContainer( sv, cd2, cont2 ))
							{
							SplitterDesc splitterDesc = new SplitterDesc(
								cont1, cd1,
								cont2, cd2,
								searching, mView );
							mSplitterDescs.Add( splitterDesc );
							}
						}
					}

				//recursively check Containers on the left and add a splitters for them
				foreach ( Control ch in sv.Controls )
					{
					//for each controls that is a container do a recursive call
					CreateSplitterDescs( ch );
					}
				}
				
			/// <summary>
			/// Fills solid black; seen through the overlay's 0.3 opacity, this dims the view
			/// underneath.
			/// </summary>
			protected override void OnPaintBackground(PaintEventArgs pea)
				{
				Brush backBrush = new SolidBrush( BackColor );
				pea.Graphics.FillRectangle(backBrush, 0, 0, Width, Height);
				backBrush.Dispose();
				}

			protected override void OnPaint( PaintEventArgs pea )
				{
				base.OnPaint( pea );

				// Paints in list order, so children, which come later in preorder, draw over their
				// parents.
				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];
					cd.Paint( pea, mHitBorder, mDragging );
					}

				//draw splitters when requested
				if ( CUIForm.Form.State == CUIState.Adjust )
					{
					for (int i=0; i<mSplitterDescs.Count; i++)
						{
						SplitterDesc splitter = (SplitterDesc) mSplitterDescs[i];

						splitter.Paint( pea );
						}
					}
				}

			/// <summary>
			/// Hit tests on every move. While a splitter is dragged, it moves by the delta from the
			/// last event: a press at (100, 50) and a move to (104, 50) call MoveSplitter(4, 0),
			/// and the new point becomes the reference.
			/// </summary>
			protected override void OnMouseMove( MouseEventArgs mea )
				{
				HitTest( mea.X, mea.Y );

				//if dragging a splitter, move it
				if ( mDraggingSplitter != null )
					{
					mDraggingSplitter.MoveSplitter(
						mea.X - mMouseX, mea.Y - mMouseY );

					mMouseX = mea.X;
					mMouseY = mea.Y;
					}
				
				base.OnMouseMove( mea );
				}

			/// <summary>
			/// The press is hit-tested first so the mode actions below see the current flags.
			/// Adjust picks the first hit splitter, Delete removes at once, and Move starts a
			/// blocking drag.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs mea)
				{
				mDragging = true;
				mMouseX = mea.X;
				mMouseY = mea.Y;

				HitTest(mea.X, mea.Y);

				switch ( CUIForm.Form.State )
					{
					case CUIState.Adjust:
						mDraggingSplitter = null;
						for ( int i=0; i<mSplitterDescs.Count; i++ )
							{
							SplitterDesc splitter = (SplitterDesc) mSplitterDescs[i];
							if (splitter.Hit)
								{
								mDraggingSplitter = splitter;
								break;
								}
							}
						break;
					case CUIState.Delete:
						DeleteSelectedControl();
						break;
					case CUIState.Move:
						StartButtonMove();
						break;
					}

				base.OnMouseDown(mea);
				}

			protected override void OnMouseUp(MouseEventArgs mea)
				{
				// Split and Rubber act on release, after a final hit test at the release point.
				if (mDragging && CUIForm.Form.CUIState == CUIState.Split)
					{
					HitTest( mea.X, mea.Y );
					SplitWindow();
					}

				if (mDragging && CUIForm.Form.CUIState == CUIState.Rubber)
					{
					HitTest( mea.X, mea.Y );
					SetRubberWindow();
					}

				// A finished splitter drag rebuilds the descriptors so they match the new sizes.
				if ( mDraggingSplitter != null )
					InitView();

				mDragging = false;
				mDraggingSplitter = null;

				base.OnMouseUp(mea);
				}

			/// <summary>
			/// Updates every descriptor's hit flags and repaints only when a flag changed, except
			/// in Split mode, which always repaints. Returns whether any border is hit.
			/// </summary>
			private bool HitTest( int x, int y )
				{
				mHitBorder = false;
				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					//We have to do this as a tmp since HitTest has a side effect
					bool hitInside = cd.HitInside;
					bool hitBorder = cd.HitBorder;

					if ( cd.HitTest( x, y, mDragging ) )
						mHitBorder = true;

					if ( cd.HitInside != hitInside ||
						cd.HitBorder != hitBorder )
						Invalidate();
					}

				if ( CUIForm.Form.State == CUIState.Adjust )
					{
					for (int i=0; i<mSplitterDescs.Count; i++)
						{
						SplitterDesc splitter = (SplitterDesc) mSplitterDescs[i];

						bool tmp = splitter.Hit;
						splitter.HitTest( x, y, mDragging );
						if (splitter.Hit != tmp)
							Invalidate();
						}
					}

				if ( CUIForm.Form.State == CUIState.Split )
					Invalidate();

				return mHitBorder;
				}

			private void DeleteSelectedControl()
				{
				ControlDesc cdToDelete = null;

				// The last hit in preorder wins, which is the deepest control under the pointer.
				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					if (cd.HitInside)
						cdToDelete = cd;
					}

				if (cdToDelete != null)
					{
					cdToDelete.DeleteControl();
					CUIForm.Form.ReInit();
					}
				}

			/// <summary>
			/// A move is a copy drag followed by deletion: only when DragDropHandler records a
			/// successful drop onto a toolbar is the original button removed and the overlay
			/// rebuilt. A cancelled drag or a drop elsewhere leaves the original in place.
			/// </summary>
			private void StartButtonMove()
				{
				ControlDesc cdToMove = null;

				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					// Only the deepest hit leaf that is an ActionItemButton can be moved.
					if (cd.HitInside && cd.IsLeaf)
						cdToMove = cd;
					}

				if (cdToMove == null)
					return;

				ActionItemButton cont = cdToMove.Control as ActionItemButton;
				if (cont == null)
					return;

				AActionItem ai = cont.ActionItem;

				mDropSuccesful = false;
				this.DoDragDrop( new ActionContainer(ai), DragDropEffects.Copy );

				if (mDropSuccesful)
					{
					cdToMove.DeleteControl();
					CUIForm.Form.ReInit();
					}
				}

			private void SplitWindow()
				{
				ControlDesc controlToChange = null;

				// A border hit wins and stops at the first, outermost match in preorder; otherwise
				// the deepest descriptor hit inside is used.
				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					if (cd.HitBorder)
						{
						controlToChange = cd;
						break;
						}

					if (cd.HitInside)
						controlToChange = cd;
					}

				if (controlToChange == null)
					return;

				// The split may be redirected to the parent, depending on how the hit side lines
				// up with the parent's style.
				ControlDesc controlParentToSplit = MaybeSplitParent( controlToChange );

				if (controlParentToSplit != null)
					controlParentToSplit.Split( controlToChange );

				InitView();
				Invalidate();
				}

			/// <summary>
			/// Picks the target the same way SplitWindow does, then rebuilds the overlay.
			/// </summary>
			private void SetRubberWindow()
				{
				ControlDesc controlToSet = null;

				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					if (cd.HitBorder)
						{
						controlToSet = cd;
						break;
						}

					if (cd.HitInside)
						controlToSet = cd;
					}

				if (controlToSet == null)
					return;

				controlToSet.SetRubberWindow();

				InitView();
				Invalidate();
				}

			private ControlDesc MaybeSplitParent( ControlDesc windowToSplit )
				{
				Control cont = windowToSplit.Control.Parent;
				SplittableView sv = cont as SplittableView;

				// A control whose parent is not a SplittableView is split itself.
				if (sv == null)
					return windowToSplit;

				//there is the additional case where the parents splitter aligns with
				//the direction we want to split. We get around this by finding the
				//other child of the parent sv and make a new sv for it and replace
				//this controldesc with the new CUI
				if ( (windowToSplit.HitLeftOrRight &&
					sv.Style == AutoLayoutPanelStyle.Column) ||
					(!windowToSplit.HitLeftOrRight &&
					sv.Style == AutoLayoutPanelStyle.Row) )
					{
					ControlDesc parentToSplit = FindControlDesc(sv);

					if (parentToSplit == null)
						return windowToSplit;

					// The parent takes over the child's hit side so it splits in the same
					// direction the user chose.
					parentToSplit.HitLeftOrRight = windowToSplit.HitLeftOrRight;

					return parentToSplit;
					}

				return windowToSplit;
				}

			/// <summary>
			/// Linear search; returns null for a control with no descriptor, such as one hidden by
			/// ShowControl.
			/// </summary>
			ControlDesc FindControlDesc( Control cont )
				{
				//search the controlDescs for the given Control
				foreach ( ControlDesc cd in mControlDescs )
					{
					if ( cd.Control == cont)
						return cd;
					}

				return null;
				}

			/// <summary>
			/// Drop points arrive in screen coordinates; they are converted through the view, whose
			/// client coordinates equal the panel's. Controls from the palette are accepted
			/// anywhere, single actions only over a toolbar drop target, and action groups over any
			/// drop target.
			/// </summary>
			private void DragOverHandler(object sender, DragEventArgs e)
				{
				Point newPoint = new Point( e.X, e.Y );
				Point clientX = mView.PointToClient(newPoint);
				HitTest( clientX.X, clientX.Y );

				if (e.Data.GetDataPresent(typeof(ControlContainer)))
					e.Effect = DragDropEffects.Copy;
				else if (e.Data.GetDataPresent(typeof(ActionContainer)))
					{
					ControlDesc cd = DropWindow();
					if (cd != null)
						{
						if (cd.Control is RowToolbar || cd.Control is ColumnToolbar)
							e.Effect = DragDropEffects.Copy;
						}
					}
				else if ( e.Data.GetDataPresent( typeof(ActionGroupContainer) ) )
					{
					ControlDesc cd = DropWindow();
					if (cd != null)
						e.Effect = DragDropEffects.Copy;
					}
				else
					e.Effect = DragDropEffects.None;
				}

			/// <summary>
			/// Each branch acts only when DragOver set Copy. Only action drops set the success flag
			/// that StartButtonMove reads.
			/// </summary>
			private void DragDropHandler(object sender, DragEventArgs e)
				{
				Point newPoint = new Point( e.X, e.Y );
				Point clientX = mView.PointToClient(newPoint);
				HitTest( clientX.X, clientX.Y );

				if (e.Data.GetDataPresent(typeof(ControlContainer)))
					{
					if ( e.Effect == DragDropEffects.Copy )
						DropControl( e, (ControlContainer) e.Data.GetData(typeof(ControlContainer)) );
					}
				else if (e.Data.GetDataPresent(typeof(ActionContainer)))
					{
					ControlDesc cd = DropWindow();
					if (cd != null)
						{
						if (cd.Control is RowToolbar || cd.Control is ColumnToolbar)
							{
							if ( e.Effect == DragDropEffects.Copy )
								{
								DropAction( e, (ActionContainer) e.Data.GetData(typeof(ActionContainer)), cd );
								mDropSuccesful = true;
								}
							}
						}
					}
				else if ( e.Data.GetDataPresent( typeof(ActionGroupContainer) ) &&
					e.Effect == DragDropEffects.Copy )
					DropActionGroup( e, (ActionGroupContainer) e.Data.GetData(typeof(ActionGroupContainer)) );
				}

			/// <summary>
			/// Wraps the dropped group in a new Column or Row toolbar, chosen by the container's
			/// Column flag, registers it, and puts it in place of the drop target.
			/// </summary>
			private void DropActionGroup( DragEventArgs e, ActionGroupContainer ac )
				{
				ControlDesc cd = DropWindow();

				if (cd == null)
					return;

				SplittableView parent = (SplittableView) cd.Control.Parent;
				Control cont = null;
				ACustomControlClassDesc acccd = null;

				if ( ac.Column )
					{
					ColumnToolbar ctb = new ColumnToolbar();
					ctb.ActionGroup = ac.ActionGroup;

					acccd = ColumnToolbarClassDesc.msCD;
					cont = ctb;
					}
				else
					{
					RowToolbar rtb = new RowToolbar();
					rtb.ActionGroup = ac.ActionGroup;

					acccd = RowToolbarClassDesc.msCD;
					cont = rtb;
					}

				if (cont != null && acccd != null)
					{
					CustomControlsManager.RegisterInstance( cont, acccd );
					ReplaceControl( cont, acccd );
					}
				}

			private void DropAction( DragEventArgs e, ActionContainer ac, ControlDesc cd )
				{
				// The separator action ID is handled as a Separator control rather than a button.
				if (ac.ActionItem.ID == "Action.UI.Separator")
					{
					AddSeparator( e, cd );
					return;
					}

				Control cont;

				if (ac.ActionItem.ToggleStyle)
					{
					cont = new ActionItemToggle( ac.ActionItem.ID );
					}
				else
					{
					cont = new ActionItemButton( ac.ActionItem.ID );
					}

				AutoLayoutPanel tb = (AutoLayoutPanel) cd.Control;

				IAutoLayoutControl alc;

				// Column toolbars append with their default size. Row toolbars get an explicit
				// width: one column for an item with an icon, three without, and ten more for an
				// icon item with a menu button, or a base width of 22 under Windows colours.
				if ( tb.Style == AutoLayoutPanelStyle.Column )
					alc = tb.Append( cont );
				else
					{

					bool hasIcon = ac.ActionItem.IconFile != null;
					int colSpan = hasIcon ? 1 : 3;
					ActionItemButton aib = cont as ActionItemButton;
					int menuExtent = hasIcon && aib != null && aib.MenuButton ? 10 : 0;
					int width;

					if (UIColorManager.UseWindowsColors)
						width = 22;
					else
						width = UIInfo.ColumnWidth( colSpan ) + menuExtent;
					alc = tb.Append( cont, width + menuExtent );
					}

				// A found index moves the new control before the control under the drop point.
				// Only then is a ToolbarBase told and the main menu refreshed; with -1 the control
				// stays where Append put it.
				int insertionIndex = GetInsertionIndex( e, tb );
				if (insertionIndex != -1)
					{
					tb.Controls.SetChildIndex( (Control)alc,
						insertionIndex );

					ToolbarBase tbab = tb as ToolbarBase;
					if (tbab != null)
						{
						tbab.ButtonAdded( cont,	insertionIndex );
						App.UpdateMainMenu();
						}
					}

				tb.PerformLayout();
				}

			private void AddSeparator( DragEventArgs e, ControlDesc cd )
				{
				// The separator is 10 pixels across the toolbar's stacking axis and is registered
				// like any custom control.
				Separator sep = new Separator();
				CustomControlsManager.RegisterInstance( sep, SeparatorClassDesc.msCD );

				AutoLayoutPanel tb = (AutoLayoutPanel) cd.Control;

				IAutoLayoutControl alc;

				if ( tb.Style == AutoLayoutPanelStyle.Column)
					alc = tb.AddControlLeftRightTop( sep, 10 );
				else
					alc = tb.AddControlLeftTopBottom( sep, 10 );

				int insertionIndex = GetInsertionIndex( e, tb );
				if (insertionIndex != -1)
					{
					tb.Controls.SetChildIndex( (Control) alc, insertionIndex );
					}

				tb.PerformLayout();
				}

			/// <summary>
			/// Returns the first child whose far edge along the toolbar's axis lies beyond the drop
			/// point. Example: in a Row toolbar with buttons spanning x 0–22 and 22–44, a drop at x
			/// = 30 fails the first test (30 &lt; 22) and passes the second (30 &lt; 44), giving 1.
			/// It returns -1 past the last child.
			/// </summary>
			private int GetInsertionIndex( DragEventArgs e, AutoLayoutPanel panel )
				{
				Point newPoint = new Point( e.X, e.Y );
				Point clientPoint = panel.PointToClient(newPoint);

				for ( int i=0; i<panel.Controls.Count; i++ )
					{
					Control cont = panel.Controls[i];

					if (panel.Style == AutoLayoutPanelStyle.Row)
						{
						if ( clientPoint.X < cont.Location.X + cont.Size.Width )
							return i;
						}
					else
						{
						if ( clientPoint.Y < cont.Location.Y + cont.Size.Height )
							return i;
						}
					}

				return -1;
				}

			private void DropControl( DragEventArgs e, ControlContainer dc )
				{
				// The dropped descriptor builds the new control, which is registered before it
				// replaces the drop target.
				Control cont = dc.CD.GetCustomControl();

				CustomControlsManager.RegisterInstance( cont, dc.CD );

				ReplaceControl( cont, dc.CD );
				}

			/// <summary>
			/// Uses the flags from the latest hit test. Populate returns the first hit leaf, Move
			/// the first hit toolbar, and every other mode null.
			/// </summary>
			private ControlDesc DropWindow()
				{
				for (int i=0; i<mControlDescs.Count; i++)
					{
					ControlDesc cd = (ControlDesc) mControlDescs[i];

					if ( CUIForm.Form.State == CUIState.Populate &&
						cd.HitInside && cd.IsLeaf )
						{
						return cd;
						}
					else if ( CUIForm.Form.State == CUIState.Move &&
						cd.HitInside )
						{
						if (cd.Control is RowToolbar || cd.Control is ColumnToolbar)
							{
							return cd;
							}
						}
					}

				return null;
				}

			void ReplaceControl( Control cont, ACustomControlClassDesc cccd )
				{
				// Re-resolves the target from the latest hit test and does nothing when there is
				// none.
				ControlDesc droppedCD = DropWindow();

				if ( droppedCD != null )
					ReplaceControl( droppedCD, cont, cccd );
				}

			/// <summary>
			/// Only adds the five flags that the source has; flags already set on the destination
			/// are left as they are.
			/// </summary>
			void CopyFlags( IAutoLayoutControl src, IAutoLayoutControl alcDest )
				{
				if (src.TestFlag( AutoLayoutControlFlags.AnchorLeft ) )
					alcDest.SetFlag( AutoLayoutControlFlags.AnchorLeft );
				if (src.TestFlag( AutoLayoutControlFlags.AnchorRight ) )
					alcDest.SetFlag( AutoLayoutControlFlags.AnchorRight );
				if (src.TestFlag( AutoLayoutControlFlags.AnchorTop ) )
					alcDest.SetFlag( AutoLayoutControlFlags.AnchorTop );
				if (src.TestFlag( AutoLayoutControlFlags.AnchorBottom ) )
					alcDest.SetFlag( AutoLayoutControlFlags.AnchorBottom );
				if (src.TestFlag( AutoLayoutControlFlags.DontShow ) )
					alcDest.SetFlag( AutoLayoutControlFlags.DontShow );
				}

			/// <summary>
			/// Controls that lack IAutoLayoutControl are wrapped in a container. Ones that provide
			/// a toolbar are hosted in a new ViewFrame for their class.
			/// </summary>
			IAutoLayoutControl GetDroppedControl( Control cont, ACustomControlClassDesc cd )
				{
				IAutoLayoutControl droppedControl = cont as IAutoLayoutControl;

				if (droppedControl == null)
					droppedControl = new AutoLayoutControlContainer( cont );

				if (droppedControl is ICustomControlToolbarProvider)
					{
					ViewFrame vf = new ViewFrame( cd, true, false );
					vf.ChangeView( cd, cont );
					droppedControl = vf;
					}
				return droppedControl;
				}

			/// <summary>
			/// Swaps the target for the new control at the same child index, copying its flags,
			/// size hint and location hint, with layout suspended until the end. Only children of a
			/// SplittableView can be replaced.
			/// </summary>
			void ReplaceControl( ControlDesc cd, Control cont, ACustomControlClassDesc cccd )
				{
				if ( !(cd.Control.Parent is SplittableView) )
					return;

				SplittableView splitParent = (SplittableView) cd.Control.Parent;

				//find the index of the control to be replaced
				int controlToChange = GetControlIndex( splitParent, cd.Control );
				if ( controlToChange == -1 )
					return;

				//suspend all layout until the end
				splitParent.SuspendLayout();

				#region replace the single child control of the splittable view
				IAutoLayoutControl droppedControl = GetDroppedControl( cont, cccd );

				IAutoLayoutControl controlToReplace = cd.Control as IAutoLayoutControl;

				CopyFlags( controlToReplace, droppedControl );

				droppedControl.SizeHint = controlToReplace.SizeHint;
				droppedControl.LocationHint = controlToReplace.LocationHint;

				splitParent.Controls.Remove( cd.Control );
				splitParent.Controls.Add( (Control) droppedControl );
				splitParent.Controls.SetChildIndex( (Control) droppedControl, controlToChange );
				DesktopManager.ActivateDesktop( (Control) droppedControl );
				#endregion

				#region setup the rubber for the StaticControlsCreation mode
				// When the new class needs a fixed creation height and its parent is Column-style,
				// the largest other sibling becomes rubber and the new control takes the class
				// height. Under a Row-style parent inside a Column-style grandparent, the parent
				// itself takes that height instead. Widths follow the same rule with the styles
				// swapped.
				System.Drawing.Size currentHint = controlToReplace.SizeHint;
				if (cccd.FixedCreationHeight &&
					currentHint.Height != cccd.Height &&
					splitParent.Style == AutoLayoutPanelStyle.Column)
					{
					SetLargestToRubber( splitParent, (Control)droppedControl, false );
					droppedControl.SizeHintHeight = cccd.Height;
					}
				else if (cccd.FixedCreationHeight &&
					splitParent.Style == AutoLayoutPanelStyle.Row)
					{
					SplittableView parent = splitParent.Parent as SplittableView;

					if (parent != null && parent.Style == AutoLayoutPanelStyle.Column)
						{
						SetLargestToRubber( parent, splitParent, false );
						splitParent.SizeHintHeight = cccd.Height;
						parent.PerformLayout();
						}
					}

				if (cccd.FixedCreationWidth &&
					controlToReplace.SizeHint.Width != cccd.Width &&
					splitParent.Style == AutoLayoutPanelStyle.Row)
					{
					SetLargestToRubber( splitParent, (Control)droppedControl, false );
					droppedControl.SizeHintWidth = cccd.Width;
					}
				else if (cccd.FixedCreationWidth &&
					splitParent.Style == AutoLayoutPanelStyle.Column)
					{
					SplittableView parent = splitParent.Parent as SplittableView;

					if (parent != null && parent.Style == AutoLayoutPanelStyle.Row)
						{
						SetLargestToRubber( parent, splitParent, false );
						splitParent.SizeHintWidth = cccd.Width;
						parent.PerformLayout();
						}
					}
				#endregion

				splitParent.ResumeLayout();

				// Rebuilds the descriptors so the overlay shows the new control.
				InitView();
				}

			/// <summary>
			/// A control counts as fixed along the view's axis if its own class is fixed. A nested
			/// SplittableView also counts when any direct child is fixed along the outer view's
			/// axis.
			/// </summary>
			static bool FixedExtentContainer( SplittableView sv,
												 ACustomControlClassDesc cd,
												 Control cont )
				{
				//align specific so we can have aligned view frames in non aligned containers
				//and vice-versa
				if (FixedExtent( sv, cd, cont ))
					return true;

				if (cd != SplittableViewClassDesc.msCD)
					return false;

				//base decision for containers is withing the sv
				foreach ( Control ch in cont.Controls )
					{
					ACustomControlClassDesc chcd = CustomControlsManager.GetClassDesc( ch );

					if ( FixedExtent( sv, chcd, ch ) )
						return true;
					}

				return false;
				}

			/// <summary>
			/// A ViewFrame is judged by the class it hosts. Row-style views test width, and all
			/// others test height.
			/// </summary>
			static bool FixedExtent( SplittableView sv,
				ACustomControlClassDesc cd,
				Control cont )
				{
				ViewFrame vf = cont as ViewFrame;
				if (vf != null)
					cd = vf.ClassDesc;

				if ( sv.Style == AutoLayoutPanelStyle.Row )
					return cd.FixedWidth;

				return cd.FixedHeight;
				}

			static bool FixedCreationExtent( SplittableView sv,
				ACustomControlClassDesc cd,
				Control cont )
				{
				ViewFrame vf = cont as ViewFrame;
				if (vf != null)
					cd = vf.ClassDesc;

				if ( sv.Style == AutoLayoutPanelStyle.Row )
					return cd.FixedCreationWidth;

				return cd.FixedCreationHeight;
				}

			/// <summary>
			/// Makes the largest sibling by extent the rubber control, skipping the excluded
			/// control and, unless forced, any with a fixed or fixed-creation extent. The strict
			/// comparison keeps the earliest in window order on ties, so extents 120, 300, 300 pick
			/// the first 300. If no candidate has a positive extent, the rubber is left unchanged.
			/// </summary>
			internal static void SetLargestToRubber( SplittableView sv,
				Control splitter, bool force )
				{
				int[] order = sv.GetWindowOrder();
				int largestExtent = 0;
				int largestIndex = -1;
				for (int i=0; i<order.Length; i++)
					{
					Control cont = sv.Controls[order[i]];

					//track the largest so we can set it as rubber
					if (cont == splitter)
						continue;

					//don't set controls that have a fixed creation extent to be rubber
					ACustomControlClassDesc cd = CustomControlsManager.GetClassDesc( cont );
					if (cd != null && !force)
						{
						if ( FixedExtent( sv, cd, cont ) ||
							FixedCreationExtent( sv, cd, cont ) )
							continue;
						}

					int extent = sv.GetExtent( cont );

					if ( extent > largestExtent)
						{
						largestIndex = order[i];
						largestExtent = extent;
						}
					}

				if (largestIndex == -1)
					return;

				sv.SetRubberControl( (IAutoLayoutControl)sv.Controls[largestIndex] );
				}

			/// <summary>
			/// Index in Controls, which is the order SetChildIndex uses; -1 when the control is not
			/// a child.
			/// </summary>
			private int GetControlIndex( SplittableView sv, Control cont )
				{
				for ( int i = 0; i < sv.Controls.Count; i++)
					{
					if ( sv.Controls[i] == cont )
						return i;
					}

				return -1;
				}

			private void DragLeaveHandler( object sender, EventArgs e)
				{
				}

			/// <summary>
			/// Reports whether the latest hit test left the pointer inside any leaf.
			/// </summary>
			public bool LeafHit()
				{
				foreach ( ControlDesc cd in mControlDescs )
					{
					if ( cd.IsLeaf && cd.HitInside )
						return true;
					}

				return false;
				}
			}
		}
	}

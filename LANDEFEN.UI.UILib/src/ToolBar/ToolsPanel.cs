using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using LANDEFEN;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ToolBar;
using LANDEFEN.CoreApi;
using LANDEFEN.ToolAPI;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib.ToolBar
{
	//-----------------------------------------------------------------------
	// ToolsPanel : Panel
	//-----------------------------------------------------------------------
	public class ToolsPanel : Panel, IFlyoutOwner, IToolsPanel
	{
		#region DrawingParameters
		const int kGroupMargin = 4;
		const int kSmallToolIconWidth = 24;
		const int kSmallToolIconHeight = 24;
		const int kRoundRadius = 1;
		const int kIconBoundInflationX = 2;
		const int kIconBoundInflationY = 2;
		const int kArrowTabHeight = 14;
		const int kArrowTabWith = 28;
		#endregion

		#region Tools groups
		List<ATool>[] mToolsGroup;
		List<ATool> mTools = new List<ATool>();
		List<Rectangle> mToolsBound = new List<Rectangle>();
		List<ToolBarToolInfo> mToolInfoList = new List<ToolBarToolInfo>();
		#endregion

		#region Event handlings
		private Timer mTimer;
		private int mHoveredIndex = -1;
		private V12ToolTip mTip = null;
		private int mTipX = -1;
		private int mTipY = -1;
		#endregion

		#region Drawing fields
		private Pen mLinePenFormer;
		private Pen mLinePenBack;
		private Pen mBackPen;
		private Pen mSelectedBorderPen;
		private ColorBlend mColorBlend;
		private LinearGradientBrush mBackgroundBrush;
		private ColorBlend mActiveToolColorBlend;
		private Pen mInternalBorderPen;
		#endregion

		#region Flyout fields
		private FlyoutPanelBinder mBinder;
		private ToolOptionsFlyoutPanel mFlyoutPanel;
		#endregion

		//---------------------------------------------
		public ToolsPanel()
		{
			// Draw itself!
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			mLinePenFormer = new Pen(Color.FromArgb(227, 227, 230));
			mLinePenBack = new Pen(Color.FromArgb(249, 249, 250));
			mBackPen = new Pen(Color.FromArgb(175, 176, 188));
			mSelectedBorderPen = new Pen(Color.FromArgb(155, 200, 235));
			mInternalBorderPen = new Pen(Color.White);

			mColorBlend = new ColorBlend();
			mColorBlend.Colors = new[] { 
				Color.FromArgb(236, 236, 238),
				Color.FromArgb(245, 245, 247),
				Color.FromArgb(225, 225, 227),
				Color.FromArgb(242, 242, 244)
			};
			mColorBlend.Positions = new[] {0.0f, 0.4f, 0.5f, 1.0f};
			// The gradient spans y 0..26 in panel coordinates. It serves every group because all
			// groups start at y=0, and the 0.5 stop splits it at y=13.
			mBackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, 26), Color.White, Color.White);
			mBackgroundBrush.InterpolationColors = mColorBlend;

			mActiveToolColorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;

			// FillTools must run before CreateToolsBound, which walks mToolsGroup.
			FillTools();
			CreateToolsBound();
			InitializeFlyout();

            Core.RegisterService(typeof(IToolsPanel), this);
            // Active-tool changes made anywhere repaint the highlight, not only clicks in this
            // panel.
            ATool.ActiveToolChanged += ActivateTool;
		}

        void ActivateTool(object sender, ActiveToolChangedEventArgs e)
        {
           UpdateTool();
        }

		void UpdateTool()
		{
			Invalidate();
		}

		//----------------------------------------------
		// fill tools
		//----------------------------------------------
		void FillTools()
		{
			// We need the total number of groups
			// The minimum group number is one
			int needSeperatorCount = 1;

			// Separators are counted before sorting, and the last-tool check runs after it. Only
			// the number of separator tools matters here.
			foreach (AToolClassDesc cd in ATool.ToolClasssDescriptors)
			
			if ( !cd.NotYetImplemented )
			{// Should be hidden
				ATool tool;
				tool = cd.GetTool();
				mTools.Add(tool);
				if (tool.NeedSeperator)
				{// A signal for create a new group
					needSeperatorCount++;
				}
			}
			// The sort must happen before grouping and before CreateToolsBound. mTools,
			// mToolsBound and mToolInfoList share one index order.
			SortTools();
			if (mTools.Count > 0 && mTools[mTools.Count - 1].NeedSeperator)
			{// The last tool closes the last group by itself
				needSeperatorCount--;
			}

			// Worked example: tools A, B(sep), C, D(sep) count 1 + 2 = 3. The last tool ends its
			// own group, so 2 groups remain: [A,B] and [C,D].
			mToolsGroup = new List<ATool>[needSeperatorCount];
			
			{// Process all tools and classify them to the right groups
				int needSeperatorCounter = 0;
				{// A temporary container for a group
					List<ATool> currentGroup = new List<ATool>();
					foreach (ATool tool in mTools)
					{// Each tool will be pushed into a temporary container ( a group )
						currentGroup.Add(tool);
						// A tool with NeedSeperator ends the group it belongs to, so the separator
						// falls after it. The last tool always ends the final group.
						if (tool.NeedSeperator || mTools.Count - 1 == mTools.IndexOf(tool))
						{// If it is the last tool, or it is followed by a NeedSeperator tool
							// Copy all current group to the array
							mToolsGroup[needSeperatorCounter] = currentGroup;
							needSeperatorCounter++;

							// Create a new temporary container
							currentGroup = new List<ATool>();
						}
					}
				}
			}
		}

		//----------------------------------------------
		// sort tools
		//----------------------------------------------
		void SortTools()
		{// Sort mTools against their UIPriority
			mTools.Sort(new ToolComparer());
		}

		class ToolComparer : Comparer<ATool>
		{
			public override int Compare(ATool x, ATool y)
			{
				return x.UIPriority - y.UIPriority;
			}
		}

		//----------------------------------------------
		// Create tools' boundary
		//----------------------------------------------
		void CreateToolsBound()
		{
			// All buttons have the same size
			// 28 stands for the width with a margin
			// 27 stands for the width with none margin, but with a line sepreator
			Size rcSize = new Size(kArrowTabWith, kArrowTabWith);
			
			// We need a group margin, a tool maring, a line bound for each group
			Point lastGroupLastPt = new Point(0, 0);
			foreach (List<ATool> group in mToolsGroup)
			{// Each group
				// Example: two groups of two tools put buttons at X = 4, 31, 62 and 89. The panel
				// width is then 116 + 1 + 4 = 121.
				lastGroupLastPt.X += kGroupMargin;
				foreach (ATool tool in group)
				{
					// Bounds are added in group order, which equals mTools order. mToolsBound[i]
					// therefore belongs to mTools[i], and the drawing and hit-test code index them
					// in parallel.
					mToolsBound.Add(new Rectangle(lastGroupLastPt, rcSize));
					mToolInfoList.Add(new ToolBarToolInfo(new Rectangle(lastGroupLastPt, rcSize), tool));
					// The step is 27, not 28, so adjacent buttons share one border column.
					lastGroupLastPt.X += kArrowTabWith - 1;
				}
			}
			// Update panel size
			Size = new Size(lastGroupLastPt.X + 1 + kGroupMargin, 29);
		}

		//----------------------------------------------
		// OnPaint
		//----------------------------------------------
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// The background and active highlight are painted first, so the icons are drawn over
			// them.
			DrawBackgroud(e);
			DrawIcons(e);
		}

		//----------------------------------------------
		// Draw all icons
		//----------------------------------------------
		void DrawIcons(PaintEventArgs e)
		{
			int counter = 0;
			foreach (Rectangle boundingRectangle in mToolsBound)
			{
				// Deflating by 2 on each side turns the 28-pixel bound into the 24x24 small icon
				// size.
				Rectangle iconRectangle = Rectangle.Inflate(boundingRectangle, -kIconBoundInflationX, -kIconBoundInflationY);
				V12Icon toolIcon = mTools[counter].SmallIcon;
				Bitmap iconBitmap = toolIcon.Bitmap;

				// Maybe we need a double buffer for drawing :Z
				// Not needed because of its size
				e.Graphics.DrawImage(iconBitmap, iconRectangle, new Rectangle(0, 0, iconBitmap.Width, iconBitmap.Height), GraphicsUnit.Pixel);
				counter++;
			}
		}

		//----------------------------------------------
		// Draw background
		//----------------------------------------------
		void DrawBackgroud(PaintEventArgs e)
		{
			foreach (List<ATool> group in mToolsGroup)
			{
				// The group box spans n * 27 + 1 pixels, which is the shared-border step plus one
				// closing column. For two tools that is 55.
				int groupCount = group.Count;
				// So, well, we need a total width, total height and some offset
				// Total width
				int totalWidth = groupCount * (kArrowTabWith-1) + 1;
				
				// Total height
				int totalHeight = kArrowTabWith; // We do not need margin area in group

				// First toolbound

				Rectangle firstToolbound = mToolsBound[mTools.IndexOf(group[0])];
				Point groupFirstPixelLeftUpperCorner = firstToolbound.Location;
				Rectangle groupBound = new Rectangle(groupFirstPixelLeftUpperCorner, new Size(totalWidth, totalHeight));

				// Outer box
				GraphicsPath path = GraphicsHelper.CreateRoundRectangle(groupBound, kRoundRadius);
				// -Outer fill
				e.Graphics.FillPath(mBackgroundBrush, path);
				// -Inner white border
				groupBound.Inflate(-1, -1);
				e.Graphics.DrawRectangle(mInternalBorderPen, groupBound);
				// -Outer gray border
				e.Graphics.DrawPath(mBackPen, path);
				path.Dispose();

				// Only draw when there is more than one tool in a group
				if (groupCount > 1)
				{
					// Draw the splitting line
					for (int counter = 1; counter < groupCount; counter++)
					{
						groupFirstPixelLeftUpperCorner = mToolsBound[mTools.IndexOf(group[counter])].Location;
						groupFirstPixelLeftUpperCorner.Offset(0, 1);
						// The divider runs from y=1 to y=27, that is 1 + 2*2 + 24 - 2, inside the
						// 28-pixel button.
						Point groupLastPixelLeftUpperCorner = new Point(groupFirstPixelLeftUpperCorner.X, groupFirstPixelLeftUpperCorner.Y + 2 * kIconBoundInflationY + kSmallToolIconHeight - 2);
						// Front Pen
						e.Graphics.DrawLine(mLinePenFormer, groupFirstPixelLeftUpperCorner, groupLastPixelLeftUpperCorner);

						// A second, lighter line one pixel to the right gives the two-tone
						// divider.
						groupFirstPixelLeftUpperCorner.Offset(1, 0);
						groupLastPixelLeftUpperCorner.Offset(1, 0);
						// Back Pen
						e.Graphics.DrawLine(mLinePenBack, groupFirstPixelLeftUpperCorner, groupLastPixelLeftUpperCorner);
					}
				}

				// Active tool group indicator
				int activeToolIndex = mTools.IndexOf(ATool.ActiveTool);
				if (activeToolIndex != -1)
				{
					Rectangle bound = mToolsBound[activeToolIndex];
					Point originUL = bound.Location;
					// The highlight is inset one pixel top and bottom, giving 26 of the 28 pixels,
					// so it stays inside the group border.
					Rectangle boradRect = new Rectangle(originUL.X, bound.Location.Y + 1, bound.Width, bound.Height -2 );
					LinearGradientBrush activebrush = new LinearGradientBrush(boradRect, Color.White, Color.White , 90);
					activebrush.InterpolationColors = mActiveToolColorBlend;
					GraphicsPath borderPath = GraphicsHelper.CreateRoundRectangle(boradRect, kRoundRadius);
					e.Graphics.FillPath(activebrush, borderPath);//活动工具背景色
					e.Graphics.DrawPath(mSelectedBorderPen, borderPath);
					borderPath.Dispose();
					activebrush.Dispose();

				}
			}
		}

		//----------------------------------------------
		// Mouse click response 
		//----------------------------------------------
		protected override void OnMouseClick(MouseEventArgs e)
		{
			int index = HitToolIcon(new Point(e.X, e.Y));
			if (index == -1)
			{
				return;
			}
			ATool hitTool = mTools[index];
			// The waypoint is recorded before the tool becomes active.
			RecordCIPInfo(hitTool);
			ATool.ActiveTool = hitTool;
			if (Focused == false)
            {
				// Calling Focus() will perform an additional draw operation, which we don't need.  So we check to make
				// sure the panel doesn't already have focus first.
                Focus();
            }
			Invalidate();
			base.OnMouseClick(e);
		}
		private static void RecordCIPInfo(ATool tool)
		{
			if (Core.CIPManager.CIPActive)
			{
				ActionProviderClassDesc desc = (ActionProviderClassDesc)tool.ClassDesc;
				Core.CIPManager.RegisterWaypoint("WMenuItem", "SMenuItem", "AMenuItem::MenuID", desc.ActionID);// as an enum
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// We do not process any command key in this control, in fact, we are not able to process any key sent to this control

			// but passes them on to the form: Mono's main menu reads its keys (Escape, arrows, Enter) there.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// No key is treated as an input key, so every key goes through command and dialog key
			// processing.
			return false;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			//taking care of escape key
			//maintaining base behavior for other keys.
			if (keyData == Keys.Escape)
			{
				// Escape is reported as unhandled without passing it to the base dialog-key
				// handling. Other keys keep the base behavior.
				return false;
			}
			return base.ProcessDialogKey(keyData);
		}

		#region Mouse event delegates
		private Point mLastCursorPosition;
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Move events can arrive without the cursor moving. Ignoring them keeps the pending
			// tooltip timer from being restarted.
			if (mLastCursorPosition == Cursor.Position)
			{
				return;
			}
			mLastCursorPosition = Cursor.Position;
			// Cancel any timer
			if (mTimer != null)
			{
				// Stop or Destroy timer? either will be OK
				mTimer.Stop();
				mTimer = null;
			}

			int result = HitToolIcon(new Point(e.X, e.Y));
			mHoveredIndex = result;
			if (result != -1)
			{
				// Now, set up an timer
				Point screenPt = PointToScreen(new Point(e.X, e.Y));
				// Hovering at the same screen point while the tip is still shown leaves it alone
				// instead of re-arming the timer.
				if (screenPt.X == mTipX && screenPt.Y == mTipY && mTip != null && mTip.Active)
				{
					return;
				}
				if (mTip != null)
				{
					mTip.Hide();	// To allow an immediate update
					mTip.Active = false;
				}
				mTipY = screenPt.Y;
				mTipX = screenPt.X;
				mTimer = new Timer();
                mTimer.Interval = V12ToolTip.StandardDelay;
				mTimer.Tick += new EventHandler(ToolTipTimerHandler);
				// The hovered index travels with the timer, so the tip shows the tool where the
				// hover began.
				mTimer.Tag = result;
				mTimer.Start();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Clear timer
			if (mTimer != null)
			{
				mTimer.Stop();
				mTimer = null;
			}
			// Clear tip
			if (mTip != null)
			{
				mTip.Hide();
				mTip.Active = false;
			}
			mHoveredIndex = -1;

			Invalidate();

			base.OnMouseLeave(e);
		}
		#endregion

		#region Tools' hit test
		private int HitToolIcon(Point p)
		{
			// Until CreateToolsBound has filled the bounds, no point hits a tool.
			if (mToolsBound == null || mToolsBound.Count != mTools.Count)
			{
				return -1;
			}
			for (int counter = 0; counter < mTools.Count; counter++)
			{
				if (mToolsBound[counter].Contains(p))
				{
					return counter;
				}
			}
			return -1;
		}
		#endregion

		#region Tool tip handling

		void ToolTipTimerHandler(Object sender, EventArgs e)
		{
			mTimer.Stop();
			ShowTooltip((int)mTimer.Tag);
			mTimer = null;
		}
		// Here is the delegate of showing a tip
		void ShowTooltip(int index)
		{
			// First we get tools
			ATool tool = mTools[index];
			
			// Then we create tool classdesc by the tool
			AToolClassDesc classDesc = (AToolClassDesc)tool.ClassDesc;
			
			mTip = new V12ToolTip();
			string tipString = classDesc.ActionDescriptionToolTip;
			string shortcutString = KeyboardManager.GetActionShortcutString(Core.ActionManager[((ActionProviderClassDesc)classDesc).ActionID]);
			if (!string.IsNullOrEmpty(shortcutString))
			{
				tipString = string.Format(StringTable.ToolTipFormatString, tipString, shortcutString);
			}
			mTip.Show(tipString, 4000);
		}
		#endregion

		#region Flyout UI implmentation
		public Control GetOwnerControl()
		{
			return this;
		}

		public ToolInfo QueryTool(MouseEventArgs e)
		{
			int index = HitToolIcon(e.Location);
			if (index != -1)
			{
				// Only tools with an options UI get a flyout. Returning null means no flyout for
				// this point.
				if (mTools[index].OptionsUI != null)
				{
					return mToolInfoList[index];
				}
			}
			return null;
		}

		public void FillFlyout(ToolInfo tool, IFlyoutWindow flyoutContainer)
		{
			if (tool is ToolBarToolInfo)
			{
				ToolOptionsFlyoutPanel panel = flyoutContainer as ToolOptionsFlyoutPanel;
				panel.Tool = (ATool)((ToolBarToolInfo)tool).Tool;
				// Each fill resets the flyout to the collapsed tab, even when it reopens for the
				// same tool.
				panel.State = ToolOptionsFlyoutPanel.ViewState.Tab;
			}
		}

		public FlyoutPanelAnchorStyle GetFlyoutAnchorStyle(ToolInfo info)
		{
			FlyoutPanelAnchorStyle style = new FlyoutPanelAnchorStyle();
			// The anchor is the bottom-left corner of the tool button in screen coordinates, so
			// the flyout opens below and to the right of it.
			style.AnchorPoint = PointToScreen(new Point(info.ToolBounds.Location.X, info.ToolBounds.Location.Y + kArrowTabWith));
			style.AnchorDirection = AnchorDirection.SouthEast;
			return style;
		}

		private void InitializeFlyout()
		{
			mFlyoutPanel = new ToolOptionsFlyoutPanel(this);
			mFlyoutPanel.MinimumHeight = kArrowTabHeight;
			// The arrow tab is as wide as a tool button.
			mFlyoutPanel.ArrowTabSize = new Size(kArrowTabWith, kArrowTabHeight);
			mFlyoutPanel.Activated += FlyoutPanelActivated;
			mBinder = new FlyoutPanelBinder(this, mFlyoutPanel);
		}

		void FlyoutPanelActivated(object sender, EventArgs e)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += activateTool_Tick;
			ToolOptionsFlyoutPanel panel = sender as ToolOptionsFlyoutPanel;
			// The tool is captured at activation time. After the 200 ms delay, that tool becomes
			// active even if the panel has moved on.
			timer.Tag = panel.Tool;
			timer.Start();
		}

		void activateTool_Tick(object sender, EventArgs e)
		{
			Timer timer = (Timer)sender;
			timer.Stop();
			ATool tool = (ATool)timer.Tag;
			ATool.ActiveTool = tool;
		}
		#endregion

		#region Disposing code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((mFlyoutPanel != null) && (mFlyoutPanel.IsDisposed == false))
				{
					mFlyoutPanel.Dispose();
				}
				if (mBinder != null)
				{
					mBinder.Dispose();
				}

				if (mLinePenBack != null)
				{
					mLinePenBack.Dispose();
				}
				if (mLinePenFormer != null)
				{
					mLinePenFormer.Dispose();
				}
				if (mBackPen != null)
				{
					mBackPen.Dispose();
				}
				if (mSelectedBorderPen != null)
				{
					mSelectedBorderPen.Dispose();
				}
				if (mBackgroundBrush != null)
				{
					mBackgroundBrush.Dispose();
				}
				if (mInternalBorderPen != null)
				{
					mInternalBorderPen.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		
		#region Hide ToolsPanel's option UI
		/// <summary>
		/// When the Modal Dialog is triggered by ToolsPanel's option, the Flyoutpanel has to be hidden
		/// </summary>
		public void HideOptionsUI()
		{
			if (mFlyoutPanel != null && mFlyoutPanel.Visible)
			{
				mFlyoutPanel.HideFlyout();
			}
		}
		#endregion
		
		#region ToolBarToolInfo
		public class ToolBarToolInfo : ToolInfo
		{
			private IClassDescProvider mTool;

			public IClassDescProvider Tool
			{
				get { return mTool; }
				set { mTool = value; }
			}

			public ToolBarToolInfo(Rectangle bound, IClassDescProvider tool) : base (bound)
			{
				mTool = tool;
			}
		}
		#endregion
		
		#region ToolOptionsFlyoutPanel
		[FloatingWindow(true)]
		public class ToolOptionsFlyoutPanel : FlyoutPanel
		{
			private const int mDelayInterval = 200;

			#region Constants
			private const int kRadius = 2;
			private const int kHorizontalMargin = 10;
			private const int kVerticalMargin = 10;
			private const int kVerticalSpace = 7;
			#endregion

			#region Fields
			private TitlePanel mTitle;
			private TabPanel mTab;
			private Control mOptionsUI;
			private ContainerPanel mPanel;
			private ViewState mState;
			private ATool mTool;
			private Timer mDelayTimer;
			private bool mCanHide;
			#endregion

			#region Properties
			public IClassDescProvider Tool
			{
				get { return mTool; }
				set
				{
					if (value is ATool)
					{
						if (value != mTool)
						{
							mTool = value as ATool;
						}
						// The options UI is re-read even for the same tool. Its transparent back
						// lets the container gradient show through.
						mOptionsUI = mTool.OptionsUI;
						mOptionsUI.BackColor = Color.Transparent;
					}
				}
			}

			public Size ArrowTabSize
			{
				get { return mTab.Size; }
				set
				{
					if (mTab.Size != value)
					{
						// Content is detached before the tab is resized, then reassigned by
						// DoUpdateState.
						Content = null;
						mTab.Size = value;
						DoUpdateState();
					}
				}
			}
			public ViewState State
			{
				get { return mState; }
				set
				{
					if (value != mState)
					{
						mState = value;
						DoUpdateState();
						// The tab's highlight follows the state, so it is dark only while the
						// options are open.
						mTab.ShowOptions = mState == ViewState.Options;
					}
				}
			}
			#endregion

			#region Methods
			private void DoUpdateState()
			{
				// Content is cleared first, so switching state never leaves the previous content
				// attached.
				Content = null;
				if (mState == ViewState.Tab)
				{
					Content = mTab;
				}
				if (mState == ViewState.Options)
				{
					//we need to do this to avoid painting while adding the options panel to container panel
					//this causes part of the container panel to be not drawn while measuring the size of the container panel
					mPanel.SuspendLayout();
					mPanel.Controls.Clear();

					mTitle.Location = new Point(kRadius, mTab.Height + kVerticalMargin);
					// Setting the width re-wraps the title text. ToolName and ShortcutName are set
					// after it, so mTitle.Height is final by the time the options location is
					// computed.
					mTitle.Width = mOptionsUI.Width;
					AToolClassDesc desc = (AToolClassDesc)(mTool.ClassDesc);
					mTitle.ToolName = desc.ActionDescription;
					string shortcutString = KeyboardManager.GetActionShortcutString(Core.ActionManager[((ActionProviderClassDesc)desc).ActionID]);
					if (!string.IsNullOrEmpty(shortcutString))
					{
						mTitle.ShortcutName = string.Format(StringTable.ToolShortcutNameFormatString, shortcutString);
					}
					else
					{
						mTitle.ShortcutName = string.Empty;
					}

					mOptionsUI.Location = new Point(1, kVerticalMargin + kVerticalSpace + mTitle.Height + mTab.Height);
					// The first control added sits on top in z-order, so the options UI is above
					// the tab and title.
					mPanel.Controls.Add(mOptionsUI);
					mPanel.Controls.Add(mTab);
					mPanel.Controls.Add(mTitle);
					// The panel stacks, from the top: tab, margin, title, space, options, margin.
					// For example, tab 14, title 20 and options 200x100 put the title at y=24 and
					// the options at y=51, and give a panel of 202x161.
					mPanel.Size = mOptionsUI.Size + new Size(kRadius, mTitle.Height + kVerticalMargin * 2 + kVerticalSpace + mTab.Height);
					mPanel.ResumeLayout();
					Content = mPanel;
					
				}
			}
			
			protected override void UpdateRegion()
			{
				if (mState == ViewState.Tab)
				{
					base.UpdateRegion();
					return;
				}
				if (mState == ViewState.Options)
				{
					mPanel.BorderPath = GetBorderPath();
					Region = GetBorderRegion();
				}
			}

			/// <summary>
			/// Gets the border region of the flyout panel.
			/// </summary>
			private Region GetBorderRegion()
			{
				Rectangle bound;
				Region region;

				// first one includes the tab panel and the upper portion of the container panel
				bound = new Rectangle(0, 0, mTab.Width + Padding.Horizontal, Height);
				// The region is the union of a tab-width column over the full height and the lower
				// body.
				region = GraphicsHelper.CreateRoundRectRegion(bound, kRadius);

				// second one is the lower portion of the container panel
				bound = new Rectangle(0, mTab.Height - Padding.Top - 1, Width, Height - mTab.Height + 1);
				// The body starts one row above the tab's bottom, so the two shapes overlap and
				// the union has no gap.
				using (Region region2 = GraphicsHelper.CreateRoundRectRegion(bound, kRadius))
				{
					// combine to get a single region
					region.Union(region2);
				}

				return region;
			}

			private GraphicsPath GetBorderPath()
			{
				GraphicsPath path;
				Rectangle rectToDraw;

				// first one includes the tab panel and the upper portion of the container panel
				rectToDraw = new Rectangle(0, 0, mTab.Width + Padding.Horizontal, mTab.Height + Padding.Top - 1);
				// The path uses Width - 1 so the right border line falls inside the region.
				path = GraphicsHelper.CreateRoundRectangle(rectToDraw, kRadius);

				// second one is the lower portion of the container panel
				rectToDraw = new Rectangle(0, mTab.Height - Padding.Top - 1, Width - 1, Height - mTab.Height);
				using (GraphicsPath subPath = GraphicsHelper.CreateRoundRectangle(rectToDraw, kRadius))
				{
					// combine to get a single region
					path.AddPath(subPath, true);
				}

				return path;
			}
			#endregion

			#region Constructor
			public ToolOptionsFlyoutPanel(Control c)
				: base(c)
			{
				Padding = new Padding(0, 0, 0, 0);
				CornerRadius = kRadius;
				mDelayTimer = new Timer();
				mDelayTimer.Interval = mDelayInterval;
				mDelayTimer.Tick += new EventHandler(DelayTimerTick);

				mPanel = new ContainerPanel();
				mTab = new TabPanel();
				mTitle = new TitlePanel();

				mTab.MouseEnter += TabMouseEnter;
				mTab.MouseDown += TabMouseDown;
				mTab.MouseLeave += TabMouseLeave;

				// The state defaults to Tab, so a new flyout shows only the arrow tab.
				DoUpdateState();
			}
			#endregion

			#region Dispose
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					mTab.MouseEnter -= TabMouseEnter;
					mTab.MouseDown -= TabMouseDown;
					mTab.MouseLeave -= TabMouseLeave;

					if (mDelayTimer != null)
					{
						mDelayTimer.Tick -= DelayTimerTick;
						mDelayTimer.Dispose();
						mDelayTimer = null;
					}
				}
				base.Dispose(disposing);
			}
			#endregion

			#region Event handlings
			private void DelayTimerTick(Object sender, EventArgs e)
			{
				mDelayTimer.Stop();
				State = ViewState.Options;
			}

			void TabMouseDown(object sender, MouseEventArgs e)
			{
				// A click hides the flyout only if it was already pinned when the hover or
				// previous click began.
				if (mCanHide)
				{
					HideFlyout();
				}
				mCanHide = IsPinned;
			}

			void TabMouseEnter(object sender, EventArgs e)
			{
				// Hovering the tab for mDelayInterval ms opens the options. Leaving earlier
				// cancels it.
				mCanHide = IsPinned;
				mDelayTimer.Start();
			}

			void TabMouseLeave(object sender, EventArgs e)
			{
				mDelayTimer.Stop();
			}
			#endregion
			
			#region Nested class
			#region Type definition
			public enum ViewState
			{
				Tab,
				Options
			}	
			#endregion

			#region Title panel
			private class TitlePanel : Panel
			{
				#region Constants
				private const int kTopMargin = 0;
				private const int kBottomMargin = 3;
				private const int kLeftMargin = 8;
				private const int kRightMargin = 8;
				private const int kTextMargin = 8;
				private struct TextSizeInfo
				{
					private string mText;
					private Size mSize;

					public string Text
					{
						get { return mText; }
					}

					public Size Size
					{
						get { return mSize; }
					}

					public TextSizeInfo(string text, Size size)
					{
						mText = text;
						mSize = size;
					}
				}
				#endregion

				#region Fields
				private string mToolName;
				private string mShortcutName;
				private List<TextSizeInfo> mToolTextInfo;
				private List<TextSizeInfo> mShortcutTextInfo;
				private Font mToolNameFont;
				private Font mShortcutNameFont;
				private bool mIgnoreSizeChanged;
				private TextBox mDummyTextBox;
				#endregion

				#region Constructor
				public TitlePanel()
				{
					mToolNameFont = new Font(LANDEFEN.AppApi.App.DefaultUIFont, FontStyle.Bold);
					mShortcutNameFont = LANDEFEN.AppApi.App.DefaultUIFont;
					BackColor = Color.Transparent;
				}
				#endregion

				#region Properties
				public string ToolName
				{
					set
					{
						if (mToolName != value)
						{
							mToolName = value;
							UpdateTextSizeInfo();
							Invalidate();
						}
					}
				}

				public string ShortcutName
				{
					set
					{
						if (mShortcutName != value)
						{
							mShortcutName = value;
							UpdateTextSizeInfo();
							Invalidate();
						}
					}
				}
				#endregion

				#region Methods
				private void UpdateTextSizeInfo()
				{
					// Setting Height below raises OnSizeChanged, which calls back here. The flag
					// stops that re-entry from measuring the text again.
					if (mIgnoreSizeChanged)
					{
						return;
					}

					mIgnoreSizeChanged = true;
					mToolTextInfo = GetTextSizeInfo(mToolName, mToolNameFont, Width - kLeftMargin - kRightMargin, 0, false);
					if (mToolTextInfo != null)
						mShortcutTextInfo = GetTextSizeInfo(mShortcutName, mShortcutNameFont, Width - kLeftMargin - kRightMargin,
							mToolTextInfo[mToolTextInfo.Count - 1].Size.Width + kTextMargin, true);
					int newHeight = 0;
					if (mToolTextInfo != null)
					{
						newHeight += (mToolTextInfo[0].Size.Height + kBottomMargin) * mToolTextInfo.Count;
					}
					if (mShortcutTextInfo != null)
					{
						newHeight += (mShortcutTextInfo[0].Size.Height + kBottomMargin) * (mShortcutTextInfo.Count - 1);
					}
					Height = newHeight;
					mIgnoreSizeChanged = false;
				}

				protected override void OnSizeChanged(EventArgs e)
				{
					base.OnSizeChanged(e);
					UpdateTextSizeInfo();
					Invalidate();
				}

				protected override void OnPaint(PaintEventArgs e)
				{
					base.OnPaint(e);
					int currentYPos = 0;

					// tool name text
					if (mToolTextInfo != null)
					{
						for (int i = 0; i < mToolTextInfo.Count; i++)
						{
							TextSizeInfo tooltip = mToolTextInfo[i];
							e.Graphics.DrawString(tooltip.Text, mToolNameFont, Brushes.Black, new PointF(kLeftMargin, currentYPos));
							// The Y position is not advanced after the last tool-name line, so the
							// first shortcut segment is drawn on that same line.
							if (i != mToolTextInfo.Count - 1)
							{
								currentYPos += tooltip.Size.Height + kBottomMargin;
							}
						}
					}

					// shortcut name text
					if (mShortcutTextInfo != null)
					{
						for (int i = 0; i < mShortcutTextInfo.Count; i++)
						{
							TextSizeInfo shortcut = mShortcutTextInfo[i];
							// The first shortcut segment continues the last tool-name line, so it
							// starts after that text plus kTextMargin. Later segments start at the
							// left margin.
							int currentXPos = (i == 0 ? mToolTextInfo[mToolTextInfo.Count - 1].Size.Width + kTextMargin : kLeftMargin);
							e.Graphics.DrawString(shortcut.Text, mShortcutNameFont, Brushes.Gray, new PointF(currentXPos, currentYPos));
							currentYPos += shortcut.Size.Height + kBottomMargin;
						}
					}
				}

				private List<TextSizeInfo> GetTextSizeInfo(string text, Font font, int maxWidth, int startLeft, bool tryPutWholeTextOnOneLine)
				{
					// Empty text, a null font or a non-positive width gives null rather than an
					// empty list. Callers must check for null.
					if (string.IsNullOrEmpty(text) || font == null || maxWidth <= 0)
					{
						return null;
					}
					List<TextSizeInfo> result = new List<TextSizeInfo>();
					if (mDummyTextBox == null)
					{
						mDummyTextBox = new System.Windows.Forms.TextBox();
					}
					// A hidden multiline TextBox of the given width does the word wrap. Its line
					// start indexes give the break positions.
					mDummyTextBox.Multiline = true;
					mDummyTextBox.Font = font;
					// The height of one line in this font. It is used for the empty placeholder
					// entries that push text to the next line.
					Size resultTest = TextRenderer.MeasureText("&", font);
					int height = resultTest.Height;
					int index = 0;

					// put part of the text in the first line
					if (startLeft > 0)
					{
						if (startLeft >= maxWidth)
						{
							result.Add(new TextSizeInfo(string.Empty, new Size(0, height)));
							// need to go to next line
						}
						else
						{
							// total size
							mDummyTextBox.Width = maxWidth - startLeft;
							mDummyTextBox.Text = text;

							// first try to find the index of character of the 2nd line
							// since setting the width of a multi-line dummy temp box, setting the text 
							// will have word-wrap functionality, we take the first character of the second
							// line, and go one char before the first char of that line to find the character index 
							// where text following doesn't fit on current line

							// characters to next line
							int firstIndex = 0;
							index = mDummyTextBox.GetFirstCharIndexFromLine(1) - 1;
							index = (index <= -1 ? text.Length - 1 : index);

							// if put whole text on one line
							string currentLineString;
							// When the whole text must stay together, it either fits after
							// startLeft or is moved entirely to the following lines.
							if (tryPutWholeTextOnOneLine)
							{
								currentLineString = text;
							}
							else
							{
								currentLineString = text.Substring(firstIndex, index - firstIndex + 1);
							}

							// if still too wide, put nothing at the same line
							if (TextRenderer.MeasureText(currentLineString, font).Width > maxWidth - startLeft)
							{
								// An empty entry keeps the first line's slot, so line counts and Y
								// positions stay aligned with the line already drawn there.
								result.Add(new TextSizeInfo(string.Empty, new Size(0, height)));
								// need to go to next line
							}
							else
							{
								// add to result
								result.Add(new TextSizeInfo(currentLineString, TextRenderer.MeasureText(currentLineString, font)));

								// if put whole text on one line, stop and return result
								if (tryPutWholeTextOnOneLine)
								{
									return result;
								}

								// else update the string to put on other lines
								text = text.Remove(firstIndex, index - firstIndex + 1);
							}
						}
					}

					// Whatever did not fit on the first partial line is wrapped at the full width
					// from the left margin.
					if (text != string.Empty)
					{
						mDummyTextBox.Width = maxWidth;
						mDummyTextBox.Text = text;
						int lastLine = mDummyTextBox.GetLineFromCharIndex(text.Length - 1);
						// Mono's TextBox may count one line past the text.
						while (lastLine > 0 && mDummyTextBox.GetFirstCharIndexFromLine(lastLine) < 0) lastLine--;
						for (int i = 0; i <= lastLine; i++)
						{
							int currentIndex = mDummyTextBox.GetFirstCharIndexFromLine(i);
							index = mDummyTextBox.GetFirstCharIndexFromLine(i + 1) - 1;
							// The last line is cut at the end of the text, so trailing characters
							// are never dropped.
							index = (i == lastLine ? text.Length - 1 : index);
							string currentLineString = text.Substring(currentIndex, index - currentIndex + 1);
							result.Add(new TextSizeInfo(currentLineString, TextRenderer.MeasureText(currentLineString, font)));
						}
					}

					return result;
				}
				#endregion
			}
			#endregion

			#region ><TabPanel
			private class TabPanel : Panel
			{
				#region Constants
				private const int kArrowWidth = 12;
				private const int kArrowHeight = 6;
				private const int kRound = 1;
				private const int kArrowTopMargin = 4;
				#endregion

				#region Color definitions
				Color mShownColor = Color.FromArgb(134, 134, 134);
				Color mHideBorderColor = Color.FromArgb(175, 176, 188);
				Color mHideFillColor = Color.FromArgb(220, 221, 222);
				#endregion

				#region Fields
				private bool mShowOptions;
				#endregion

				#region Constructor
				public TabPanel()
				{
					mShowOptions = false;
				}
				#endregion

				#region Event handlings
				protected override void OnPaint(PaintEventArgs e)
				{
					base.OnPaint(e);

					// First, Get tab background color and border color
					Pen borderColor;
					if (mShowOptions)
					{
						borderColor = new Pen(mShownColor);
						BackColor = mShownColor;
					}
					else
					{
						borderColor = new Pen(mHideBorderColor);
						BackColor = mHideFillColor;
					}

					// Second, Get Tab region for drawing
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					Rectangle region = new Rectangle(0, 0, Width - 1, Height - 1);

					// Third, get a round rectangle path 
					GraphicsPath path = GraphicsHelper.CreateRoundRectangle(region, kRound);

					// Forth, draw tab border
					e.Graphics.DrawPath(borderColor, path);
					path.Dispose();
					borderColor.Dispose();

					DrawArrow(e);

				}

				private void DrawArrow(PaintEventArgs e)
				{
					// The 12-pixel arrow is centered: for a 28-wide tab it spans x 8..20.
					GraphicsPath path = GraphicsHelper.CreateTriangle(new Rectangle(Width / 2 - 6, kArrowTopMargin, kArrowWidth, kArrowHeight),
						TrianglePointDirection.Down
						);
					e.Graphics.FillPath(Brushes.White, path);
					path.Dispose();
				}
				#endregion

				#region Properties
				public bool ShowOptions
				{
					get { return mShowOptions; }
					set
					{
						if (mShowOptions != value)
						{
							mShowOptions = value;
							Invalidate();
						}
					}
				}
				#endregion
			}
			#endregion

			#region ><ContainerPanel
			private class ContainerPanel : Panel
			{
				private Pen mBorderPen;
				private GraphicsPath mBorderPath;
				private Brush mBackBrush;
				internal Brush BackBrush
				{
					get
					{
						if (mBackBrush != null)
						{
							return mBackBrush;
						}
						mBackBrush = GetBackgroundBrush();
						return mBackBrush;
					}
				}

				internal GraphicsPath BorderPath
				{
					get
					{
						if (mBorderPath == null)
						{
							// The default path is built from the client rectangle at first read.
							// UpdateRegion replaces it while the options are shown.
							mBorderPath = GraphicsHelper.CreateRoundRectangle(ClientRectangle, kRadius);
						}
						return mBorderPath;
					}
					set
					{
						if (mBorderPath == value)
						{
							return;
						}
						// The panel owns the assigned path and disposes the previous one.
						if (mBorderPath != null)
						{
							mBorderPath.Dispose();
							mBorderPath = null;
						}
						mBorderPath = value;
					}
				}

				private LinearGradientBrush GetBackgroundBrush()
				{
					Color startColor = Color.FromArgb(253, 253, 253);
					Color endColor = Color.FromArgb(230, 230, 234);
					LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, startColor, endColor, 90.0f);
					return brush;
				}


				public ContainerPanel()
				{
					mBorderPen = new Pen(Color.FromArgb(134, 134, 134));
				}

				protected override void OnSizeChanged(EventArgs e)
				{
					base.OnSizeChanged(e);
					// The gradient is tied to the client rectangle, so it is rebuilt on resize,
					// but only once it has been created.
					if (mBackBrush != null)
					{
						mBackBrush.Dispose();
						mBackBrush = GetBackgroundBrush();
					}
				}

				protected override void OnPaint(PaintEventArgs e)
				{
					base.OnPaint(e);

					//Draw background
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

					e.Graphics.FillRectangle(BackBrush, 
						0,
						0,
						Width,
						Height);

					// Draw round rect border
					e.Graphics.DrawPath(mBorderPen, BorderPath);
				}

				protected override void Dispose(bool disposing)
				{
					if (disposing)
					{
						if (mBackBrush != null)
						{
							mBackBrush.Dispose();
						}
						if (mBorderPen != null)
						{
							mBorderPen.Dispose();
						}
						if (mBorderPath != null)
						{
							mBorderPath.Dispose();
						}
					}
					base.Dispose(disposing);
				}
			}
			#endregion
			#endregion
		}
		#endregion
	}
}

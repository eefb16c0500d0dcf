/*
 * Keeps a shared registry of palette descriptions and the controllers of open palettes, and tracks
 * which controllers are stacked vertically into composite controllers and which line up with the
 * main window's edges. Palettes enter through one of two RegisterPalette overloads, chosen by the
 * "UseNewPalettes" debug flag. ShowInitialPalettes then shows them and hooks the main window's
 * activation, move and resize events. PaletteOpened and PaletteClosed attach or detach a
 * controller's handlers and anchoring entry, and a controller's start, in-progress and end
 * position events drive docking, snapping and stack shifting. Palette list, controller lists and
 * the activated palette are static, while providers, ordering and the main-window snapshot belong
 * to each instance.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LANDEFEN.UI.CustomControls;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// PaletteManager is responsible for managing all of palettes, 
	/// and their linkages, anchoring and behaviours.
	/// </summary>
	public class PaletteManager
	{
		/// <summary>
		/// Gets or sets whether anchoring is allowed.
		/// </summary>
		public static bool IsAnchoringAllowed
		{
			get { return PaletteManager.mIsAnchoringAllowed; }
			set
			{
				PaletteManager.mIsAnchoringAllowed = value;

				// Controllers of palettes opened later are not in this list yet; they read the
				// flag in PaletteOpened instead.
				foreach (PaletteController controller in mPaletteControllers)
				{
					controller.IsAllowAnchoring = value;
				}
			}
		}

		/// <summary>
		/// The distance of the controllers, which will automatically dock on a situation.
		/// </summary>
		public static int DockDistance
		{
			get { return PaletteManager.mDockDistance; }
			set
			{
				// Zero is accepted and only negative values throw. The value is the snapping
				// tolerance handed to anchoring providers and the margin used when clamping in
				// UpdatePaletteLocation.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Dock distance");
				}

				PaletteManager.mDockDistance = value;
			}
		}

		/// <summary>
		/// Providers consulted while a palette moves or resizes: the three defaults from
		/// RegisterDefaultProviders come first, then the controller of each opened palette, which
		/// is removed again when that palette closes.
		/// </summary>
		private List<IAnchoringProvider> mAnchoringProviders = new List<IAnchoringProvider>();
		/// <summary>
		/// Union of the working areas of all screens, built in the constructor; used to clamp
		/// palette shifts on close, expand and main-window moves.
		/// </summary>
		private  System.Drawing.Rectangle mWorkingArea = System.Drawing.Rectangle.Empty;
		/// <summary>
		/// Every registered palette description, shared by all instances; the old-style overload
		/// also hands this same list to each description.
		/// </summary>
		private static List<PaletteDesc> msPalettes = new List<PaletteDesc>();
		/// <summary>
		/// Current expand-all state, flipped on each accepted ToggleExpandAllAction call.
		/// </summary>
		private static bool mExpandAll = false;
		/// <summary>
		/// True between a controller's start and end position events; the expand, collapse,
		/// maximize and expand-all actions do nothing while it is set.
		/// </summary>
		private static bool mIsPalettePosChanging = false;
		/// <summary>
		/// Most recently opened or activated palette, cleared on deactivation or when that palette
		/// closes; several actions refuse to run while it is set.
		/// </summary>
		private static PaletteDesc mActivatedPalette = null;
		/// <summary>
		/// Open palettes in use order, with the most recently opened or activated one last; the old
		/// clean-screen path toggles them in this order.
		/// </summary>
		private List<PaletteDesc> mOrderedPalettes = new List<PaletteDesc>();
		private static bool mIsAnchoringAllowed = true;
		private static int mDockDistance = 15;
		/// <summary>
		/// Controllers of open palettes only: added in PaletteOpened, removed in PaletteClosed, and
		/// scanned by CheckDockOn for neighbours to dock to.
		/// </summary>
		private static List<PaletteController> mPaletteControllers = new List<PaletteController>();

		/// <summary>
		/// Vertical stacks of controllers, each sorted by top edge so index 0 is the top; the close
		/// and split paths drop a stack once it is left with one controller.
		/// </summary>
		private static List<CompositePaletteController> mCompositePaletteControllers =
			new List<CompositePaletteController>();

		private bool mCleanScreen;
		/// <summary>
		/// Screen y of the main window's client origin at the last snapshot; a controller whose top
		/// equals it still counts as docked to the window's top.
		/// </summary>
		private int mPreviousMenuBottom;
		
		/// <summary>
		/// Controllers whose edges line up with the main window; rebuilt by CheckMainWindowDock and
		/// shifted along with the window in TopLevelFormPosChanged.
		/// </summary>
		private List<PaletteController> mMainWindowDockedControllers = new List<PaletteController>();

		/// <summary>
		/// Main window bounds and state at the last snapshot from GetMainWindowStates;
		/// TopLevelFormPosChanged measures offsets against these before refreshing them.
		/// </summary>
		private Rectangle mPreviousMainWindowBounds;
		private FormWindowState mPreviousMainWindowState;

		//
		// Methods
		//
		/// <summary>
		/// Creates a new PaletteManager and related objects.
		/// </summary>
		public PaletteManager()
		{
			// Default providers are added before any palette controller, so in
			// ProcessPaletteMoving they are consulted first and palette neighbours can override
			// their result.
			RegisterDefaultProviders();

			// Starts from the primary screen's working area and widens it below when more than one
			// monitor is present.
			mWorkingArea = Screen.PrimaryScreen.WorkingArea;
			Rectangle primaryScreenBound = Screen.PrimaryScreen.Bounds;
			Rectangle virtualScreenBound = SystemInformation.VirtualScreen;
            int top = mWorkingArea.Top;
			int bottom = mWorkingArea.Bottom;
			int left = mWorkingArea.Left;
			int right = mWorkingArea.Right;
			// With a single monitor the virtual screen equals the primary bounds and the loop is
			// skipped. Example: primary working area (0, 0, 1920, 1040) and a second screen
			// spanning x 1920 to 3840 with working bottom 1050 give (0, 0, 3840, 1050); the union
			// can include regions covered by no screen.
			if (virtualScreenBound != primaryScreenBound)
			{
				foreach (Screen screen in Screen.AllScreens)
				{
					left = Math.Min(screen.WorkingArea.Left, left);
					right = Math.Max(screen.WorkingArea.Right, right);
					top = Math.Min(screen.WorkingArea.Top, top);
					bottom = Math.Max(screen.WorkingArea.Bottom, bottom);
				}
				this.mWorkingArea = new System.Drawing.Rectangle(left, top, right - left, bottom - top);
			}

            // set up a handler for changes of the UI context
            Core.UIContextManager.UIContextChangedEvent +=
                    new UIContextChangedHandler(UIContextManager_UIContextChangedEvent);
        }

        /// <summary>
        /// Acts only when both contexts are present and the editor type differs. Entering the block
        /// editor yields EnterBlockEditor and leaving it yields ExitBlockEditor; a switch between
        /// two other editor types yields None and changes nothing. Old-style PaletteDesc entries
        /// fail the cast and are skipped, and dock palettes that support the block editor stay as
        /// they are.
        /// </summary>
        private void UIContextManager_UIContextChangedEvent(object source, UIContextChangedEventArgs args)
        {
            //only react if the editor type changed
            if (args.Reason == UIContextChangedReason.LoadCompleted ||
                args.Reason == UIContextChangedReason.ActiveChanged)
            {
                if(args.NewUIContext != null && args.PreviousUIContext != null &&
                    args.PreviousUIContext.EditorType != args.NewUIContext.EditorType)
                {
                    UIContextChangeType changeType = UIContextChangeType.None;
                    if (args.NewUIContext.EditorType == UIContextEditorType.BlockEditor)
                    {
                        changeType = UIContextChangeType.EnterBlockEditor;
                    }
                    else if (args.PreviousUIContext.EditorType == UIContextEditorType.BlockEditor)
                    {
                        changeType = UIContextChangeType.ExitBlockEditor;
                    }

                    if (changeType != UIContextChangeType.None)
                    {
                        // iterate over all palettes
                        foreach(PaletteDesc paletteDesc in msPalettes)
                        {
                            DockPaletteDesc pd = paletteDesc as DockPaletteDesc;
                            // if palette doesn't want to stay open
                            // close it
                            if (pd != null && !pd.SupportBlockEditor)
                            {
                                pd.TogglePaletteState(changeType);
                            }
                        }
                    }
                }
            }
        }

		// Properties
		internal static IEnumerable<PaletteDesc> Palettes
		{
			get
			{
				// Returns the live shared list, so callers see palettes registered later.
				return msPalettes;
			}
		}

		#region V11 palettes

		/// <summary>
		/// The old-style palette is registered only while the new-palette flag is off; the overload
		/// in the LANDEFEN region covers the other case. Every registered palette is given the shared
		/// list.
		/// </summary>
		public void RegisterPalette(String type, String actionID, String uiName, String desc, bool initVisibleState)
		{
            // The flag is read on every call; when it is set this overload registers nothing.
            bool useNewPalette = Core.CorePreferencesManager.DebugFlag["UseNewPalettes"];
            if (!useNewPalette)
            {
                PaletteDesc pd;

                pd = new PaletteDesc(type, actionID, uiName, desc, initVisibleState);

                msPalettes.Add(pd);
                this.mOrderedPalettes.Add(pd);
                // These subscriptions are how a palette's controller becomes known to the manager
                // once the palette opens.
                pd.PaletteOpened += new EventHandler(PaletteOpened);
                pd.PaletteClosed += new EventHandler(PaletteClosed);
                // After each addition every description, including earlier ones, is assigned the
                // same shared list again.
                foreach (PaletteDesc palette in PaletteManager.msPalettes)
                {
                    palette.Palettes = PaletteManager.msPalettes;
                }
            }
		}
		
		public void	ShowInitialPalettes()
		{
            // Palette visibility changes on the dock panel are suspended while every description
            // shows its palette and resumed afterwards.
            App.DockPanel.SuspendPaletteVisibilityChange();
			foreach (PaletteDesc palette in PaletteManager.msPalettes)
			{
				palette.ShowPalette();
			}
            App.DockPanel.ResumePaletteVisibilityChange();

            // Activate the main window.
            App.TopLevelForm.Focus();

			// The snapshot must exist before the Resize and Move handlers below can fire, because
			// TopLevelFormPosChanged computes its offsets from it.
			this.GetMainWindowStates();

			System.EventHandler eventHandler = new System.EventHandler(this.TopLevelFormActivated);
			App.TopLevelForm.Activated += eventHandler;

			System.EventHandler eventHandler3 = new System.EventHandler(this.TopLevelFormPosChanged);
			App.TopLevelForm.Resize += eventHandler3;
			App.TopLevelForm.Move += eventHandler3;
		}
		
		public void	MakeActionItems()
		{
			foreach (PaletteDesc palette in msPalettes)
			{
				palette.MakeActionItem();
			}
		}
		
		/// <summary>
		/// In old mode returns the form of the first description with a matching action ID; in new
		/// mode the loop casts each entry to DockPaletteDesc and returns its palette. Returns null
		/// when no ID matches.
		/// </summary>
		public Control GetPalette(String actionID)
		{
            bool useNewPalette = Core.CorePreferencesManager.DebugFlag["UseNewPalettes"];
            if (!useNewPalette)
            {
                foreach (PaletteDesc pd in msPalettes)
                {
                    if (pd.ActionID == actionID)
                    {
                        return pd.Form;
                    }
                }
            }
            else
            {
                foreach (DockPaletteDesc pd in msPalettes)
                {
                    if (pd.ActionID == actionID)
                    {
                        return pd.Palette;
                    }
                }
            }

			return null;
		}
		
		public void	ShuttingDown()
		{
			foreach (PaletteDesc pd in msPalettes)
			{
				pd.Shutdown();
			}
		}

		/// <summary>
		/// The old path does nothing while a palette is activated. bIsAllClosed ends up true when
		/// at least one ordered palette has a form, and bIsFading when any such form is fading. The
		/// toggle is refused when no palette has a form and clean screen is off, or when anything
		/// is fading. The new path flips the state unconditionally, applies it to every
		/// description, and then to the dock panel.
		/// </summary>
		public void ToggleCleanScreen()
		{
            bool useNewPalette = Core.CorePreferencesManager.DebugFlag["UseNewPalettes"];
            if (!useNewPalette)
            {
                if (mActivatedPalette != null)
                {
                    return;
                }

                // Iterating a copy means any reordering of mOrderedPalettes while palettes toggle,
                // such as by PaletteActivated, does not affect the second loop.
                List<PaletteDesc> orderList = new List<PaletteDesc>();

                bool bIsAllClosed = false;
                bool bIsFading = false;

                for (int index = 0; index < this.mOrderedPalettes.Count; index++)
                {
                    PaletteDesc pd = mOrderedPalettes[index];
                    orderList.Add(pd);

                    bIsAllClosed |= (pd.Form != null);
                    bIsFading |= (pd.Form != null) && pd.Form.IsFading;
                }

                if ((!bIsAllClosed && !mCleanScreen) || bIsFading)
                {
                    return;
                }

                mCleanScreen = !mCleanScreen;

                for (int index = 0; index < orderList.Count; index++)
                {
                    orderList[index].ToggleCleanScreen(mCleanScreen);
                }
            }
            else
            {
                mCleanScreen = !mCleanScreen;
                foreach (PaletteDesc pd in msPalettes)
                {
                    pd.ToggleCleanScreen(mCleanScreen);
                }

                App.DockPanel.CleanScreen(mCleanScreen);
            }

			// Both paths return focus to the main window.
			App.TopLevelForm.Focus();
		}

        [ActionDesc(ID = "Action.Palettes.ResetPalettes", UIName = "Resource.UI.UILib.ResetPalettesAction"
            , MenuItemName = "Resource.UI.UILib.ResetPalettesActionMenuString"
            , Description = "Resource.UI.UILib.ResetPalettesActionDesc"
            , CategoryID = "Category.Actions.Palette")]
        public static void ResetPalettesAction()
        {
            // Confirming does not reset anything now; it subscribes a handler that removes the
            // "Palettes" defaults category when the core shuts down. Cancel leaves everything as
            // it is.
            String msg = StringTable.GetString("ResetPaletteMessage");
            DialogResult result = V12MessageBox.Show(msg, null, MessageBoxButtons.OKCancel);

            if (result == DialogResult.OK)
            {
                Core.ShutdownEvent += new ShutdownEventHandler(Core_ShutdownEvent);
            }
        }

		private static void Core_ShutdownEvent(object source, EventArgs args)
		{
			Core.DefaultsManager.RemoveCategory("Palettes");
		}

		[ActionDesc(ID = "Action.Palettes.CleanScreen", UIName = "Resource.UI.UILib.CleanScreenAction"
			   , MenuItemName = "Resource.UI.UILib.CleanScreenActionMenuString"
			   , Description = "Resource.UI.UILib.CleanScreenActionDesc"
			   , CategoryID = "Category.Actions.Palette")]
		public static void ToggleCleanScreenAction()
		{
			AppApi.App.ToggleCleanScreen();
		}
		
        [ActionDesc(ID = "Action.Palettes.Expand/CollapseAll", UIName = "Expand/Collapse All Palettes"
			   , CategoryID = "Category.Actions.Palette", Public=false)]
		public static void ToggleExpandAllAction()
		{
			// Ignored during a drag or while any palette is activated; otherwise the shared flag
			// flips and every palette receives the new state.
			if (mIsPalettePosChanging || mActivatedPalette != null)
			{
				return;
			}

			mExpandAll = !mExpandAll;

			foreach (PaletteDesc palette in msPalettes)
			{
				palette.ToggleExpandAllState(mExpandAll);
			}
		}

        [ActionDesc(ID = "Action.Palettes.ExpandActivatedPalette", UIName = "Expand Activated Palette"
               , CategoryID = "Category.Actions.Palette", Public = false)]
        public static void ToggleExpandActivatedPaletteAction()
        {
            if (mIsPalettePosChanging)
            {
                return;
            }

            if (mActivatedPalette != null)
            {
                // Expanding passes false to ToggleExpandActiveState and the collapse action passes
                // true.
                mActivatedPalette.ToggleExpandActiveState(false);
            }
        }

        [ActionDesc(ID = "Action.Palettes.CollapseActivatedPalette", UIName = "Collapse Activated Palette"
               , CategoryID = "Category.Actions.Palette", Public = false)]
        public static void ToggleCollapseActivatedPaletteAction()
        {
            if (mIsPalettePosChanging)
            {
                return;
            }

            if (mActivatedPalette != null)
            {
                mActivatedPalette.ToggleExpandActiveState(true);
            }
        }

        [ActionDesc(ID = "Action.Palettes.MaximizeActivatedPalette", UIName = "Maximize Activated PaletteAction"
               , CategoryID = "Category.Actions.Palette", Public = false)]
        public static void ToggleMaximizeActivatedPaletteAction()
        {
            if (mIsPalettePosChanging)
            {
                return;
            }

            if (mActivatedPalette != null)
            {
                // The target content height comes from the screen nearest the activated palette's
                // form.
                int newHeight = GetMaximizeContentHeight(mActivatedPalette);
                mActivatedPalette.ToggleMaximizePalette(newHeight);
            }
        }

		[ActionDesc(ID = "Action.Palettes.CloseAllPalettes", UIName = "Close All Palettes"
			, Description = "Toggle close all palettes"
			   , CategoryID = "Category.Actions.Palette", Public = false)]
		public static void ToggleCloseAllPalettesAction(bool close)
		{
			// The same close flag goes to every registered palette.
			foreach (PaletteDesc palette in msPalettes)
			{
				palette.ToggleClosePalette(close);
			}
		}

        [ActionDesc(ID = "Action.Palettes.OpenDefaultPalettes", UIName = "Open Default Palettes"
		 , Description = "Toggle open all default palettes"
			   , CategoryID = "Category.Actions.Palette", Public = false)]
        public static void ToggleShowDefaultPalettesAction()
        {
            foreach (PaletteDesc palette in msPalettes)
            {
                palette.ToggleShowDefaultPalette();
            }
        }

        /// <summary>
        /// Toggles Show/Hide of Styles Isolation section.
        /// First make sure the master grp is shown so that all the docked 
        /// palettes are visible.
        /// </summary>
        [ActionDesc(ID = "Action.Palettes.IsolateStylesSection", UIName = "Resource.UI.UILib.IsolateStylesSectionAction"
        , MenuItemName = "Resource.UI.UILib.IsolateStylesSectionActionMenuString"
        , Description = "Resource.UI.UILib.IsolateStylesSectionActionDesc"
        , CategoryID = "Category.Actions.Palette")]
        public static void ToggleIsolateStylesSection()
        {
            // Make Master Group Visible
            ShowMasterGroup();

            // Toggle Styles Isolation Section
            PaletteContentBase pb = App.GetPalette("Action.Palettes.DocMap") as PaletteContentBase;
            // When the palette is not found or is not a PaletteContentBase, only the master group
            // change happens. The palette toggled here is the one registered under
            // Action.Palettes.DocMap.
            if (pb != null)
            {
                pb.RolledUp = !pb.RolledUp;
            }
        }

        /// <summary>
        /// Toggles Show/Hide of Layer Isolation section.
        /// First make sure the master grp is shown so that all the docked 
        /// palettes are visible.
        /// </summary>
        [ActionDesc(ID = "Action.Palettes.IsolateLayersSection", UIName = "Resource.UI.UILib.IsolateLayersSectionAction"
        , MenuItemName = "Resource.UI.UILib.IsolateLayersSectionActionMenuString"
        , Description = "Resource.UI.UILib.IsolateLayersSectionActionDesc"
        , CategoryID = "Category.Actions.Palette")]
        public static void ToggleIsolateLayersSection()
        {
            // Make Master Group Visible
            ShowMasterGroup();

            // Toggle Styles Isolation Section
            PaletteContentBase pb = App.GetPalette("Action.Palettes.StylesPalette") as PaletteContentBase;
            // The palette toggled here is the one registered under Action.Palettes.StylesPalette;
            // a missing palette leaves only the master group change.
            if (pb != null)
            {
                pb.RolledUp = !pb.RolledUp;
            }
        }


		#endregion V11 palettes

		#region Private Method(s)

        /// <summary>
        /// Does nothing unless the dock panel is hidden. When the master group was docked left or
        /// right, each palette may close for that side before the group is shown.
        /// </summary>
        private static void ShowMasterGroup()
        {
            if (App.DockPanel.Hidden)
            {
                DockState previousState = App.DockPanel.GetMasterGroupDockState();

                if (previousState == DockState.WindowLeft || previousState == DockState.WindowRight)
                {
                    foreach (PaletteDesc palette in msPalettes)
                    {
                        palette.CloseWhenOpenMasterGroup(previousState);
                    }
                }

                App.DockPanel.ShowMasterGroup();
            }
        }

        /// <summary>
        /// Grows the content by the gap between the palette's bottom (or its stack's bottom) and
        /// the nearest screen's working-area bottom. The form height is capped at the screen height
        /// plus 12. Example: working bottom 1040, form bottom 600, form height 300, content 250,
        /// screen height 1080: the gap is 440, 740 is at most 1092, so the result is 690. With a
        /// form height of 800 and a gap of 840, the gap becomes 1092 - 800 = 292.
        /// </summary>
        private static int GetMaximizeContentHeight(PaletteDesc pd)
        {
            PaletteController controller = pd.Controller;

            CompositePaletteController parent = GetParentController(controller);

            Screen nearestScreen = Screen.FromControl(pd.Form);

            Rectangle screenBounds = nearestScreen.WorkingArea;

            int currentFormHeight = pd.Form.Height;
            Palette palette = pd.Form.Palette;
            // In compact state the compact height is the base that gets extended.
            int currentContentHeight = palette.InCompactState ? palette.CompactContentHeight :
                                                                palette.ContentHeight;
            int currentFormBottom = pd.Form.Bottom;
            if (parent != null)
            {
                currentFormBottom = parent.Bounds.Bottom;
            }

            int expectHeightChanging = screenBounds.Bottom - currentFormBottom;
            if (currentFormHeight + expectHeightChanging > nearestScreen.Bounds.Height + 12)
            {
                expectHeightChanging = nearestScreen.Bounds.Height + 12 - currentFormHeight;
            }

            int newHeight = currentContentHeight + expectHeightChanging;

            return newHeight;
        }

		internal class CompositeControllerCompare : Comparer<PaletteController>
		{
			#region PaletteCompare Members

			public override int Compare(PaletteController x, PaletteController y)
			{
				// Ascending top edge, so after sorting index 0 is the top of the stack and the
				// last index is the bottom.
				return x.Bounds.Top - y.Bounds.Top;
			}

			#endregion
		}

		/// <summary>
		/// Minimized windows are ignored so a minimize does not move palettes. Each docked
		/// controller gets an offset from the old and new window bounds, is moved by
		/// UpdatePaletteLocation, and then docking is rechecked and the snapshot refreshed.
		/// </summary>
		private void TopLevelFormPosChanged(object sender, EventArgs e)
		{
			Form topLevelForm = App.TopLevelForm;
            if (topLevelForm.WindowState == FormWindowState.Minimized)
            {
                return;
            }

			foreach (PaletteController controller in this.mMainWindowDockedControllers)
			{
				Size offset = Size.Empty;

				Rectangle controllerBound = controller.Bounds;
				bool bUnchangedTop = controllerBound.Top == this.mPreviousMainWindowBounds.Top
					|| controllerBound.Top == this.mPreviousMenuBottom;
				bool bUnchangedLeft = controllerBound.Left == this.mPreviousMainWindowBounds.Left;
				bool bUnchangedRight = controllerBound.Right == this.mPreviousMainWindowBounds.Right;
				bool bUnchangedBottom = controllerBound.Bottom == this.mPreviousMainWindowBounds.Bottom;

                if (topLevelForm.WindowState == FormWindowState.Maximized
                    || this.mPreviousMainWindowState == FormWindowState.Maximized)
				{
					// When the window is or was maximized, an edge matched to the old window stays
					// at the same distance from that edge. Otherwise the palette's centre keeps
					// its proportional position. Example: old left 100 and width 1000, centre x
					// 600 (distance 500), new left 0 and width 2000: 500 * 2000 / 1000 + 0 - 600
					// gives an offset of 400. Integer division truncates.
					Size mainWindowHalfBounds = new Size(
						controllerBound.Left + controllerBound.Width / 2, 
						controllerBound.Top + controllerBound.Height / 2);

					int oldDistanceX = mainWindowHalfBounds.Width - this.mPreviousMainWindowBounds.Left;
					int oldDistanceY = mainWindowHalfBounds.Height - this.mPreviousMainWindowBounds.Top;

					if (bUnchangedLeft)
					{
						offset.Width = topLevelForm.Left - this.mPreviousMainWindowBounds.Left;
					}
					else if (bUnchangedRight)
					{
						offset.Width = topLevelForm.Right - this.mPreviousMainWindowBounds.Right;
					}
					else
					{
						offset.Width = (oldDistanceX * topLevelForm.Width / this.mPreviousMainWindowBounds.Width)
							 + topLevelForm.Left - mainWindowHalfBounds.Width;
					}

					if (bUnchangedTop)
					{
						offset.Height = topLevelForm.Top - this.mPreviousMainWindowBounds.Top;
					}
					else if (bUnchangedBottom)
					{
						offset.Height = topLevelForm.Bottom - this.mPreviousMainWindowBounds.Bottom;
					}
					else
					{
						offset.Height = (oldDistanceY * topLevelForm.Height / this.mPreviousMainWindowBounds.Height)
							 + topLevelForm.Top - mainWindowHalfBounds.Height;
					}
				}
				else
				{
					Size offsetFromWindow = new Size(topLevelForm.Left - this.mPreviousMainWindowBounds.Left,
								topLevelForm.Top - this.mPreviousMainWindowBounds.Top);
					int xWidth = topLevelForm.Width - this.mPreviousMainWindowBounds.Width;
					int yHeight = topLevelForm.Height - this.mPreviousMainWindowBounds.Height;

					// A pure move shifts every docked palette by the window's own offset. On a
					// resize, bottom and right tracking are cancelled when those window edges
					// stayed put. Because the bottom branch runs after the top one, bottom wins
					// when both flags hold. Example: the bottom is dragged down 100 with the top
					// fixed, so a bottom-docked palette moves +100 and a top-docked one 0.
					if (xWidth != 0 || yHeight != 0)
					{
						if (topLevelForm.Bottom == this.mPreviousMainWindowBounds.Bottom)
						{
							bUnchangedBottom = false;
						}					
						if (topLevelForm.Right == this.mPreviousMainWindowBounds.Right)
						{
							bUnchangedRight = false;
						}

						if (bUnchangedTop)
						{
							offset.Height = offsetFromWindow.Height;
						}
						if (bUnchangedBottom)
						{
							offset.Height = offsetFromWindow.Height + yHeight;
						}
						if (bUnchangedLeft)
						{
							offset.Width = offsetFromWindow.Width;
						}
						if (bUnchangedRight)
						{
							offset.Width = offsetFromWindow.Width + xWidth;
						}
					}
					else
					{
						offset = offsetFromWindow;
					}
				}

				if (offset != Size.Empty)
				{
					this.UpdatePaletteLocation(controller, offset);
				}
			}


			// A copy is iterated because CheckMainWindowDock removes and re-adds entries in
			// mMainWindowDockedControllers, and changing a List during its own foreach throws.
			List<PaletteController> mainwindowDockedList = new List<PaletteController>();
			foreach (PaletteController controller in this.mMainWindowDockedControllers)
			{
				mainwindowDockedList.Add(controller);
			}

			foreach (PaletteController controller in mainwindowDockedList)
			{
				this.CheckMainWindowDock(controller);
			}

			// The snapshot is refreshed last so the next move or resize is measured from these
			// bounds.
			this.GetMainWindowStates();
		}

		/// <summary>
		/// Only standalone controllers or a stack's main controller are tracked;
		/// UpdatePaletteLocation moves the whole stack through its main controller. A controller
		/// qualifies when its top matches the window top or client top, or its bottom matches the
		/// window bottom, with horizontal overlap. It also qualifies when its left or right edge
		/// matches with vertical overlap.
		/// </summary>
		private void CheckMainWindowDock(PaletteController controller)
		{
			Form topLevelForm = App.TopLevelForm;
			Rectangle bounds = controller.Bounds;

			CompositePaletteController parent = GetParentController(controller);
			
			int formY = topLevelForm.PointToScreen(Point.Empty).Y;
			bool bXBetween = bounds.Left <= topLevelForm.Right && bounds.Right >= topLevelForm.Left;
			bool bYBetween = bounds.Top <= topLevelForm.Bottom && bounds.Bottom >= topLevelForm.Top;
			
			// Removing first drops controllers that no longer line up and lets the Contains check
			// below prevent a duplicate when both a horizontal and a vertical edge match.
			this.mMainWindowDockedControllers.Remove(controller);
			if (parent == null || controller == parent.MainController)
			{
				if ((bounds.Top == topLevelForm.Top || bounds.Top == formY
					 || controller.Bounds.Bottom == topLevelForm.Bottom) && bXBetween)
				{
					this.mMainWindowDockedControllers.Add(controller);
				}

				if ((bounds.Left == topLevelForm.Left || controller.Bounds.Right == topLevelForm.Right)
					&& bYBetween && !this.mMainWindowDockedControllers.Contains(controller))
				{
					this.mMainWindowDockedControllers.Add(controller);
				}
			}
		}
		
		private void TopLevelFormActivated(object sender, EventArgs e)
		{
			this.GetMainWindowStates();
		}

		/// <summary>
		/// Returning while minimized keeps the last non-minimized bounds as the baseline, so
		/// restoring the window is measured from them.
		/// </summary>
		private void GetMainWindowStates()
		{
			Form topLevelForm = App.TopLevelForm;

			//intercept when minimized is activated
			if (topLevelForm.WindowState == FormWindowState.Minimized)
			{
				return;
			}

			this.mPreviousMainWindowBounds = topLevelForm.Bounds;
			this.mPreviousMenuBottom = topLevelForm.PointToScreen(Point.Empty).Y;
			this.mPreviousMainWindowState = topLevelForm.WindowState;
		}
		
		/// <summary>
		/// While maximized, a palette that would keep less than the dock distance inside the
		/// working area is pulled fully back in. Example: working bottom 1040, palette top 900 and
		/// height 200, offset +130: the new top 1030 plus 15 exceeds 1040, so the offset becomes
		/// 1040 - 200 - 900 = -60 and the bottom lands on 1040. A stack's main controller moves its
		/// whole stack; any other controller moves alone.
		/// </summary>
		private void	UpdatePaletteLocation(PaletteController	controller, Size offset)
		{
			CompositePaletteController composite = GetParentController(controller);
	
			if (App.TopLevelForm.WindowState == FormWindowState.Maximized)
			{
				Rectangle finalBounds = new Rectangle(controller.Bounds.Location + offset, controller.Bounds.Size);
				if (finalBounds.Top + mDockDistance > this.mWorkingArea.Bottom)
				{
					offset.Height = this.mWorkingArea.Bottom - controller.Bounds.Height - controller.Bounds.Top;
				}
				if (finalBounds.Bottom - mDockDistance < this.mWorkingArea.Top)
				{
					offset.Height = this.mWorkingArea.Top - controller.Bounds.Top;
				}
				if (finalBounds.Left + mDockDistance > this.mWorkingArea.Right)
				{
					offset.Width = this.mWorkingArea.Right - controller.Bounds.Width - controller.Bounds.Left;
				}
				if (finalBounds.Right - mDockDistance < this.mWorkingArea.Left)
				{
					offset.Width = this.mWorkingArea.Left - controller.Bounds.Left;
				}
			}

			if (composite != null && controller == composite.MainController)
			{
				composite.ChangeControllerLoaction(offset);
			}
			else
			{
				controller.ChangeControllerLoaction(offset);
			}
		}

		/// <summary>
		/// Routes new bounds the same way as UpdatePaletteLocation: a stack's main controller
		/// resizes through the stack, others through themselves.
		/// </summary>
		private void	UpdatePaletteBounds(PaletteController controller, Rectangle newBounds)
		{
			CompositePaletteController composite = GetParentController(controller);
			if (composite != null && controller == composite.MainController)
			{
				composite.ChangeControllerBounds(newBounds);
			}
			else
			{
				controller.ChangeControllerBounds(newBounds);
			}
		}

		private void PaletteClosed(object sender, EventArgs e)
		{
			PaletteDesc pd = (PaletteDesc)sender;

			// Detaching here mirrors PaletteOpened, so the controller stops receiving docking,
			// anchoring and main-window tracking.
			if (pd != null && pd.Controller != null)
			{
				PaletteManager.mPaletteControllers.Remove(pd.Controller);
				pd.Controller.ControllerPosChanging -= new BorderChangingEventHandler(this.ControllerPosChanging);
				pd.Controller.StartPosChanging -= new BorderChangingEventHandler(this.ControllerStartPosChanging);
				pd.Controller.EndPosChanging -= new BorderChangingEventHandler(this.ControllerEndPosChanging);

				pd.PaletteActivated -= new EventHandler(this.PaletteActivated);
				pd.PaletteDeactivate -= new EventHandler(this.PaletteDeactivate);
				this.mAnchoringProviders.Remove(pd.Controller);
				this.mMainWindowDockedControllers.Remove(pd.Controller);

				if (mActivatedPalette == pd)
				{
					mActivatedPalette = null;
				}

                // A palette closed for hiding leaves its stack and the palettes below it
                // untouched.
                if (pd.CloseForHidden)
                {
                    return;
                }

				CompositePaletteController composite = GetParentController(pd.Controller);
				if (composite != null)
				{
					int index = composite.Controllers.IndexOf(pd.Controller);

					PaletteController topFormController = null;
					PaletteController bottomFormController = null;
					if (index > 0)
					{
						topFormController = composite.Controllers[index - 1];
					}
					if (index < composite.Controllers.Count - 1)
					{
						bottomFormController = composite.Controllers[index + 1];
					}

					// Palettes below shift up by the closed one's height, minus any part of it
					// above the working area. Example: top 50 and height 200 give -200, and top
					// -30 gives -170. A lower neighbour lying wholly beyond the right or left edge
					// is also pulled horizontally back so it becomes visible again.
					int allowedMoveUp = Math.Max(0, mWorkingArea.Top - pd.Controller.Bounds.Top);
					Size offset = new Size(0, -pd.Controller.Bounds.Height + allowedMoveUp);
					if (bottomFormController != null)
					{
						if (bottomFormController.Bounds.Left > this.mWorkingArea.Right)
						{
							offset.Width = this.mWorkingArea.Right - bottomFormController.Bounds.Width 
								- bottomFormController.Bounds.Left;
						}
						if (bottomFormController.Bounds.Right < this.mWorkingArea.Left)
						{
							offset.Width = bottomFormController.Bounds.Width 
								+ this.mWorkingArea.Left - bottomFormController.Bounds.Right;
						}
					}

					for (int i = index + 1; i < composite.Controllers.Count; i++)
					{
						PaletteController currentController = composite.Controllers[i];
						currentController.ChangeControllerLoaction(offset);
					}
					
					composite.Controllers.Remove(pd.Controller);
					// A stack left with one controller is dropped, so that controller becomes
					// standalone.
					if (composite.Controllers.Count <= 1)
					{
						PaletteManager.mCompositePaletteControllers.Remove(composite);
						composite = null;
						return;
					}
					if (topFormController != null && bottomFormController != null)
					{
						// If the neighbours that were above and below the closed palette still
						// overlap horizontally the stack stays whole. Otherwise controllers below
						// the upper neighbour are split into their own stack.
						if (!(topFormController.Bounds.Left > bottomFormController.Bounds.Right 
							|| topFormController.Bounds.Right < bottomFormController.Bounds.Left))
						{
							return;
						}
						this.ProcessTopToBottomDockOff(bottomFormController, topFormController);
					}
				}
			}
		}

		private void PaletteOpened(object sender, EventArgs e)
		{
			PaletteDesc pd = (PaletteDesc)sender;

			if (pd != null && pd.Controller != null)
			{
				PaletteManager.mPaletteControllers.Add(pd.Controller);
				pd.Controller.IsAllowAnchoring = PaletteManager.mIsAnchoringAllowed;

				pd.Controller.ControllerPosChanging += new BorderChangingEventHandler(this.ControllerPosChanging);
				pd.Controller.StartPosChanging += new BorderChangingEventHandler(this.ControllerStartPosChanging);
				pd.Controller.EndPosChanging += new BorderChangingEventHandler(this.ControllerEndPosChanging);

				pd.PaletteActivated += new EventHandler(this.PaletteActivated);
				pd.PaletteDeactivate += new EventHandler(this.PaletteDeactivate);

				// An opened palette becomes the activated one and moves to the end of the use
				// order.
				mActivatedPalette = pd;
				mAnchoringProviders.Add(pd.Controller);
				mOrderedPalettes.Remove(pd);
				mOrderedPalettes.Add(pd);

				// The new palette may already touch a neighbour or the main window, so both
				// docking checks run once at open.
				CheckDockOn(pd.Controller, BorderChangingType.Moving);
				this.CheckMainWindowDock(pd.Controller);
			}
		}

		private void PaletteDeactivate(object sender, EventArgs e)
		{
			PaletteManager.mActivatedPalette = null;
		}

		private void PaletteActivated(object sender, EventArgs e)
		{
			PaletteDesc pd = (PaletteDesc)sender;

			mActivatedPalette = pd;

			// Removing and re-adding moves the palette to the end of the use order without
			// duplicating it.
			this.mOrderedPalettes.Remove(pd);
			this.mOrderedPalettes.Add(pd);
		}


		private void ControllerEndPosChanging(object sender, BorderChangingEventArgs e)
		{
			if (DebugPrinter.DebugCategoryEngaged("PaletteManager"))
			{
				DebugPrinter.WriteLine(sender.ToString() + " end pos changing.");
			}
			// Clearing the flag re-enables the expand, collapse and maximize actions; docking is
			// then decided from the final position.
			mIsPalettePosChanging = false;
			PaletteController controller = (PaletteController)sender;
			this.CheckDockOn(controller, e.ChangingType);
			this.CheckMainWindowDock(controller);
		}

		private void ControllerStartPosChanging(object sender, BorderChangingEventArgs e)
		{
			if (DebugPrinter.DebugCategoryEngaged("PaletteManager"))
			{
				DebugPrinter.WriteLine(sender.ToString() + " start pos chaning.");
			}
			mIsPalettePosChanging = true;
			PaletteController controller = (PaletteController)sender;

			CompositePaletteController parent = GetParentController(controller);
			if (parent != null)
			{
				// Bringing stack members to front from last to first leaves the top one frontmost.
				// Then the dragged form takes focus.
				for (int i = parent.Controllers.Count - 1; i >= 0; i--)
				{
					if (parent.Controllers[i].Form != null)
					{
						parent.Controllers[i].Form.BringToFront();
					}
				}
				controller.Form.Focus();
			}

			// Dragging a controller that is not the top of its stack splits it and everything
			// below into a separate stack.
			this.CheckDockOff(controller, e.ChangingType);
		}

		/// <summary>
		/// In both calls from CheckDockOn, the first argument is the controller whose top meets the
		/// second's bottom. The second controller's stack, created if missing, absorbs the first
		/// controller or its whole stack, and the emptied stack is unregistered. When both already
		/// share a stack only the sort runs.
		/// </summary>
		private void ProcessTopToBottomDockOn(IAnchoringProvider from, IAnchoringProvider to)
		{
			PaletteController topController = from as PaletteController;
			PaletteController bottomController = to as PaletteController;
			
			if (topController == null || bottomController == null)
			{
				return;
			}

			CompositePaletteController bottomComposite = GetParentController(bottomController);
			if (bottomComposite == null)
			{
				bottomComposite = new CompositePaletteController();
				bottomComposite.Controllers.Add(bottomController);

				PaletteManager.mCompositePaletteControllers.Add(bottomComposite);
			}

			CompositePaletteController topComposite = GetParentController(topController);
			if (topComposite == null)
			{
				bottomComposite.Controllers.Add(topController);
			}
			else if (topComposite != bottomComposite)
			{
				// Walking backwards with RemoveAt keeps the remaining indices valid while entries
				// move over.
				for (int i = topComposite.Controllers.Count - 1; i >= 0; i-- )
				{
					PaletteController controller = topComposite.Controllers[i];
					topComposite.Controllers.RemoveAt(i);
					bottomComposite.Controllers.Add(controller);
				}

				PaletteManager.mCompositePaletteControllers.Remove(topComposite);
			}

			bottomComposite.Controllers.Sort(new PaletteManager.CompositeControllerCompare());
		}

		/// <summary>
		/// Linear scan over every stack and member; returns the first stack containing the
		/// controller, or null when it is standalone.
		/// </summary>
		private static CompositePaletteController GetParentController(PaletteController controller)
		{
			CompositePaletteController composite = null;
			foreach (CompositePaletteController com in PaletteManager.mCompositePaletteControllers)
			{
				List<PaletteController> controllers = com.Controllers;


				bool find = false;
				foreach (PaletteController controller2 in controllers)
				{
					if (controller2 == controller)
					{
						find = true;
					}
				}

				if (find)
				{
					composite = com;
					break;
				}
			}

			return composite;
		}

		/// <summary>
		/// Removes entries from the end of the first argument's stack until it reaches the second
		/// argument, which stays with everything above it. Example: stack [A, B, C, D] with B as
		/// second argument moves C and D into a new registered stack. With C as second argument
		/// only D leaves and stays standalone, since one-member stacks are not registered. A stack
		/// left with one controller is unregistered.
		/// </summary>
		private void ProcessTopToBottomDockOff(IAnchoringProvider from, IAnchoringProvider to)
		{
			PaletteController topController = from as PaletteController;
			PaletteController bottomController = to as PaletteController;
			if (topController == null || bottomController == null)
			{
				return;
			}

			CompositePaletteController composite = GetParentController(topController);
			if (composite != null)
			{
				List<PaletteController> controllers = composite.Controllers;
				CompositePaletteController lowerComposite = new CompositePaletteController();
				for (int i = controllers.Count - 1; i >= 0; i--)
				{
					PaletteController currentController = controllers[i];
					if (currentController == bottomController)
					{
						break;
					}
					controllers.RemoveAt(i);
					lowerComposite.Controllers.Add(currentController);
				}
				if (lowerComposite.Controllers.Count > 1)
				{
					lowerComposite.Controllers.Sort(new PaletteManager.CompositeControllerCompare());
					PaletteManager.mCompositePaletteControllers.Add(lowerComposite);
				}
				
				if (composite.Controllers.Count == 1)
				{
					PaletteManager.mCompositePaletteControllers.Remove(composite);
					composite = null;
				}
			}
		}

		private void ControllerPosChanging(object sender, BorderChangingEventArgs e)
		{
			PaletteController controller = (PaletteController) sender;
			// Only moving, resizing, expanding and collapsing are handled; other change types are
			// ignored.
			switch (e.ChangingType)
			{
				case BorderChangingType.Moving:
					this.ProcessPaletteMoving(controller, e);
					break;
				case BorderChangingType.Resizing:
					this.ProcessPaletteResizing(controller, e);
					break;
				case BorderChangingType.Expanding:
					this.ProcessPaletteExpanding(controller, e);
					break;
				case BorderChangingType.Collapsing:
					this.ProcessPaletteCollapsing(controller, e);
					break;
			}
		}

		private void ProcessPaletteMoving(PaletteController controller, BorderChangingEventArgs e)
		{
			Rectangle newBounds = e.ExpectBounds;

			// A manual move or resize clears NeedUpdateOwnerLocation, so a later collapse no
			// longer pulls the palette back toward the location saved when it expanded.
			controller.Form.Palette.NeedUpdateOwnerLocation = false;
			foreach (IAnchoringProvider provider in this.mAnchoringProviders)
			{
				// ExpectBounds is updated after each provider, and newBounds is overwritten each
				// time, so the last applicable provider's result is the one applied.
				if (this.CanAnchor(controller, provider, e))
				{
					provider.ProcessAnchoring(controller, mDockDistance, e.Direction, out newBounds);
					controller.ExpectBounds = newBounds;
				}
			}

			this.UpdatePaletteBounds(controller, newBounds);
		}

		private void ProcessPaletteResizing(PaletteController controller, BorderChangingEventArgs e)
		{
			Rectangle newBounds = e.ExpectBounds;

			// Same pipeline as moving; the difference is in CanAnchor, which only applies stack
			// ordering when the top edge is being resized.
			controller.Form.Palette.NeedUpdateOwnerLocation = false;
			foreach (IAnchoringProvider provider in this.mAnchoringProviders)
			{
				if (this.CanAnchor(controller, provider, e))
				{
					provider.ProcessAnchoring(controller, mDockDistance, e.Direction, out newBounds);
					controller.ExpectBounds = newBounds;
				}
			}

			this.UpdatePaletteBounds(controller, newBounds);
		}

		private void ProcessPaletteExpanding(PaletteController controller, BorderChangingEventArgs e)
		{
			PaletteForm topForm = controller.Form;
			PaletteForm bottomForm = topForm;
			PaletteForm firstForm = topForm;
			Palette currrentPalette = topForm.Palette;
			Point oldBottomRight = new Point(topForm.Right, topForm.Bottom);

			CompositePaletteController parent = GetParentController(controller);
			if (parent != null)
			{
				// For a stacked palette the stack's bottom decides whether the screen edge is
				// crossed, and its first form decides the top limit.
				bottomForm = parent.Controllers[parent.Controllers.Count - 1].Form;
				firstForm = parent.Controllers[0].Form;

				oldBottomRight.X = bottomForm.Right;
				oldBottomRight.Y = bottomForm.Bottom;
			}

			Size offset = new Size(0, 0);
			// The step height is negative while expanding (old minus new content height). Example:
			// with the working area bottom at 1040, a step height of -20 and the stack bottom at
			// 1030, the bottom would end 10 past the edge. The offset height is then max(1040 - 1030
			// - 20, -20) = -10, a shift up by 10.
			bool bNeedOffset = this.mWorkingArea.Bottom <= oldBottomRight.Y 
				- currrentPalette.SizeChangingStep.Height 
				&& this.mWorkingArea.Bottom >= oldBottomRight.Y;

			bool bOutOfTopBound = false;

			if (parent != null)
			{
				bOutOfTopBound = firstForm.Top < this.mWorkingArea.Top;
			}
			else
			{
				bOutOfTopBound = topForm.Top < this.mWorkingArea.Top;
			}

			if (bNeedOffset)
			{
				// The location is saved only on the first expansion that needs a shift, so the
				// collapse path can walk back to where the palette started.
				if (!currrentPalette.NeedUpdateOwnerLocation)
				{
					currrentPalette.NeedUpdateOwnerLocation = true;
					currrentPalette.OwnerOriginalLoaction = controller.Form.Location;
				}

				// When the top is already above the working area, no upward shift is made, since
				// that would push it further out.
				if (bOutOfTopBound)
				{
					offset.Height = 0;
				}
				else
				{
					offset.Height = Math.Max( this.mWorkingArea.Bottom - oldBottomRight.Y 
						+ currrentPalette.SizeChangingStep.Height, 
						currrentPalette.SizeChangingStep.Height);

					// Clamps so the stack's top stays in the working area. Example: first form top
					// 5, working top 0 and offset -10 give an offset of -5.
					if (firstForm.Top + offset.Height < this.mWorkingArea.Top)
					{
						offset.Height = this.mWorkingArea.Top - firstForm.Top;
					}
				}
			}
			else
			{
				currrentPalette.NeedUpdateOwnerLocation = false;
				offset.Height = 0;
			}

			this.UpdateAttachedPalettesLocation(controller, offset);
			controller.UpdateFormLocation(offset);
		}

		/// <summary>
		/// Moves the palette back down by one step per collapse until it reaches the location saved
		/// while expanding. Example: saved y 500, top 470 and step 20: 490 is below 500, so +20;
		/// then 510 is not, so the offset is 500 - 490 = 10 and the palette ends at 500. Without a
		/// saved location the offset is zero.
		/// </summary>
		private void ProcessPaletteCollapsing(PaletteController controller, BorderChangingEventArgs e)
		{
			PaletteForm topForm = controller.Form;
			Palette currrentPalette = topForm.Palette;

			Size offset = new Size(0, 0);

			if (currrentPalette.NeedUpdateOwnerLocation)
			{
				if (topForm.Top + currrentPalette.SizeChangingStep.Height 
					< currrentPalette.OwnerOriginalLoaction.Y)
				{
					offset.Height = currrentPalette.SizeChangingStep.Height;
				}
				else
				{
					offset.Height = currrentPalette.OwnerOriginalLoaction.Y - controller.Form.Top;
				}
			}
			
			controller.UpdateFormLocation(offset);
			this.UpdateAttachedPalettesLocation(controller, offset);
		}

		/// <summary>
		/// Palettes above move by the same offset, and only when that offset is non-zero. Palettes
		/// below move by the change of this palette's bottom edge. Example: step -20 and offset -10
		/// while expanding: the palette grows 20 and moves up 10, so those below shift down 10.
		/// </summary>
		private void UpdateAttachedPalettesLocation(PaletteController controller, Size offset)
		{
			Palette currrentPalette = controller.Form.Palette;
			CompositePaletteController composite = GetParentController(controller);

			if (composite != null)
			{
				int index = composite.Controllers.IndexOf(controller);

				if (offset.Height != 0)
				{
					for (int i = index - 1; i >= 0; i--)
					{
						composite.Controllers[i].ChangeControllerLoaction(offset);
					
					}
				}

				for (int i = index + 1; i < composite.Controllers.Count; i++)
				{
					composite.Controllers[i].ChangeControllerLoaction(
						new Size(0, -currrentPalette.SizeChangingStep.Height + offset.Height));
				}
			}
		}

		private void CheckDockOn(PaletteController from, BorderChangingType type)
		{
			//check vertical bottom dock
			Rectangle fromRect = from.Bounds;
			CompositePaletteController composite = GetParentController(from);
			if (composite != null)
			{
				// When the palette below no longer overlaps horizontally, everything below this
				// controller is split off and its stack membership is looked up again.
				int index = composite.Controllers.IndexOf(from);
				if (index < composite.Controllers.Count - 1)
				{
					PaletteController unlockController = composite.Controllers[index + 1];
					if (fromRect.Left > unlockController.Bounds.Right 
						|| fromRect.Right < unlockController.Bounds.Left)
					{
						this.ProcessTopToBottomDockOff(unlockController, from);
						composite = GetParentController(from);
					}
				}
			}
			// Joins the first controller whose bottom exactly meets this one's top with horizontal
			// overlap, provided that controller is standalone or the bottom of its stack.
			foreach (PaletteController controller in PaletteManager.mPaletteControllers)
			{
				if (controller == from)
				{
					continue;
				}

				Rectangle toRect = controller.Bounds;
				bool bXBetween = fromRect.Left <= toRect.Right && fromRect.Right >= toRect.Left;
				if (fromRect.Top == toRect.Bottom && bXBetween)
				{
					CompositePaletteController parent = GetParentController(controller);
					if (parent == null || controller == parent.Controllers[parent.Controllers.Count - 1])
					{
						ProcessTopToBottomDockOn(from, controller);
						break;
					}
				}
			}

			//check vertical top dock
			foreach (PaletteController controller in PaletteManager.mPaletteControllers)
			{
				if (controller == from)
				{
					continue;
				}


				Rectangle toRect = controller.Bounds;
				bool bXBetween = fromRect.Left <= toRect.Right && fromRect.Right >= toRect.Left;
				if (fromRect.Bottom == toRect.Top && bXBetween)
				{
					CompositePaletteController parent = GetParentController(controller);
					if (composite == null)
					{
						if (parent == null || controller == parent.MainController)
						{
							ProcessTopToBottomDockOn(controller, from);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only moves and resizes split a stack. The top controller, at index 0, leaves its stack
		/// intact.
		/// </summary>
		private void CheckDockOff(PaletteController controller, BorderChangingType type)
		{
			if (type == BorderChangingType.Resizing || type == BorderChangingType.Moving)
			{
				CompositePaletteController composite = GetParentController(controller);
				if (composite != null)
				{
					int index = composite.Controllers.IndexOf(controller);
					if (index > 0)
					{
						int topIndex = index - 1;
						this.ProcessTopToBottomDockOff(controller, composite.Controllers[topIndex]);
					}
				}
			}
		}

		/// <summary>
		/// Order matters: providers run in this sequence, and later ones can override earlier
		/// snapping results.
		/// </summary>
		private void RegisterDefaultProviders()
		{
			IAnchoringProvider anchorProvider = new WorkAreaAnchoringProvider();
			this.mAnchoringProviders.Add(anchorProvider);
			anchorProvider = new MainWindowAnchoringProvider();
			this.mAnchoringProviders.Add(anchorProvider);
			anchorProvider = new ClientAreaAnchoringProvider();
			this.mAnchoringProviders.Add(anchorProvider);
		}

		/// <summary>
		/// A controller never anchors to itself. When moving, or resizing from the top edge, a
		/// stacked controller may anchor to a stack mate only at or above its own index. Example:
		/// with stack [A, B, C], moving B may use A but not C. Providers that are not controllers,
		/// or belong to other stacks, are always allowed.
		/// </summary>
		private bool CanAnchor(PaletteController controller, IAnchoringProvider provider, BorderChangingEventArgs e)
		{
			if (controller == null || provider == null)
			{
				return false;
			}

			if (provider == controller)
			{
				return false;
			}

			if (e.ChangingType == BorderChangingType.Moving
				|| (e.ChangingType == BorderChangingType.Resizing
				&& (e.Direction & ResizeDirection.Top) != ResizeDirection.None))
			{
				CompositePaletteController composite = GetParentController(controller);
				if (composite == null)
				{
					return provider != controller;
				}

				PaletteController mayProblemController = provider as PaletteController;
				if (mayProblemController != null)
				{
					CompositePaletteController com2 = GetParentController(mayProblemController);
					if (composite == com2)
					{
						return composite.Controllers.IndexOf(controller) >= composite.Controllers.IndexOf(
							mayProblemController);
					}
				}
			}

			return true;
		}

#endregion private methods

        #region LANDEFEN palettes
        /// <summary>
        /// register the palette 
        /// </summary>
        public void RegisterPalette(String type, String actionID, String uiName, String menuItemName, 
                                    String desc, LANDEFEN.UI.CustomControls.PaletteStateInfo initState)
        {
            // Registers a dock palette only while the flag is set. Unlike the other overload, it
            // attaches no opened or closed handlers, does not add to mOrderedPalettes, and does
            // not hand out the shared list.
            bool useNewPalette = Core.CorePreferencesManager.DebugFlag["UseNewPalettes"];
            if (useNewPalette)
            {
                DockPaletteDesc pd;

                pd = new DockPaletteDesc(type, actionID, uiName, menuItemName, desc, initState);                

                msPalettes.Add(pd);
            }
        }

        #endregion LANDEFEN palettes
    }
}

using System;
using System.Threading;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.Display;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	// UI's that handle notification
	/// <summary>
	/// Base command executor implementaion. Implements update of display on command completion. All update happens outside 
	/// the command operation and so can set locks when dealing with different datamodels
	/// </summary>
	abstract class BaseExecutor : ActionExecutor		
	{
		public override object Invoke(object ui)
		{
			object action = base.Invoke(ui);
			AActionItem cmd = base.GetActionForUIInstance(ui);
			// A redraw is requested only when the action item asks for automatic update handling.
			// It runs after base.Invoke returns, so it is outside the command itself.
			if (cmd.AutoSuspendResumeUpdate)
			{
				// update the drawings in this form
				AppApi.App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.REDRAW_SELECT_COPY); // just select copy
			}

			return action;
		}

		public override void SetIconIndex(object item, int index)
		{
			// no need
		}
	}

	/// <summary>
	/// Executor for commands that display as menu items
	/// </summary>
	[ActionExecutorAttribute(typeof(System.Windows.Forms.MenuItem))]
	class MenuCommandExecutor : BaseExecutor
	{
		public override void UIInstanceAdded(object item, AActionItem cmd)
		{
			MenuItem menuItem = (MenuItem)item;
			EventHandler menuCallback = new EventHandler(this.DisposedHander);
			menuItem.Disposed += menuCallback;

			EventHandler callback = new EventHandler(this.menuItem_Click);
			menuItem.Click += callback;
			base.UIInstanceAdded(item, cmd);
		}

		private void DisposedHander(object sender, EventArgs args)
		{
			base.UIInstanceRemoved(sender);
		}

		public override void Enable(Object item, bool bEnable)
		{
			MenuItem menuItem = (MenuItem)item;
			// The property is written only when it differs, so repeated enable updates do not set
			// it again.
			if (menuItem.Enabled != bEnable)
				menuItem.Enabled = bEnable;
		}

		public override void Check(Object item, bool bCheck)
		{
			MenuItem menuItem = (MenuItem)item;
			if (menuItem.Checked != bCheck)
				menuItem.Checked = bCheck;
		}

		private void menuItem_Click(object sender, EventArgs e)
		{
			// Pending window updates are flushed before the command runs, so the screen is current
			// when the action starts.
			App.ForceUpdateWindows();
			Invoke(sender);

			RecordActionForCIP(sender);
		}

		private void RecordActionForCIP(object sender)
		{
			AActionItem ai = GetActionForUIInstance(sender);
			if (ai == null) return;

			//  This is the new way of doing waypoints
            string[] parameterNames = new string[] { "AMenuCommand::ID", "ACommand::TimeStamp" };
            object[] parameterValues =  new object[] { ai.ID, Core.CIPManager.TimeStamp };
            
            Core.CIPManager.RegisterWaypoint("WCommand", "SCommand", parameterNames, parameterValues);
		}
	}

	/// <summary>
	/// Executor for commands that display as toolbar items
	/// </summary>
	[ActionExecutorAttribute(typeof(System.Windows.Forms.ToolBarButton))]
	class ToolbarCommandExecutor : BaseExecutor
	{
		public override void UIInstanceAdded(object item, AActionItem cmd)
		{
			ToolBarButton button = (ToolBarButton)item;

			ToolBarButtonClickEventHandler callback = new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			
			EventHandler menuCallback = new EventHandler(this.DisposedHander);
			button.Disposed += menuCallback;

			base.UIInstanceAdded(item, cmd);
		}

		private void DisposedHander(object sender, EventArgs args)
		{
			base.UIInstanceRemoved(sender);
		}

		public override void Enable(Object item, bool bEnable)
		{
			ToolBarButton button = (ToolBarButton)item;
			if (button.Enabled != bEnable)
				button.Enabled = bEnable;
		}

		public override void Check(Object item, bool bCheck)
		{
			ToolBarButton button = (ToolBarButton)item;
			// Check forces the toggle style, because Pushed only gives a held-down look for toggle
			// buttons.
			button.Style = ToolBarButtonStyle.ToggleButton;

			if (button.Pushed != bCheck)
				button.Pushed = bCheck;
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs args)
		{
			Invoke(sender);
		}
	}

	[ActionExecutorAttribute(typeof(PushButton))]
	class PushButtonCommandExecutor : BaseExecutor
	{
		public override void UIInstanceAdded(object item, AActionItem cmd)
		{
			PushButton button = (PushButton)item;
			EventHandler callback = new EventHandler(this.pushbutton_Click);
			button.Disposed += new EventHandler(DisposedHander);
			button.Click += callback;
			base.UIInstanceAdded(item, cmd);
		}

		private void DisposedHander(object sender, EventArgs args)
		{
			base.UIInstanceRemoved(sender);
		}

		public override void Enable(Object item, bool bEnable)
		{
			PushButton button = (PushButton)item;
			if (button.Enabled != bEnable)
				button.Enabled = bEnable;
		}

		public override void Check(Object item, bool bCheck)
		{
			PushButton button = (PushButton)item;
			button.Checked = bCheck;
		}

		//// when the PushButton is clicked
		private void pushbutton_Click(object sender, EventArgs args)
		{
			// Invoke may return a menu or an action group. In either case the result is shown as a
			// drop-down under the button instead of running a command.
			object action = Invoke(sender);
			
			MenuItem menu;
			if(action is MenuItem)
			{
				menu = (MenuItem)action;
			}
			else if(action is ActionGroup)
			{
				menu = ActionGroupManager.ConvertToMenu((ActionGroup)action);
			}
			else
			{
				menu = null;
			}

			// need to create a new context menu from a child collection as the original
			// parent menu cannot be used as a context menu.

            if (menu != null)
            {
                ContextMenu ctxMenu = MenuUtil.CreateContextMenu(menu);
                PushButton button = (PushButton)sender;
                ctxMenu.Show(button, button.GetPopupMenuLocation());
            }
		}

		public override void SetIconIndex(object item, int index)
		{
			PushButton button = (PushButton)item;

			V12Icon icon = button.Icon;
			if (icon != null)
				icon.ImageIndex = index;

			button.Invalidate();
		}
	}

	[ActionExecutorAttribute(typeof(ToggleButton))]
	class ToggleButtonCommandExecutor : BaseExecutor
	{
		public override void UIInstanceAdded(object item, AActionItem cmd)
		{
			ToggleButton button = (ToggleButton)item;
			EventHandler callback = new EventHandler(this.pushbutton_Click);
			button.Disposed += new EventHandler(DisposedHander);
			button.Click += callback;
			base.UIInstanceAdded(item, cmd);
		}

		private void DisposedHander(object sender, EventArgs args)
		{
			base.UIInstanceRemoved(sender);
		}

		public override void Enable(Object item, bool bEnable)
		{
			ToggleButton button = (ToggleButton)item;
			if (button.Enabled != bEnable)
				button.Enabled = bEnable;
		}

		public override void Check(Object item, bool bCheck)
		{
			ToggleButton button = (ToggleButton)item;
			button.Checked = bCheck;
		}

		//// when the ToggleButton is clicked
		private void pushbutton_Click(object sender, EventArgs args)
		{
			Invoke(sender);
		}
	}

	/// <summary>
	/// Executor for commands that come from keyboard shortcuts
	/// </summary>
	[ActionExecutorAttribute(typeof(ActionItemShortcut))]
	class ShortcutCommandExecutor : BaseExecutor
	{
		private System.Threading.Timer mTimer = null;

		public override void UIInstanceAdded(object item, AActionItem cmd)
		{
			ActionItemShortcut sc = (ActionItemShortcut)item;
			KeypressInvokeHander callback = new KeypressInvokeHander(this.InvokeHandler);
			sc.Invoked += callback;
			base.UIInstanceAdded(item, cmd);
		}

		public override void Enable(Object item, bool bEnable)
		{
			// no ui item so cannot change anything
		}

		public override void Check(Object item, bool bCheck)
		{
			// no ui item so cannot change anything
		}

		private void InvokeStickyKey(object sender)
		{
			try
			{
				ActionItemShortcut sc = (ActionItemShortcut)sender;

				// prevent multiple invokation when sticky key
				if (sc.KeypressInterval >= 0)
					return;

				// Calculate duration it takes last command to complete
				int duration = sc.StickyKeyInterval;
				// A stored interval of 0 becomes 1, so the interval is always non-negative after
				// this. The guard above then treats the key as already invoked.
				sc.KeypressInterval = (duration == 0) ? 1 : duration;	// Determines if key is sticky


				// This method can run on a thread-pool timer thread, so the command is marshalled
				// to the UI thread of the top-level form.
				if (AppApi.App.TopLevelForm.InvokeRequired)
				{
					AppApi.App.TopLevelForm.Invoke(new MethodInvoker(delegate() { Invoke(sender); })); // invoke the timing logic
				}
				else
				{
					Invoke(sender); // invoke the timing logic
				}
			}
			finally
			{
				// The timer reference is cleared even if Invoke throws, so the next key-down can
				// arm a new timer.
				mTimer = null;
			}
		}

		private void InvokeHandler(object sender, KeypressInvokeArgs args)
		{
			ActionItemShortcut sc = (ActionItemShortcut)sender;

			RecordActionForCIP(sc.ActionItem);

			// Handle sticky key timing to determine when action is to be invoked and if key releases should be
			// ignored / included as part of the same command as previous key press.
			if (sc.IsStickyKey)
			{
				if (args.KeyState == KeyState.KeyUp)
				{
					// A key-up that comes sooner than the sticky interval counts as part of the
					// previous key press.
					if (sc.KeypressInterval < sc.StickyKeyInterval)
					{
						// Ignore when Modifiers are released as part of the same command as last key press
						if (sc.VirtKey != Win32.VK_CONTROL && // vkCtrl
							sc.VirtKey != 0x12 && // vkAlt
							sc.VirtKey != 0x10)   // vkShift
						{
							sc.KeyState = KeyState.KeyDown;
							sc.KeypressInterval = 0;
							Invoke(sender);	// Invoke command when another key is released, but too fast
						}

						return;
					}
				}
				else
				{
                    if (mTimer == null)
                    {
                        // Int32.MinValue marks an invocation as pending. It is negative, so it
                        // passes the guard in InvokeStickyKey until that method stores a real
                        // interval.
                        sc.KeypressInterval = Int32.MinValue;

                        if (sc.StickyKeyInterval != 0)
                        {
							// The first delay is a tenth of the sticky interval; for example, 200
							// becomes 20 ms. The period is infinite, so the timer fires only once.
							mTimer = new System.Threading.Timer(this.InvokeStickyKey, sender,
								sc.StickyKeyInterval / 10, Timeout.Infinite);
                        }
                        else
                            InvokeStickyKey(sender);
                    }

					return;
				}
			}

			object action = Invoke(sender);

			MenuItem menu;
			if(action is MenuItem)
			{
				menu = (MenuItem)action;
			}
			else if(action is ActionGroup)
			{
				menu = ActionGroupManager.ConvertToMenu((ActionGroup)action);
			}
			else
			{
				menu = null;
			}

			if (menu != null)
			{
				// Need to check if this is keydown or keyup. If keydown
				// need to wait for the key up notification before showing the menu
				// at the mouse pointer coordinates
				if (args.KeyState == KeyState.KeyDown)
				{
					// A menu opened on key-down would be shown before the key is released, so
					// showing it is put off until key-up arrives.
					sc.WantsKeyUpNotification = true;
					return;
				}

				// need to create a new context menu from a child collection as the original
				// parent menu cannot be used as a context menu.
				// Make it show at the mouse pointer coordinates
				ContextMenu ctxMenu = MenuUtil.CreateContextMenu(menu);

				System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
				// Cursor.Position is in screen coordinates, but ContextMenu.Show expects
				// coordinates relative to the control it is given.
				p = AppApi.App.TopLevelForm.PointToClient(p);
				ctxMenu.Show(AppApi.App.TopLevelForm, p);
			}
		}

		private void RecordActionForCIP(AActionItem ai)
		{
			if (ai == null) return;

			//  This is the new way of doing waypoints
            string[] parameterNames = new string[] { "AKeyboardCommand::ID", "ACommand::TimeStamp" };
            object[] parameterValues = new object[] { ai.ID, Core.CIPManager.TimeStamp};
            
            Core.CIPManager.RegisterWaypoint("WCommand", "SCommand", parameterNames, parameterValues);
		}
	}
}

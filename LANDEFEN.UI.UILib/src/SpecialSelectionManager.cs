/*
 * Runs a modal, in-place object-picking session in the active viewport for the layer tools (turn
 * layer off, make layer current, isolate layer), plus a stack of tables that callers push and pop
 * for isolate state. A caller installs the message filter once, then calls EnterSelection,
 * StartSelection and ExitSelection in that order. StartSelection pumps the message loop while
 * ViewportMessageFilter intercepts keyboard and mouse messages, hit-tests under the cursor, and
 * either adds a node to the shared SelectedNodes list or starts a rubber-band drag handled by
 * SelectDragHandler. On Windows versions with major number above 5 the drag frame is a borderless
 * DragRectForm overlay; on older ones it is XOR-drawn on the viewport.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Components.DeviceManager;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.UI.CustomControls;

using HitRegion = LANDEFEN.Components.DeviceManager.HitRegion;
using Point = System.Drawing.Point;
using Point2 = LANDEFEN.MathLib.Point2;
using Box2 = LANDEFEN.MathLib.Box2;
using HitItems = LANDEFEN.Display.HitItems;
using HitNode = LANDEFEN.Display.HitNode;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// All state lives in static fields, so only one selection session can run at a time, and each
    /// entry point works on the same filter and lists.
    /// </summary>
    public static class SpecialSelectionManager
    {
        /// <summary>
        /// Exposes the shared list itself, not a copy; left-clicks and window drags append to it,
        /// and ExitSelection clears it after un-highlighting each node.
        /// </summary>
        public static List<AEntityNode> SelectedNodes
        {
            get { return msSelectedNodes; }
        }

        /// <summary>
        /// Lets outside code end a running StartSelection loop, which then returns Cancel. Clicks
        /// outside the viewport also set the underlying field.
        /// </summary>
        public static bool ForceQuitMessageLoop
        {
            get { return msForceQuit; }
            set { msForceQuit = value; }
        }

        /// <summary>
        /// True when at least one table has been pushed; callers can use it before PopIsolateStack
        /// or PeekIsolateStack, which throw on an empty Stack.
        /// </summary>
        public static bool IsolateStackValid { get { return msIsolateStack.Count > 0; } }

        /// <summary>
        /// Assigning null installs a fresh empty stack, so the field is never null. Replacing the
        /// stack does not raise IsolateStackChanged.
        /// </summary>
        public static Stack IsolateStack
        {
            get { return msIsolateStack; }
            set 
            { 
                if( value == null)
                {
                    msIsolateStack = new Stack();
                }
                else
                {
                    msIsolateStack = value;
                }
            }
        }

        /// <summary>
        /// Raises IsolateStackChanged after the push, so handlers already see the new top.
        /// </summary>
        public static void PushIsolateStack( Hashtable table)
        {
            msIsolateStack.Push(table);
            OnIsolateStackChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Throws InvalidOperationException when the stack is empty. Because of the as-cast, an
        /// entry that is not a Hashtable comes back as null, though it is still removed and the
        /// event still fires.
        /// </summary>
        public static Hashtable PopIsolateStack()
        {
            Hashtable table = msIsolateStack.Pop() as Hashtable;
            OnIsolateStackChanged(EventArgs.Empty);
            return table;
        }

        /// <summary>
        /// Reads the top without removing it and raises no event; it throws on an empty stack, like
        /// Pop.
        /// </summary>
        public static Hashtable PeekIsolateStack()
        {
            return msIsolateStack.Peek() as Hashtable;
        }

        /// <summary>
        /// Raised only by PushIsolateStack and PopIsolateStack, with a null sender because the
        /// class is static.
        /// </summary>
        public static event EventHandler IsolateStackChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler detaching between the null test and
        /// the call cannot cause a null invocation.
        /// </summary>
        private static void OnIsolateStackChanged(EventArgs args)
        {
            EventHandler handler = IsolateStackChanged;
            if (handler != null)
            {
                handler(null, args);
            }
        }

        /// <summary>
        /// Must run before EnterSelection, StartSelection or ExitSelection, since each of them
        /// dereferences msFilter. Calling it again adds another filter to the application and
        /// leaves the previous one installed.
        /// </summary>
        public static void InstallMessageFilter()
        {
            msFilter = new ViewportMessageFilter();
            Application.AddMessageFilter(msFilter);
        }

        /// <summary>
        /// Prepares a session without starting input capture. It records the command, the control
        /// to refocus afterwards, and the viewport, and saves the cursor and status text that
        /// ExitSelection restores.
        /// </summary>
        public static void EnterSelection( LayerToolsType command)
        {
            msFilter.CommandType = command;
            // Form.ActiveForm is null when the application has no active window; in that case no
            // control is refocused when Enter or Escape ends the session.
            Form topForm = Form.ActiveForm;

            if (topForm != null)
            {
                msFilter.FocusedControl = topForm.ActiveControl;
            }

            // The viewport must be set here, before StartSelection, because the filter's Enable
            // setter subscribes to this viewport's ContextMenuChanged event.
            msFilter.Viewport = App.ActiveViewport;
            msFilter.Viewport.Focus();
            // Saved before SetCursorAndToolTip starts swapping in tool cursors and status messages
            // during mouse moves.
            msOrignalCursor = App.ActiveViewport.Cursor;
            msOrignalStatusText = App.StatusBar.Status;
            // Switches off the action manager as a whole, then EnableNeededActions turns back on
            // only the named actions, such as undo, redo and the layer tools, for the length of
            // the session.
            if (Core.ActionManager.CanEnabled)
            {
                Core.ActionManager.CanEnabled = false;
            }
            EnableNeededActions();

            // Only the V12StatusBar variant has status buttons; for any other status bar this step
            // is skipped, and ExitSelection skips the matching re-enable.
            V12StatusBar v12StatusBar = App.StatusBar as V12StatusBar;
            if (v12StatusBar != null)
            {
                v12StatusBar.SetStatusButtonState(false);
            }

        }

        /// <summary>
        /// Blocks the caller while it keeps pumping messages, and returns the filter's final
        /// status: Finish, Cancel, or Continue when it stopped because a node was picked.
        /// </summary>
        public static LayerToolsStatus StartSelection()
        {

            try
            {
                // Turning the filter on also hooks the viewport context menu, so the Enter and
                // Cancel items are added whenever the menu is replaced during the loop.
                msFilter.Enable = true;
                msForceQuit = false;

                // Exits as soon as the filter leaves Continue (Enter, Escape, a menu item, or a
                // click outside the viewport) or once at least one node has been picked by a click
                // or a window drag.
                while ((msFilter.Status == LayerToolsStatus.Continue) && (msSelectedNodes.Count == 0))
                {
                    // Checked before pumping, so a force-quit set by an outside click during the
                    // previous DoEvents ends the loop on the next pass.
                    if (msForceQuit)
                    {
                        msFilter.Enable = false;
                        return LayerToolsStatus.Cancel;
                    }

                    // Message pumping happens here, and the filter's handlers run from this call.
                    // The 10 ms sleep keeps the polling loop from spinning a core at full load.
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                // Runs on every exit path, including exceptions, so the filter never stays enabled
                // and keeps swallowing input after the loop ends.
                msFilter.Enable = false;
            }

            // After an early stop caused by a picked node, Status is still Continue; the caller
            // tells this apart from the other outcomes by looking at SelectedNodes.
            return msFilter.Status;
        }

        /// <summary>
        /// Undoes EnterSelection. It must come after StartSelection has returned and the caller has
        /// read SelectedNodes, because that list is cleared here.
        /// </summary>
        public static void ExitSelection()
        {
            if (Core.ActionManager.CanEnabled == false)
            {
                Core.ActionManager.CanEnabled = true;
            }

            // Returns the filter to its defaults: it clears the hover highlight, sets status back
            // to Continue, drops any drag, and re-reads the active viewport.
            msFilter.Reset();

            // Picked nodes may still carry the hover highlight given by SetSelectHighlight, so
            // each is un-highlighted before the list is emptied.
            foreach (AEntityNode entity in msSelectedNodes)
            {
                if (entity.IsHighlighted)
                {
                    entity.IsHighlighted = false;
                }
            }

            // Clearing msStatusTextFlag lets the next session's first mouse move write its tool
            // status message again.
            msSelectedNodes.Clear();
            msStatusTextFlag = false;
            // Restores the values saved in EnterSelection. If ExitSelection ran without a matching
            // EnterSelection, these are null.
            App.StatusBar.Status = msOrignalStatusText;
            App.ActiveViewport.Cursor = msOrignalCursor;
            msOrignalCursor = null;
            msOrignalStatusText = null;
            // Stops any pending tooltip timer and hides any shown tooltip, so neither outlives the
            // session.
            ClearTooltip();
            V12StatusBar v12StatusBar = App.StatusBar as V12StatusBar;
            if (v12StatusBar != null)
            {
                v12StatusBar.SetStatusButtonState(true);
            }
        }

        /// <summary>
        /// Called on every mouse move, on middle and right clicks, and when the cursor leaves the
        /// viewport, so a tooltip only shows after the cursor rests inside the viewport.
        /// </summary>
        public static void ClearTooltip()
        {
            KillTip();
            KillTooltipTimer();
        }

        /// <summary>
        /// Runs on each mouse move inside the viewport. It sets the tool cursor every time, writes
        /// the status text only once per session, and restarts the tooltip delay.
        /// </summary>
        private static void SetCursorAndToolTip( LayerToolsType command)
        {
            string statusMessage = string.Empty;
            string toolTip = string.Empty;

            // Each of the three layer-tool commands has its own cursor and string-table keys; any
            // other command returns at once, changing nothing.
            switch (command)
            {
                case LayerToolsType.TurnLayerOff:
                    App.ActiveViewport.Cursor = msTurnOffCursor;
                    statusMessage = StringTable.GetString("TurnLayerOffStatusBarString");
                    toolTip = StringTable.GetString("TurnLayerOffTooltipString");
                    
                    break;
                case LayerToolsType.MakeLayerCurrent:
                    App.ActiveViewport.Cursor = msMakeCurrentCursor;
                    statusMessage = StringTable.GetString("MakeLayerCurrentStatusBarString");
                    toolTip = StringTable.GetString("MakeLayerCurrentTooltipString");
                   
                    break;
                case LayerToolsType.IsolateLayer:
                    App.ActiveViewport.Cursor = msIsolateCursor;
                    statusMessage = StringTable.GetString("IsolateLayerStatusBarString");
                    toolTip = StringTable.GetString("IsolateLayerTooltipString");
                    
                    break;
                default:
                    return;
            }

            // msStatusTextFlag makes sure the status bar is written only on the first move of a
            // session, not on every mouse message.
            if (msStatusTextFlag == false)
            {
                if (App.StatusBar != null)
                {
                    App.StatusBar.Status = statusMessage;
                }

                msStatusTextFlag = true;
            }

            // Throws away the previous timer and tooltip, then starts a new countdown. Steady
            // movement therefore keeps restarting the delay, and the tip appears only after the
            // cursor pauses for V12ToolTip.StandardDelay milliseconds.
            ClearTooltip();
            msToolTipTimer = new Timer();
            msToolTipTimer.Interval = V12ToolTip.StandardDelay;
            msToolTipTimer.Tick += ToolTipTimer_Tick;
            msToolTipTimer.Start();
            // Setting Tag after Start is fine, because Tick can only fire later, from the message
            // loop.
            msToolTipTimer.Tag = toolTip;
        }

        /// <summary>
        /// Fires once per countdown. It reads the message from the timer's Tag before
        /// KillTooltipTimer drops the reference, then shows the tip.
        /// </summary>
        private static void ToolTipTimer_Tick(object sender, EventArgs e)
        {
            // If the timer has already been cleared, the message stays null and nothing is shown.
            string toolTipMessage = null;
            if (msToolTipTimer != null)
            {
                toolTipMessage = (string)msToolTipTimer.Tag;
            }

            // Stopping the timer here makes the tooltip show only once per countdown, not every
            // interval.
            KillTooltipTimer();

            if (toolTipMessage == null)
            {
                return;
            }
            if (msToolTip == null)
            {
                msToolTip = new V12ToolTip();
            }
            msToolTip.Active = true;
            // Shows the tip for 5000 ms, that is five seconds.
            msToolTip.Show(toolTipMessage, 5000);
        }

        /// <summary>
        /// Hides the tooltip and drops it, so the next tick creates a new V12ToolTip.
        /// </summary>
        private static void KillTip()
        {
            if (msToolTip != null)
            {
                msToolTip.Hide();
                msToolTip.Active = false;
                msToolTip = null;
            }
        }

        private static void KillTooltipTimer()
        {
            if (msToolTipTimer != null)
            {
                msToolTipTimer.Stop();
                msToolTipTimer = null;
            }
        }

        /// <summary>
        /// The indexer result is used without a null test, so each name in msSpecialActionsList
        /// must be registered with the action manager.
        /// </summary>
        private static void EnableNeededActions()
        {
            AActionItem action;
            foreach (string actionName in msSpecialActionsList)
            {
                action = Core.ActionManager[actionName];
                action.CanEnabled = true;
            }
        }
 
        /// <summary>
        /// Sits in the application message queue. While enabled, it consumes input meant for the
        /// viewport (returns true) to drive picking, and lets everything else through (returns
        /// false).
        /// </summary>
        private class ViewportMessageFilter : IMessageFilter
        {
            private AView3D mViewport;
            private LayerToolsType mCommandType;
            /// <summary>
            /// The session outcome that StartSelection polls: Continue keeps the loop running,
            /// Finish and Cancel end it.
            /// </summary>
            private LayerToolsStatus mStatus = LayerToolsStatus.Continue;
            private AEntityNode mSelectHighlight;
            private SelectDragHandler mWindowSelect;
            private bool mEnable;
            /// <summary>
            /// Screen position of the last hover hit test; (-1, -1) means none yet.
            /// MouseMoveHandler uses it to skip repeated moves at the same spot.
            /// </summary>
            private Point mLastClick = new Point(-1, -1);
            /// <summary>
            /// Control that was active on the form when the session began; Enter or Escape returns
            /// focus to it.
            /// </summary>
            private System.Windows.Forms.Control mFocusedControl;

            #region PublicPropertyMethods

            public System.Windows.Forms.Control FocusedControl
            {
                get { return mFocusedControl; }
                set { mFocusedControl = value; }
            }

            public AView3D Viewport
            {
                get { return mViewport; }
                set { mViewport = value; }
            }

            public LayerToolsType CommandType
            {
                set { mCommandType = value; }
            }

            public LayerToolsStatus Status
            {
                get { return mStatus; }
            }

            /// <summary>
            /// Changes only on a real transition, so the ContextMenuChanged handler is attached and
            /// detached exactly once each.
            /// </summary>
            public bool Enable
            {
                get { return mEnable; }
                set
                {
                    if (value != mEnable)
                    {
                        mEnable = value;
                        if (mEnable)
                        {
                            mViewport.ContextMenuChanged += mViewport_ContextMenuChanged;
                        }
                        else
                        {
                            mViewport.ContextMenuChanged -= mViewport_ContextMenuChanged;
                        }
                    }
                }
            }

            #endregion

            /// <summary>
            /// Writes mEnable directly and does not go through the Enable setter.
            /// </summary>
            public void Reset()
            {
                mFocusedControl = null;
                mViewport = App.ActiveViewport;
                mCommandType = LayerToolsType.TurnLayerOff;
                if (mSelectHighlight != null)
                {
                    mSelectHighlight.IsHighlighted = false;
                    mSelectHighlight = null;
                }
                mStatus = LayerToolsStatus.Continue;
                mWindowSelect = null;
                mLastClick = new Point(-1, -1);
                mEnable = false;
            }

            /// <summary>
            /// A return of true drops the message before it reaches any window. Only the listed
            /// keyboard and mouse messages are examined, and only while enabled.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                // When disabled, the filter passes everything through, so normal input works
                // outside StartSelection.
                if (mEnable == false)
                {
                    return false;
                }
                // MessageFromViewport reads Controls[0], so a viewport with no child controls is
                // passed through to avoid an index error.
                if (mViewport == null || mViewport.Controls.Count == 0)
                {
                    return false;
                }

                // Clicks on the status bar itself go through, so its own controls keep working
                // during the session.
                V12StatusBar statusBar = App.StatusBar as V12StatusBar;
                if (statusBar != null && m.HWnd == statusBar.Handle)
                {
                    return false;
                }

                // Keyboard messages are handled whatever window they target, while the mouse
                // handlers first check that the message comes from the viewport's first child
                // control.
                switch (m.Msg)
                {
                    case Win32.WM_KEYDOWN:
                        return KeyDownMessageHandler(ref m);
                    case Win32.WM_KEYUP:
                        return KeyUpMessageHandler(ref m);
                    case Win32.WM_LBUTTONDOWN:
                        return MouseLeftButtonDownHandler(ref m);
                    case Win32.WM_LBUTTONUP:
                        return MouseLeftButtonUpHandler(ref m);
                    case Win32.WM_MOUSEMOVE:
                        return MouseMoveHandler(ref m);
                    case Win32.WM_MBUTTONDOWN:
                        return MouseMiddleButtonDownHandler(ref m);
                    case Win32.WM_RBUTTONDOWN:
                    case Win32.WM_RBUTTONDBLCLK:
                        return MouseRightButtonDownHandler(ref m);
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Drives hover feedback and the live drag rectangle.
            /// </summary>
            private bool MouseMoveHandler(ref Message m)
            {
                // Leaving the viewport drops any pending or shown tooltip, and the message is
                // passed on.
                if (MessageFromViewport(ref m) == false)
                {
                    SpecialSelectionManager.ClearTooltip();
                    return false;
                }
                // Moves made with the middle or right button held are passed on to the viewport
                // untouched, with no hover highlight or drag update.
                if (((int)m.WParam & Win32.MK_MBUTTON) == Win32.MK_MBUTTON
                    || ((int)m.WParam & Win32.MK_RBUTTON) == Win32.MK_RBUTTON)
                {
                    return false;
                }
                // Cursor.Position and mLastClick are both screen coordinates; a move reported at
                // the same spot as the last hit test is swallowed without testing again.
                if (Cursor.Position == mLastClick)
                {
                    return true;
                }

                // During a window drag, moves only update the rubber band; no hover hit test is
                // done, and mLastClick is not updated.
                if (mWindowSelect != null)
                {
                    mWindowSelect.Drag(mViewport, mViewport.PointToClient(Cursor.Position));
                    return true;
                }

                mLastClick = Cursor.Position;

                // Hit-tests a small pick box around the cursor in viewport client coordinates and
                // highlights whichever entity comes first.
                AEntityNode selectNode = HitTestScene(mViewport, mViewport.PointToClient(Cursor.Position));

                if (selectNode != null)
                {
                    SetSelectHighlight(selectNode);
                }
                else
                {
                    ClearSelectHighlight();
                }

                // Runs after every handled move, so the tool cursor is set again each time and the
                // tooltip delay restarts.
                SpecialSelectionManager.SetCursorAndToolTip(mCommandType);

                return true;
            }

            /// <summary>
            /// Compares the message window with the viewport's first child control, which is taken
            /// to be the window that receives the mouse input.
            /// </summary>
            private bool MessageFromViewport( ref Message m)
            {
                return m.HWnd == mViewport.Controls[0].Handle;
            }

            /// <summary>
            /// Ends a window drag: one last Drag updates the rectangle to the release point,
            /// AcceptDrag picks everything inside it, and the handler is dropped.
            /// </summary>
            private bool MouseLeftButtonUpHandler(ref Message m)
            {
                if (MessageFromViewport(ref m) == false)
                {
                    return false;
                }

                Point mousePoint = mViewport.PointToClient(Cursor.Position);

                // Without an active drag, the release is swallowed all the same, so the viewport
                // never sees the matching up for a down this filter consumed.
                if (mWindowSelect != null)
                {
                    
                    mWindowSelect.Drag(mViewport, mousePoint);
                    mWindowSelect.AcceptDrag(mViewport, mousePoint);
                    mWindowSelect = null;
                }
                return true;
            }

            /// <summary>
            /// A middle click inside the viewport passes through and only clears the tooltip. A
            /// middle click anywhere else cancels the session.
            /// </summary>
            private bool MouseMiddleButtonDownHandler(ref Message m)
            {
                // Outside clicks set both the force-quit flag and Cancel, and return false, so the
                // click still reaches its own target.
                if (MessageFromViewport(ref m) == false)
                {
                    SpecialSelectionManager.msForceQuit = true;
                    mStatus = LayerToolsStatus.Cancel;
                    return false;
                }

                SpecialSelectionManager.ClearTooltip();
                return false;
            }

            /// <summary>
            /// A click inside the viewport either picks the entity under the cursor or starts a
            /// rubber-band window.
            /// </summary>
            private bool MouseLeftButtonDownHandler(ref Message m)
            {
                if (MessageFromViewport(ref m) == false)
                {
                    SpecialSelectionManager.msForceQuit = true;
                    mStatus = LayerToolsStatus.Cancel;
                    return false;
                }
                
                // Resets the status on each click inside the viewport.
                mStatus = LayerToolsStatus.Continue;

                Point mousePoint = mViewport.PointToClient(Cursor.Position); 
                

                AEntityNode selectNode = HitTestScene(mViewport, mousePoint ); 

                // A click on empty space starts a window drag for turn-off and isolate.
                // Make-current needs a direct hit, so there an empty click does nothing.
                if (selectNode == null)
                {
                    if (mCommandType != LayerToolsType.MakeLayerCurrent)
                    {
                        mWindowSelect = new SelectDragHandler();
                        mWindowSelect.StartDrag(mViewport, mousePoint);
                    }
                    
                }
                else
                {
                    // Adding a node makes SelectedNodes non-empty, which ends the StartSelection
                    // loop on its next pass, even for commands that leave the status at Continue.
                    SpecialSelectionManager.msSelectedNodes.Add(selectNode);
                    if (mCommandType== LayerToolsType.MakeLayerCurrent)
                    {
                        mStatus = LayerToolsStatus.Finish;
                    }
                }
                
                return true;
            }

            /// <summary>
            /// Right clicks inside the viewport are swallowed for turn-off and make-current. For
            /// isolate they pass through, so the viewport can open its context menu.
            /// </summary>
            private bool MouseRightButtonDownHandler(ref Message m)
            {
                if (MessageFromViewport(ref m) == false)
                {
                    SpecialSelectionManager.msForceQuit = true;
                    mStatus = LayerToolsStatus.Cancel;
                    return false;
                }

                if (mCommandType != LayerToolsType.IsolateLayer)
                {
                    return true;
                }
                SpecialSelectionManager.ClearTooltip();
                return false;
            }

            /// <summary>
            /// Enter finishes and Escape cancels the session, both returning focus to the control
            /// saved in EnterSelection. These keys are consumed whatever window has focus.
            /// </summary>
            private bool KeyDownMessageHandler(ref Message m)
            {
                if ((int)m.WParam == Win32.VK_RETURN )
                {
                    mStatus = LayerToolsStatus.Finish;
                    if (mFocusedControl != null)
                    {
                        mFocusedControl.Focus();
                    }
                    return true;
                }
                if ((int)m.WParam == Win32.VK_ESCAPE)
                {
                    mStatus = LayerToolsStatus.Cancel;
                    if (mFocusedControl != null)
                    {
                        mFocusedControl.Focus();
                    }
                    return true;
                }

                // Ctrl key-down is consumed and keeps the session in Continue. Every other key
                // passes through.
                if ((int)m.WParam == Win32.VK_CONTROL)
                {
                    mStatus = LayerToolsStatus.Continue;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Swallows the Ctrl key-up to match the consumed key-down; every other key-up passes
            /// through.
            /// </summary>
            private bool KeyUpMessageHandler(ref Message m)
            {
                if ((int )m.WParam == Win32.VK_CONTROL)
                    
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Attached only while Enable is true. Each time the viewport gets a new context menu,
            /// Enter and Cancel items are put at its top.
            /// </summary>
            private void mViewport_ContextMenuChanged(object sender, EventArgs e)
            {
                if (mViewport.ContextMenu == null)
                {
                    return;
                }

                // All three items are inserted at index 0, so the final order from the top is
                // Enter, Cancel, then the separator, followed by the menu's own items.
                V12MenuItem separator = new V12MenuItem("-");
                mViewport.ContextMenu.MenuItems.Add(0, separator);

                V12MenuItem cancelMenuItem = new V12MenuItem(StringTable.GetString("CancelMenuItemString"));
                cancelMenuItem.Click += CancelClick;
                mViewport.ContextMenu.MenuItems.Add(0, cancelMenuItem);
                
                V12MenuItem enterMenuItem = new V12MenuItem(StringTable.GetString("EnterMenuItemString"));
                enterMenuItem.Click += EnterClick;
                mViewport.ContextMenu.MenuItems.Add(0, enterMenuItem);

            }

            /// <summary>
            /// Menu clicks only set the status; the polling loop in StartSelection sees the change
            /// on its next pass.
            /// </summary>
            private void EnterClick( object sender, EventArgs e)
            {
                mStatus = LayerToolsStatus.Finish;
            }

            private void CancelClick( object sender, EventArgs e)
            {
                mStatus = LayerToolsStatus.Cancel;

            }

            /// <summary>
            /// Moving from one entity to another un-highlights the old one first, so at most one
            /// entity carries the hover highlight.
            /// </summary>
            private void SetSelectHighlight(AEntityNode node)
            {
                if (mSelectHighlight != node)
                {
                    ClearSelectHighlight();

                    if (node != null)
                    {
                        node.IsHighlighted = true;
                        mSelectHighlight = node;
                    }
                }
            }

            /// <summary>
            /// Also used when the cursor is over empty space; nothing happens when no entity is
            /// highlighted.
            /// </summary>
            public void ClearSelectHighlight()
            {
                if (mSelectHighlight != null)
                {
                    mSelectHighlight.IsHighlighted = false;
                    mSelectHighlight = null;
                }
            }

            /// <summary>
            /// Only the first hit counts. It maps through GetAEntityNode, so a hit inside a block
            /// reference gives the reference, and deleted nodes count as a miss.
            /// </summary>
            private AEntityNode HitTestScene(AView3D viewport, Point point)
            {
                AEntityNode selectNode = null;
                HitItems hitList = EntityHitTest( viewport, point, false);

                if ((hitList != null) && (hitList.List.Count > 0))
                {
                    HitNode node = hitList.List[0] as HitNode;

                    if ((node != null) && (node.Node != null))
                    {
                        selectNode = SelectDragHandler.GetAEntityNode(node);
                    }
                }

                // Covers an empty hit list, a hit with no node, and a node marked deleted; each
                // returns null.
                if ((selectNode == null) || (selectNode.IsDeleted == true))
                {
                    return null;
                }

                return selectNode;
            }
            /// <summary>
            /// Builds a pick-box region around the point, asks the display manager for hits, then
            /// thins the list so later hits on the first hit's document entity are dropped.
            /// </summary>
            public HitItems EntityHitTest(AView3D viewport, Point point, bool needFullList)
            {
                int x = point.X;
                int y = point.Y;
                // Pick box of 4 pixels each way: for the point (100, 50) the box spans (96, 46) to
                // (104, 54).
                Box2 box = new Box2(x - 4, y - 4, x + 4, y + 4);
                HitRegion region = new HitRegion(HitRegion.HitType.PickBox,
                                                 HitRegion.HitDirection.Any, true, 4,
                                                 new Point2(x, y), box);

                // needFullList is passed through unchanged; HitTestScene always passes false.
                HitItems hits = App.DisplayManager.HitTestSceneRegion(viewport.SceneVisualizer,
                                                              1, region, needFullList);

                // remove further hits on the first hit's doc entity
                if ((hits != null) && (hits.List.Count > 1))
                {
                    // Only the first hit's document entity goes into the table, so only repeats of
                    // that one entity are removed. For hits [A, B, A, C], index 1 keeps B, index 2
                    // removes A, index 2 keeps C, giving [A, B, C].
                    int index = 1;
                    bool removeAll = true;
                    Hashtable table = new Hashtable();
                    table.Add(((HitNode)hits.List[0]).HitItem.Item.Entity.DocEntity, false);
                    // Index advances only when nothing was removed, because RemoveAt shifts the
                    // next item into the current slot. The loop stops once the index reaches the
                    // shrinking count.
                    while (removeAll)
                    {
                        if (table.ContainsKey(((HitNode)hits.List[index]).HitItem.Item.Entity.DocEntity))
                        {
                            hits.List.RemoveAt(index);
                        }
                        else
                        {
                            index++;
                        }

                        if (index >= hits.List.Count)
                        {
                            removeAll = false;
                        }
                    }
                }

                return hits;
            }
        }

        /// <summary>
        /// Tracks one rubber-band drag. mStart is in viewport client coordinates, while mRect is
        /// kept in screen coordinates for both the overlay form and the final hit test.
        /// </summary>
        private class SelectDragHandler
        {
            /// <summary>
            /// True while a rectangle is on screen. EraseRect clears it, so an XOR rectangle is
            /// never toggled off twice.
            /// </summary>
            private bool mEraseRect;
            private Rectangle mRect;
            private Point mStart;
            private FrameStyle mLastFrameStyle;
            private DragRectForm mDragForm;

            public SelectDragHandler()
            {}

            /// <summary>
            /// Records the anchor only; nothing is drawn until the first Drag.
            /// </summary>
            public void StartDrag(AView3D viewport, Point location)
            {
                mStart = location;
                mRect = Rectangle.Empty;
            }

            /// <summary>
            /// Removes the frame, then window-selects what lies inside the last drawn rectangle.
            /// The wait cursor is shown during the hit test and the previous cursor is restored
            /// afterwards.
            /// </summary>
            public void AcceptDrag(AView3D viewport, Point location)
            {
                EraseRect(viewport);
                Cursor Oldcursor = App.ActiveViewport.Cursor;
                App.ActiveViewport.Cursor = Cursors.WaitCursor;
                HitItems hitList = null;

                // Drags of 5 pixels or less in both width and height select nothing, so a plain
                // click on empty space picks no objects.
                if (mRect.Width > 5 || mRect.Height > 5)
                {
                    // mRect holds screen coordinates, so it is mapped back to viewport client
                    // coordinates for the hit region.
                    Point location2 = viewport.PointToClient(new Point(mRect.Left, mRect.Top));
                    Point2 location3 = new Point2(location2.X, location2.Y);
                    Box2 bb = new Box2(location2.X, location2.Y,
                                       location2.X + mRect.Width, location2.Y + mRect.Height);
                    // Dragging leftwards (start X to the right of the release X) asks for crossing
                    // selection; dragging rightwards asks for plain window selection.
                    HitRegion hitRegion = new HitRegion(HitRegion.HitType.Window,
                                                        HitRegion.HitDirection.Any,
                                                        GetUseCrossing(location.X), 4,
                                                        location3, bb);

                    hitList = viewport.HitTestSceneRegion(hitRegion, true);
                }

                // Every hit found is appended to SelectedNodes. A non-empty result then ends the
                // StartSelection loop.
                bool hit = ((hitList != null) && (hitList.List.Count > 0));

                if (hit)
                {
                    RegionSelectObject(hitList);
                }
                App.ActiveViewport.Cursor = Oldcursor;
            }

            /// <summary>
            /// Erases through the active viewport, which may differ from the one the drag began in.
            /// </summary>
            public void CancelDrag()
            {
                if (AViewport.ActiveViewport != null)
                {
                    EraseRect(AViewport.ActiveViewport);
                }
            }

            /// <summary>
            /// In XOR mode the old rectangle is XOR-drawn again to erase it before the new one is
            /// drawn. The overlay form is simply updated in place.
            /// </summary>
            public void Drag(AView3D viewport, Point location)
            {
                if (InVista == false)
                {
                    EraseRect(viewport);
                }
                DrawRect(viewport, location);
            }

            /// <summary>
            /// True when the cursor is left of the anchor; this picks both the dashed frame and
            /// crossing selection.
            /// </summary>
            private bool GetUseCrossing(int xposition)
            {
                return mStart.X > xposition;
            }

            private FrameStyle GetFrameStyle(int x)
            {
                bool crossing = GetUseCrossing(x);
                return (crossing) ? FrameStyle.Dashed : FrameStyle.Thick;
            }
            /// <summary>
            /// Does nothing unless a rectangle is currently drawn, which keeps XOR erasing in step
            /// with drawing.
            /// </summary>
            private void EraseRect(AView3D viewport)
            {
                if (!mEraseRect)
                    return;

                mEraseRect = false;

                if (InVista)
                {
                    RemoveTopLevelWindow();
                }
                else
                {
                    DrawXORRect(viewport);
                }
            }

            /// <summary>
            /// Closes and disposes the overlay form. After Close, the form's Disposed handler may
            /// already have cleared mDragForm, which is why it is tested again before Dispose.
            /// </summary>
            private void RemoveTopLevelWindow()
            {
                if (mDragForm == null)
                {
                    return;
                }

                if (mDragForm.IsDisposed == false)
                {
                    mDragForm.Close();
                    if (mDragForm != null)
                    {
                        mDragForm.Dispose();
                    }
                }
                mDragForm = null;
            }

            /// <summary>
            /// Windows versions with a major number above 5 use the overlay form; earlier ones draw
            /// XOR directly on the viewport.
            /// </summary>
            private bool InVista
            {
                get
                {
                    return Environment.OSVersion.Version.Major > 5;
                }
            }

            private void DrawDragRect(AView3D viewport)
            {
                if (InVista)
                {
                    DrawTopLevelWindow(viewport);
                }
                else
                {
                    DrawXORRect(viewport);
                }
            }

            /// <summary>
            /// The first call creates the overlay form over the viewport's screen bounds; later
            /// calls only update its frame style and rectangle.
            /// </summary>
            private void DrawTopLevelWindow(AView3D viewport)
            {
                if (this.mDragForm == null || mDragForm.IsDisposed)
                {
                    // The flag on the separate MessageFilter class is raised only while the
                    // overlay form is created and shown, then lowered.
                    MessageFilter.IgnoreLostFocus = true;
                    mDragForm = new DragRectForm();
                    Control viewParent = viewport.Parent;
                    // viewport.Location is relative to its parent, so the parent maps it to the
                    // screen position where the overlay is placed.
                    Point location = viewParent.PointToScreen( viewport.Location);
                    Size size = viewport.Size;
                    mDragForm.Location = location;
                    mDragForm.Size = size;
                    mDragForm.SetFrameStyle(mLastFrameStyle);
                    mDragForm.SetRect(mRect);
                    mDragForm.Disposed += mDragForm_Disposed;
                    mDragForm.Show();

                    MessageFilter.IgnoreLostFocus = false;
                }
                else
                {

                    this.mDragForm.SetFrameStyle(mLastFrameStyle);
                    this.mDragForm.SetRect(mRect);
                }
            }

            /// <summary>
            /// Draws into a Graphics created for the visualizer window and disposes it afterwards.
            /// Drawing the same XOR rectangle twice restores the pixels, which is how EraseRect
            /// removes it.
            /// </summary>
            private void DrawXORRect(AView3D viewport)
            {
                Point location = viewport.PointToClient(mRect.Location);

                Graphics viewGraphics = viewport.SceneVisualizer.Window.CreateGraphics();
                if (viewGraphics == null)
                {
                    return;
                }

                int borderThickness;
                Color borderColor;
                // A dashed (crossing) frame uses black at thick width, and a window frame uses the
                // window background color at thin width; both pass through the XOR helper.
                if (mLastFrameStyle == FrameStyle.Dashed)
                {
                    borderColor = Color.Black;
                    borderThickness = (int)Win32.WinThickness.Thick;
                }
                else
                {
                    borderColor = viewport.SceneVisualizer.Window.BackColor;
                    borderThickness = (int)Win32.WinThickness.Thin;
                }
                Rectangle dragRect = new Rectangle(location, mRect.Size);
                Win32.DrawXORRectangle(viewGraphics, borderThickness, 1, borderColor, dragRect);
                viewGraphics.Dispose();
            }

            /// <summary>
            /// Normalizes the anchor and current point into a top-left corner with a positive size,
            /// clamps it to the viewport, then stores it in screen coordinates and redraws.
            /// </summary>
            private void DrawRect( AView3D viewport, Point location)
            {
                int x, y, width, height;
                // For anchor (100, 80) and cursor (40, 120) this gives x 40, width 60, y 80,
                // height 40.
                if (location.X < mStart.X)
                {
                    x = location.X;
                    width = mStart.X - x;
                }
                else
                {
                    x = mStart.X;
                    width = location.X - x;
                }

                if (location.Y < mStart.Y)
                {
                    y = location.Y;
                    height = mStart.Y - y;
                }
                else
                {
                    y = mStart.Y;
                    height = location.Y - y;
                }

                // Clamps the right and bottom edges to the viewport size, measured in client
                // coordinates.
                if ((x + width) > viewport.Width)
                {
                    width = viewport.Width - x;
                }

                // A cursor past the left edge pins x to 0 and stretches the width back to the
                // anchor; the top edge is handled the same way below.
                if (x < 0)
                {
                    x = 0;
                    width = mStart.X;
                }

                if ((y + height) > viewport.Height)
                {
                    height = viewport.Height - y;
                }

                if (y < 0)
                {
                    y = 0;
                    height = mStart.Y;
                }

                // Converted to screen coordinates because the overlay form and AcceptDrag both
                // expect mRect in screen space.
                Point point = new Point(x, y);
                point = viewport.PointToScreen(point);
                mRect = new Rectangle(point.X, point.Y, width, height);
                // The style follows the cursor's side of the anchor, so the frame switches between
                // dashed and thick as the drag crosses the start point.
                mLastFrameStyle = GetFrameStyle(location.X);
                DrawDragRect(viewport);
                // Set after drawing, so the next Drag or EraseRect knows there is something on
                // screen to remove.
                mEraseRect = true;
            }

            /// <summary>
            /// Clears the reference whenever the form is disposed, including when its own timer
            /// closes it, so DrawTopLevelWindow creates a new one.
            /// </summary>
            private void mDragForm_Disposed(object sender, EventArgs e)
            {
                mDragForm = null;
            }

            /// <summary>
            /// A node reached through several hits is added once per call, guarded by the local
            /// table; nodes are appended straight to the shared SelectedNodes list.
            /// </summary>
            private static void RegionSelectObject(HitItems hitList)
            {
                if (hitList.List.Count > 0)
                {
                    Hashtable selectedHash = new Hashtable(hitList.List.Count);
                    foreach (HitNode node in hitList.List)
                    {
                        AEntityNode sNode = GetAEntityNode(node);
                        if (sNode != null && !selectedHash.Contains(sNode))
                        {
                            selectedHash.Add(sNode, sNode);
                            msSelectedNodes.Add(sNode);
                        }
                    }
                }
            }

            /// <summary>
            /// Shared with ViewportMessageFilter, so click and window selection map hits to nodes
            /// the same way.
            /// </summary>
            internal static AEntityNode GetAEntityNode(HitNode hitNode)
            {
                if (hitNode == null)
                {
                    return null;
                }

                // When the hit has block references, the first one is returned in place of the
                // hit's own node.
                if (hitNode.BlockReferences != null && hitNode.BlockReferences.Length > 0)
                {
                    return hitNode.BlockReferences[0];
                }

                return hitNode.Node;
            }
        }

        /// <summary>
        /// Borderless, ownerless-in-taskbar top-level window laid over the viewport. Its region is
        /// cut down to a 1-pixel ring, so only the frame shows and the scene stays visible through
        /// it.
        /// </summary>
        private class DragRectForm : Form
        {
            private FrameStyle mFrameStyle;
            private Rectangle mRect;
            private Timer mTimer;

            public DragRectForm()
            {
                // Owning the form by the main window keeps it above that window.
                Owner = App.TopLevelForm;
                StartPosition = FormStartPosition.Manual;
                ShowInTaskbar = false;
                FormBorderStyle = FormBorderStyle.None;

                // Polls every 100 ms and closes the form once the left button is up, so a leftover
                // overlay goes away even if the drag ends without a normal button-up.
                Timer t = new Timer();
                t.Interval = 100;
                t.Tick += t_Tick;
                t.Start();
                mTimer = t;
            }

            /// <summary>
            /// Adds the CS_SAVEBITS class style, which asks Windows to save the screen area under
            /// the window and restore it when the window is removed.
            /// </summary>
            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams parms = base.CreateParams;
                    parms.ClassStyle |= Win32.CS_SAVEBITS;
                    return parms;
                }
            }

            /// <summary>
            /// Hands activation back to the main window, so showing the overlay does not take
            /// keyboard focus from the application.
            /// </summary>
            protected override void OnShown( EventArgs e)
            {
                base.OnShown(e);
                if (App.TopLevelForm != null)
                {
                    App.TopLevelForm.Activate();
                }
            }

            public void SetFrameStyle( FrameStyle style)
            {
                mFrameStyle = style;
            }

            /// <summary>
            /// Expects a rectangle in screen coordinates and stores it in form client coordinates.
            /// An unchanged rectangle returns early and skips rebuilding the region and repainting.
            /// </summary>
            public void SetRect( Rectangle rect)
            {
                Point topLeft = new Point( rect.Left, rect.Top);
                topLeft = this.PointToClient(topLeft);
                Rectangle newRect = new Rectangle(topLeft, rect.Size);

                if (newRect == mRect)
                {
                    return;
                }

                mRect = newRect;
                CreateRegion();
            }

            /// <summary>
            /// Once no left button is held, the form closes and disposes itself and stops its
            /// timer.
            /// </summary>
            private void t_Tick( object sender, EventArgs e)
            {
                if ((System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) == 0)
                {
                    if (this.IsDisposed == false)
                    {
                        Close();
                        base.Dispose();
                        if (mTimer != null)
                        {
                            mTimer.Stop();
                        }
                        mTimer = null;
                    }
                }
            }

            /// <summary>
            /// Also disposes the current window region and stops the poll timer.
            /// </summary>
            protected override void Dispose( bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    if (this.Region != null)
                    {
                        this.Region.Dispose();
                    }
                    if (mTimer != null)
                    {
                        mTimer.Stop();
                    }
                }
            }

            /// <summary>
            /// The region is mRect minus its 1-pixel-inset interior, so for a 60×40 rectangle only
            /// the outer 1-pixel border is part of the window.
            /// </summary>
            private void CreateRegion()
            {
                Region newRegion = new Region(mRect);
                Rectangle rect = mRect;
                // Shrinking by 1 on each side leaves exactly the 1-pixel ring that OnPaint draws
                // into.
                rect.Inflate(-1, -1);
                newRegion.Exclude(rect);

                if (this.Region != null)
                {
                    this.Region.Dispose();
                }

                this.Region = newRegion;

                // Invalidate followed by Update repaints at once, so the frame tracks the cursor
                // during the drag.
                this.Invalidate();
                this.Update();
            }

            /// <summary>
            /// Draws a 1-pixel black frame along the ring, dashed 5 on and 2 off for crossing
            /// selection.
            /// </summary>
            protected override void OnPaint( PaintEventArgs e)
            {
                base.OnPaint(e);
                Pen pen = new Pen(Color.Black, 1.0f);
                pen.Alignment = PenAlignment.Inset;
                if (mFrameStyle == FrameStyle.Dashed)
                {
                    pen.DashStyle = DashStyle.Custom;
                    pen.DashPattern = new float[] { 5, 2 };
                }
                // Width and height are reduced by 1 because DrawRectangle covers one pixel past
                // the given size; this keeps the right and bottom edges inside the region.
                e.Graphics.DrawRectangle(pen,
                                         new Rectangle(mRect.Location,
                                                       new Size(mRect.Size.Width - 1,
                                                                mRect.Size.Height - 1)));
                pen.Dispose();
            }

            /// <summary>
            /// Overlay input handling.
            /// </summary>
            protected override void WndProc( ref Message m)
            {
                if (m.Msg == Win32.WM_NCHITTEST)
                {
                    // -1 is HTTRANSPARENT, so mouse messages go to the window underneath and the
                    // viewport keeps receiving the drag.
                    m.Result = new IntPtr(-1);
                    return;
                }

                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Shared result list, filled by left-clicks and window drags during StartSelection, and
        /// cleared in ExitSelection.
        /// </summary>
        private static List<AEntityNode> msSelectedNodes = new List<AEntityNode>();
        /// <summary>
        /// Replaced with a new empty stack when IsolateStack is set to null, so the field is never
        /// null.
        /// </summary>
        private static Stack msIsolateStack = new Stack();
        private static ViewportMessageFilter msFilter = null;
        /// <summary>
        /// Set on the first mouse move of a session and cleared in ExitSelection, so the status
        /// message is written once per session.
        /// </summary>
        private static bool msStatusTextFlag = false;
        /// <summary>
        /// Set by outside clicks or through ForceQuitMessageLoop. StartSelection clears it on entry
        /// and cancels when it sees it set.
        /// </summary>
        private static bool msForceQuit = false;
        /// <summary>
        /// Values captured in EnterSelection and written back, then set to null, in ExitSelection.
        /// </summary>
        private static string msOrignalStatusText = string.Empty;
        private static Cursor msOrignalCursor = null;

        private static V12ToolTip msToolTip = null;
        private static Timer msToolTipTimer = null;
        /// <summary>
        /// Tool cursors are loaded once, when the class is first used, and shared by every session.
        /// </summary>
        private static Cursor msTurnOffCursor = CursorFactory.Create("Turn_Object_Layer_Off_Cursor.cur");
        private static Cursor msMakeCurrentCursor = CursorFactory.Create("Make_Object_Layer_Current_Cursor.cur");
        private static Cursor msIsolateCursor = CursorFactory.Create("Isolate_Object_Layer_Cursor.cur");
        /// <summary>
        /// Actions that stay usable while the action manager is disabled during a selection
        /// session.
        /// </summary>
        private static string[] msSpecialActionsList = new string[] { "Action.UndoManager.Undo",
                                                                      "Action.UndoManager.Redo",
                                                                      "Action.Palettes.BlockEditorToolbar",
                                                                      "Action.Tools.TurnLayerOffTool",
                                                                      "Action.Tools.MakeLayerCurrentTool",
                                                                      "Action.Tools.IsolateLayerTool",
                                                                      "Action.Tools.UnIsolateLayerTool"};



    }
}

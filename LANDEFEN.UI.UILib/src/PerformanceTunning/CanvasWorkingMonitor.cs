/*
 * Gives feedback while an AView3D evaluates. On the start event it runs a 100 ms WinForms timer,
 * switches the top-level form and its owned forms to the AppStarting cursor after 100 ms, and from
 * 1000 ms on, once reported progress is at most 0.8, shows a notification form centred in the
 * view. The end event stops the timer, restores each recorded cursor and hides the form. Events
 * raised off the UI thread are marshalled with BeginInvoke through stored delegates, and the
 * monitor subscribes only when the "PerformanceTuning" debug flag is set; Dispose unsubscribes and
 * releases the timer and the form.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

using AView3D = LANDEFEN.Components.Viewport.ViewPanelAPI.AView3D;
using EvaluationEventArgs = LANDEFEN.Components.Display.DisplayEvaluation.EvaluationEventArgs;
using Control = System.Windows.Forms.Control;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using System;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    public class CanvasWorkingMonitor:IDisposable
    {
        /// <summary>
        /// Signature used to marshal a progress value to the UI thread.
        /// </summary>
        private delegate void EvaluationProgressMethodInvoker(float progress);
                
        /// <summary>
        /// Leaves the monitor without a view, so it receives no evaluation events.
        /// </summary>
        public CanvasWorkingMonitor() 
        {

             mView3D = null;
        
        }

        public CanvasWorkingMonitor(AView3D view3D)
            : this()
        {
            // Without the debug flag the view is not stored and no handlers are created, so the
            // monitor does nothing.
            bool isDebugFlag = CoreApi.Core.CorePreferencesManager.DebugFlag["PerformanceTuning"];
            if (isDebugFlag)
            {
                mChangedCursors = new Dictionary<Control, Cursor>();

                mView3D = view3D;
                mView3D.EvaluationEvent += mView3D_EvaluationEvent;

                // Created once here and reused by BeginInvoke for every event.
                mEvaluationStartMethod = EvaluationStartHandler;
                mEvaluationFinishMethod = EvaluationProgressEndHandler;
                mEvaluationProgressMethod = EvaluationProgressUpdatedHanlder;
            }
        }

        private void mView3D_EvaluationEvent(object sender, EvaluationEventArgs args)
        {
            switch (args.Type)
            {
                case EvaluationEventArgs.EventType.EvaluationStart:
                    // Queues the handler on the view's thread and returns, so it runs once, there.
                    if (mView3D.InvokeRequired)
                    {
                        mView3D.BeginInvoke(mEvaluationStartMethod);
                        return;
                    }

                    EvaluationStartHandler();

                    break;

                case EvaluationEventArgs.EventType.Progress:

                    if (mView3D.InvokeRequired)
                    {
                        mView3D.BeginInvoke(mEvaluationProgressMethod, args.Progress);
                        return;
                    }

                    EvaluationProgressUpdatedHanlder(args.Progress);

                    break;

                case EvaluationEventArgs.EventType.EvaluationEnd:

                    if (mView3D.InvokeRequired)
                    {
                        mView3D.BeginInvoke(mEvaluationFinishMethod);
                        return;
                    }

                    EvaluationProgressEndHandler();

                    break;
            }
        }
        

        /// <summary>
        /// Replaces any running timer and resets the flags and elapsed time, so each evaluation
        /// counts from zero.
        /// </summary>
        public void EvaluationStartHandler()
        {
            if (mTimer != null)
            {
                DestroyTimer();
            }

            mTimer = new Timer();
            mTimer.Interval = kTimeInterval;
            mTimer.Tick += mTimer_Tick;

            mIsCursorUpdated = false;
            mIsNotifyFormShown = false;
            mElapsedTime = 0;

            mTimer.Start();
        }


        /// <summary>
        /// Only stores the value; the timer tick reads it.
        /// </summary>
        public void EvaluationProgressUpdatedHanlder(float progress)
        {
            mProgress = progress;
        }

        public void EvaluationProgressEndHandler()
        {
            if (mTimer != null)
            {
                DestroyTimer();
            }
            
            HideCursorWorkingNotification();
            HideCanvasWorkingNotification();
        }

        private void DestroyTimer()
        {
            // Disposing the Forms timer stops further ticks.
            mTimer.Dispose();
            mTimer = null;
            mElapsedTime = 0;
        }

        private void mTimer_Tick(object sender, System.EventArgs e)
        {
            // Adds 100 ms per tick, e.g. the first tick reaches 100 ms and changes cursors, the
            // tenth reaches 1000 ms and may show the form.
            mElapsedTime += mTimer.Interval;

            if (mElapsedTime >= kTimeToShowCursorNotification && !mIsCursorUpdated)
            {
                ShowCursorWorkingNotification();
                mIsCursorUpdated = true;
            }

            // If progress is above 0.8 at 1000 ms, later ticks check again; the flag keeps the
            // form from being shown twice per evaluation.
            if (!mIsNotifyFormShown && mElapsedTime >= kTimeToShowCanvasNotification && mProgress <= kProgress)
            {

                ShowCanvasWorkingNotification();
                mIsNotifyFormShown = true;
            }
        }

        private void ShowCursorWorkingNotification()
        {
            // Cursors are left alone while an object creation tool is active.
            if (AppApi.App.ObjectCreationToolIsActive)
            {
                return;
            }

            Form topForm = AppApi.App.TopLevelForm;

            ChangeControlCursor(topForm, Cursors.AppStarting, true);

            for (int i = 0; i < topForm.OwnedForms.Length; i++)
            {
                ChangeControlCursor(topForm.OwnedForms[i], Cursors.AppStarting, true);
            }
        }

        private void ChangeControlCursor(Control control, Cursor cursor, bool recordChange)
        {
            try
            {
                if (control == null || control.IsDisposed)
                {
                    return;
                }

                // The original cursor is recorded only when it actually changes, so a second call
                // with the same cursor keeps the first original.
                if (control.Cursor != cursor)
                {
                    if (recordChange)
                    {
                        mChangedCursors[control] = control.Cursor;
                    }

                    control.Cursor = cursor;
                }
            }
            catch (System.NotSupportedException)
            {
                // If the cursor cannot be set, the record is dropped so restoring skips this
                // control.
                mChangedCursors.Remove(control);
            }
        }

        private void ShowCanvasWorkingNotification()
        {
            // The form is created once and reused for later evaluations.
            if (mNotificationForm == null)
            {
                CreateNotifyForm();
            }

            mNotificationForm.BringToFront();
            mNotificationForm.Show();            
        }

        private void HideCursorWorkingNotification()
        {
            foreach (KeyValuePair<Control, Cursor> pair in mChangedCursors)
            {
                // recordChange is false so restoring does not write to mChangedCursors while it is
                // being enumerated, which would throw.
                ChangeControlCursor(pair.Key, pair.Value, false);
            }

            mChangedCursors.Clear();
            mIsCursorUpdated = false;
        }

        public void HideCanvasWorkingNotification()
        {            
            // Hides the form only if this evaluation showed it.
            if (mNotificationForm != null && mIsNotifyFormShown)
            {
                mNotificationForm.Hide();                
                mNotificationForm.SendToBack();
            }
        }

        private Control FindControlUnderCursor()
        {
            Control targetControl = null;
            Point cursorPosition = Control.MousePosition;
            System.IntPtr windowUnderCursor = Win32.WindowFromPoint(cursorPosition);
            if (windowUnderCursor != System.IntPtr.Zero)
            {
                targetControl = Control.FromChildHandle(windowUnderCursor);
            }

            return targetControl;
        }

        private void CreateNotifyForm()
        {
            mNotificationForm = new CanvasWorkingNotificationForm();
            // TopLevel must be false for the form to be added as a child control of the view.
            mNotificationForm.TopLevel = false;
            mNotificationForm.ContentText = StringTable.GetString("CanvasWorkingNotifyString");
            mView3D.Controls.Add(mNotificationForm);

            Rectangle viewPortClientRectangle = mView3D.ClientRectangle;
            // Centre of the view's client area, e.g. an 800×600 area at the origin gives (400,
            // 300).
            Point formCenter = new Point(viewPortClientRectangle.Left + viewPortClientRectangle.Width / 2, viewPortClientRectangle.Top + viewPortClientRectangle.Height / 2);
            mNotificationForm.SetFormCenter(formCenter);
        }

        #region IDisposable 成员

        public void Dispose()
        {
            if (mView3D != null)
            {
                // Unsubscribing first stops new events from restarting the timer after it is
                // destroyed.
                mView3D.EvaluationEvent -= mView3D_EvaluationEvent;
            }

            if (mTimer != null)
            {
                DestroyTimer();
            }

            if (mNotificationForm != null)
            {
                mView3D.Controls.Remove(mNotificationForm);
                mNotificationForm.Dispose();
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Highest progress fraction at which the canvas notification may still appear.
        /// </summary>
        private const float kProgress = 0.8f;

        /// <summary>
        /// Times in milliseconds, counted in steps of kTimeInterval.
        /// </summary>
        private const int kTimeToShowCanvasNotification = 1000;
        private const int kTimeToShowCursorNotification = 100;
        private const int kTimeInterval = 100;

        private bool mIsNotifyFormShown = false;
        private bool mIsCursorUpdated = false;
        private AView3D mView3D;

        private Timer mTimer;
        private float mProgress;
        /// <summary>
        /// Static, so one counter is shared by all monitor instances.
        /// </summary>
        private static int mElapsedTime = 0;
        private CanvasWorkingNotificationForm mNotificationForm;
        /// <summary>
        /// Maps each changed control to the cursor it had before; created only when the debug flag
        /// is set.
        /// </summary>
        private Dictionary<Control, Cursor> mChangedCursors;

        private MethodInvoker mEvaluationStartMethod;
        private MethodInvoker mEvaluationFinishMethod;
        private EvaluationProgressMethodInvoker mEvaluationProgressMethod;

        #endregion //Variables

    }

    internal struct ControlCursorPair
    { 
        Control mControl;
        Cursor mCursor;

        public ControlCursorPair(Control control, Cursor cursor)
        {
            mControl = control;
            mCursor = cursor;
        }

        public Control Control
        {
            get
            {
                return mControl;
            }
        }

        public Cursor Cursor
        {
            get 
            {
                return mCursor;
            }
        }
    }
}

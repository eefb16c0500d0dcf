/*
 * Wraps a WinForms ToolTip and shows it on the active form's first control, at the cursor or at a
 * given screen point. An mIsUpdating flag makes Show, Hide and Active ignore calls made while
 * another one is in progress. The inner tip is recreated lazily, or when its owner goes away. The
 * static AttachTipToControl adds hover tips: a TipInfo kept in the control's Tag restarts a delay
 * timer on each mouse move and closes the tip on mouse leave.
 */
namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public class V12ToolTip
	{
		private ToolTip mTip;
		private IWin32Window mOwner;
		private static int mStandardDelay = 400;
		private Color mColor;
		private bool mColorSet = false;
		private bool mIsUpdating;

		public static int StandardDelay
		{
			get { return mStandardDelay; }
		}

		public static void InitializeToolTipStyle(ToolTip tooltip)
		{
            ThrowHelper.CheckArgumentNull(tooltip, nameof(tooltip));
			tooltip.UseAnimation = false;
			tooltip.UseFading = false;
			tooltip.ShowAlways = true;
		}
	
		public V12ToolTip()
		{
			CreateNewTip();
		}

		private void CreateNewTip()
		{
			mTip = new ToolTip();
			mTip.Active = true;
			InitializeToolTipStyle(mTip);
			if (mColorSet)
				mTip.BackColor = mColor;
		}

		public void SetColor(Color c)
		{
			mColor = c;
			mColorSet = true;
			if (mTip != null)
				mTip.BackColor = c;
		}

		public void Hide()
		{
			if (mIsUpdating)
				return;

			if (mOwner == null)
				return;

			if (mTip == null)
				CreateNewTip();

			// Sets the reentry guard while hiding. If the owner was disposed, the owner is
			// forgotten and the tip is rebuilt.
			mIsUpdating = true;
			try
			{
				mTip.Hide(mOwner);
			}
			catch (ObjectDisposedException)
			{
				mOwner = null;
				CreateNewTip();
				return;
			}
			finally
			{
				mIsUpdating = false;
			}
		}

		public bool Active
		{
			get
			{
				if (mTip == null)
					CreateNewTip();
				return mTip.Active;
			}
			set
			{
				if (mIsUpdating)
					return;
				if (mTip == null)
					CreateNewTip();

				mIsUpdating = true;
				try
				{
					mTip.Active = value;
				}
				finally
				{
					mIsUpdating = false;
				}
			}
		}

		public void Show(string msg, int duration)
		{
			Show(msg, duration, 0, 0);
		}
		
		public void Show(string msg, int duration, int xOffset, int yOffset)
		{
			ShowToolTipInternal(msg, duration, Point.Empty, xOffset, yOffset, true);
		}

		public void Show(string msg, int duration, Point location, int xOffset, int yOffset)
		{
			ShowToolTipInternal(msg, duration, location, xOffset, yOffset, false);
		}

		private void ShowToolTipInternal(string msg, int duration, Point location, int xOffset, int yOffset, bool useCursorLocation)
		{
			if (mIsUpdating)
				return;

			// The owner is the form's first child control, or the form itself if it has none. With
			// neither an active form nor a default top level form, nothing is shown.
			Form form = Form.ActiveForm;
			if (form == null)
			{
				form = CustomControlDefaults.TopLevelForm;
				if (form == null)
					return;
			}

			if (form.Controls == null)
				return;
			Control control;
			
			if (form.Controls.Count == 0)
				control = form;
			else
				control = form.Controls[0];
			if (control == null)
				return;

			mOwner = control;

			// location is in screen coordinates. With useCursorLocation it is replaced by the
			// cursor position, moved down by the cursor height minus 8; for example, 24 pixels for
			// a 32 pixel cursor.
			Point loc = control.PointToClient(location);

			if (useCursorLocation)
			{
				if (Cursor.Current == null)
					return;
				loc = control.PointToClient(Cursor.Position);
				loc.Y += (SystemInformation.CursorSize.Height - 8);
			}


			if (mTip == null)
				CreateNewTip();
			mIsUpdating = true;
			// When the owner is disposed or loses its handle, the tip is disposed and a fresh one
			// is made, so later calls do not reach a dead owner.
			control.Disposed += new EventHandler(OwnerControlDisposed);
			control.HandleDestroyed += new EventHandler(OwnerControlHandleDestroyed);
			try
			{
				mTip.Show(msg, mOwner, new Point(loc.X + xOffset, loc.Y + yOffset), duration);
			}
			catch (ObjectDisposedException)
			{
				mOwner = null;
				CreateNewTip();
			}
			finally
			{
				mIsUpdating = false;
			}
		}



		private void OwnerControlHandleDestroyed(object sender, EventArgs e)
		{
			DisposeToolTip();
		}


		private void OwnerControlDisposed(object sender, EventArgs e)
		{
			DisposeToolTip();
			Control control = sender as Control;
			if (control != null)
			{
				control.HandleDestroyed -= new EventHandler(OwnerControlHandleDestroyed);
				control.Disposed -= new EventHandler(OwnerControlDisposed);
				
			}
		}

		/// <summary>
		/// Always leaves a new, unowned tip in place; Release, by contrast, leaves mTip null.
		/// </summary>
		private void DisposeToolTip()
		{
			if (mTip != null)
				mTip.Dispose();
			mOwner = null;
			CreateNewTip();
		}

		/// <summary>
		/// Unhooks the owner events and drops the tip. A later Active access creates a new one.
		/// </summary>
		private void Release()
		{
			Control owner = mOwner as Control;
			if (owner != null)
			{
				owner.Disposed -= new EventHandler(OwnerControlDisposed);
				owner.HandleDestroyed -= new EventHandler(OwnerControlHandleDestroyed);
			}
			if (mTip != null)
				mTip.Dispose();
			mTip = null;
			mOwner = null;
		}

		/// <summary>
		/// Overwrites the control's Tag with a TipInfo and hooks mouse events only on the first
		/// call. Later calls with a different message close any open tip and swap the text.
		/// </summary>
		public static void AttachTipToControl(Control c, string msg)
		{
			TipInfo t = GetInfo(c);
			if (t == null)
			{
				t = new TipInfo(c, msg);
				c.MouseMove += new MouseEventHandler(TipMouseMove);
				c.MouseLeave += new EventHandler(TipMouseLeave);
				c.Tag = t;
			}
			else if (t.Message != msg)
			{
				t.KillTip();
				t.Message = msg;
			}
		}

		/// <summary>
		/// Returns null for controls whose Tag holds anything else, so the mouse handlers then do
		/// nothing.
		/// </summary>
		private static TipInfo GetInfo(object sender)
		{
			Control control = sender as Control;
			if (control == null)
				return null;
			return control.Tag as TipInfo;
		}
		private static void TipMouseLeave(object sender, EventArgs e)
		{
			TipInfo info = GetInfo(sender);
			if (info == null)
				return;
			info.KillTip();

		}

		private static void TipMouseMove(object sender, MouseEventArgs e)
		{
			TipInfo info = GetInfo(sender);
			if (info == null)
				return;
			info.StartTipTimer(e);
		}

		/// <summary>
		/// Per-control hover state: the last screen point seen, the pending delay timer and the
		/// V12ToolTip currently shown, if any.
		/// </summary>
		public class TipInfo
		{
			string mMessage;
			Control mControl;
			Timer mTimer;
			V12ToolTip mTip;
			int mTipX;
			int mTipY;
			object mTag;

			public TipInfo(Control c, string msg)
			{
				mControl = c;
				mMessage = msg;
			}

			public string Message
			{
				get { return mMessage; }
				set { mMessage = value; }
			}

			public object Tag
			{
				get { return mTag; }
				set { mTag = value; }
			}

			public void StartTipTimer(MouseEventArgs e)
			{
				Point p = mControl.PointToScreen(new Point(e.X, e.Y));
				// Moves reported at the same screen point are ignored, so an open tip or running
				// timer is left alone. Any real move closes the tip and restarts the delay.
				if (p.X == mTipX && p.Y == mTipY)
				{
					return;
				}
				KillTimer();
				if (mTip != null)
				{
					mTip.Hide();
					mTip.Active = false;
					mTip.Release();
					mTip = null;
				}
				mTipY = p.Y;
				mTipX = p.X;
				mTimer = new Timer();
				mTimer.Interval = StandardDelay;
				mTimer.Tick += new EventHandler(ToolTipTimerHandler);
				mTimer.Start();
			}

			public void KillTip()
			{
				KillTimer();
				if (mTip != null)
				{
					mTip.Hide();
					mTip.Active = false;
					mTip.Release();
					mTip = null;
				}
			}
	
			public void KillTipIfMoved(MouseEventArgs e)
			{
				Point p = mControl.PointToScreen(new Point(e.X, e.Y));
				if (p.X == mTipX && p.Y == mTipY)
					return;
				KillTimer();
				if (mTip != null)
				{
					mTip.Hide();
					mTip.Active = false;
					mTip.Release();
					mTip = null;
				}
			
			}

			private void ToolTipTimerHandler(object sender, EventArgs e)
			{
				// The timer fires once: it is stopped before showing, and only the next move
				// starts a new one.
				KillTimer();
				ShowTooltip();
			}

			private void ShowTooltip()
			{
				if (mTip == null)
					mTip = new V12ToolTip();
				mTip.Active = true;
				if (!mControl.IsDisposed)
				{
					// Shown for 5000 ms at the cursor, because this overload passes no location.
					mTip.Show(mMessage, 5000);
				}
			}

			private void KillTimer()
			{
				if (mTimer != null)
				{
					mTimer.Stop();
					mTimer = null;
				}
			}

		}
	}

}

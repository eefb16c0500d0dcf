/*
 * Describes a desktop layout as a tree that can be written to a file, read back, and rebuilt into
 * live controls. The Control constructor captures a live control and its children for saving.
 * LoadObjectData fills the same fields from a file, and CreateUI then builds fresh controls from
 * them. Each node is a view frame, an action button or toggle, a splittable view, or a control
 * built by its descriptor; a red placeholder label is used when no descriptor matches the stored
 * name.
 */
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	using LANDEFEN;
	using LANDEFEN.Kernel.V12Interfaces;
	using LANDEFEN.UI.CustomControls;

	internal class UIDesc : IOSupport
	{
		public UIDesc(Control cont)
		{
			mControl = cont;
			mCD = CustomControlsManager.GetClassDesc(mControl);
			// The cast throws InvalidCastException for a control that does not implement
			// IAutoLayoutControl, so every control in a captured tree must implement it.
			mAutoLayoutControl = new AutoLayoutControl((IAutoLayoutControl)mControl);
			if (cont as SplittableView != null)
			{
				mSplittableView = true;
			}
			if (cont is SplittableView || cont is RowToolbar || cont is ColumnToolbar || 
				cont is SecondaryView)
			{
				ToolbarBase tb = cont as ToolbarBase;
				// Toolbars bound to an ActionGroup keep no children here; only containers and
				// toolbars without a group recurse into their child controls.
				if (tb == null || tb.ActionGroup == null)
				{
					mChildren = new UIDesc[cont.Controls.Count];
					for (int i=0; i<cont.Controls.Count; i++)
					{
						Control child = cont.Controls[i];
						mChildren[i] = new UIDesc(child);
					}
				}
			}
			else if (cont as ViewFrame != null)
			{
				ViewFrame vf = (ViewFrame)cont;
				// A view frame is stored under the descriptor of the view it holds, which replaces
				// the one found above.
				mCD = vf.ClassDesc;
				mViewFrame = true;
			}
			else if (cont is ActionItemButton || cont is ActionItemToggle)
			{
				mActionItemButton = true;
			}
		}
		
		#region Public members.

		public Control Control
		{
			get
			{
				return mControl;
			}
		}

		#endregion

		#region Member variables.

		private Control mControl;
		private ACustomControlClassDesc mCD;
		private bool mViewFrame;
		private bool mActionItemButton;
		private bool mSplittableView;
		private AutoLayoutPanelStyle mDir;
		private string mActionItemName;
		private AutoLayoutControl mAutoLayoutControl;
		private UIDesc[] mChildren;
		private IOSupport mState;
		private string mName;

		#endregion

		/// <summary>
		/// Copies only the four anchor flags and DontShow plus the size and location
		/// hints; flags that are clear here are left as they are on the destination.
		/// </summary>
		private void CopyFlags(IAutoLayoutControl alcDest)
		{
			if (mAutoLayoutControl.TestFlag(AutoLayoutControlFlags.AnchorLeft))
			{
				alcDest.SetFlag(AutoLayoutControlFlags.AnchorLeft);
			}
			if (mAutoLayoutControl.TestFlag(AutoLayoutControlFlags.AnchorRight))
			{
				alcDest.SetFlag(AutoLayoutControlFlags.AnchorRight);
			}
			if (mAutoLayoutControl.TestFlag(AutoLayoutControlFlags.AnchorTop))
			{
				alcDest.SetFlag(AutoLayoutControlFlags.AnchorTop);
			}
			if (mAutoLayoutControl.TestFlag(AutoLayoutControlFlags.AnchorBottom))
			{
				alcDest.SetFlag(AutoLayoutControlFlags.AnchorBottom);
			}
			if (mAutoLayoutControl.TestFlag(AutoLayoutControlFlags.DontShow))
			{
				alcDest.SetFlag(AutoLayoutControlFlags.DontShow);
				if (alcDest as Control != null)
				{
					((Control)alcDest).Visible = false;
				}
			}
			alcDest.SizeHint = mAutoLayoutControl.SizeHint;
			alcDest.LocationHint = mAutoLayoutControl.LocationHint;
		}

		public Control CreateUI()
		{			
			if (mViewFrame)
			{
				// The view frame is rebuilt empty and then given its view by ChangeView with the
				// stored descriptor.
				ViewFrame vf = new ViewFrame(mCD, true, false);
				CopyFlags(vf);
				vf.ChangeView(mCD, null);
				return vf;
			}

			if (mActionItemButton)
			{
				IAutoLayoutControl ct;
				AActionItem ai = Core.ActionManager[mActionItemName];
				// A toggle is built only when the named action exists and has ToggleStyle; an
				// unknown name still yields a plain button.
				if (ai != null && ai.ToggleStyle)
				{
					ct = new ActionItemToggle(mActionItemName);
				}
				else
				{
					ct = new ActionItemButton(mActionItemName);
				}
				CopyFlags(ct);
				return (Control)ct;
			}

			Control cont;
			if (mSplittableView)
			{
				cont = new SplittableView(mDir);
			}
			else if (mCD == null)
			{
				V12Label label = new V12Label();
				cont = label;
				label.Text = StringTable.GetString("CUI_Missing UI plug-in") + "\n" + mName;
				label.ForeColor = System.Drawing.Color.Red;
				label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			}
			else
			{
				cont = mCD.GetCustomControl();
			}

			// This lets a later UIDesc built from this control find its descriptor through
			// GetClassDesc.
			CustomControlsManager.RegisterInstance(cont, mCD);
			CopyFlags((IAutoLayoutControl)cont);

			//set custom control state if any
			ISaveCustomControlState ssccs = cont as ISaveCustomControlState;
			if (ssccs != null && mState != null)
			{
				ssccs.SetControlState(mState);
			}

			if (mChildren != null)
			{
				for (int i=0; i<mChildren.Length; i++)
				{
					// Children are created and added in stored order, after the parent's flags and
					// state are set.
					cont.Controls.Add(mChildren[i].CreateUI());
				}
			}

			SecondaryView sv = cont as SecondaryView;
			if (sv != null)
			{
				// Runs only after every child has been added.
				sv.InitSplitters();
			}
			return cont;
		}

		#region IOSupport Members

		public void SaveObjectData(IOProvider info)
		{
			info.AddBoolean("ActionItem", mActionItemButton);
			info.AddObject("AutoLayoutControl", mAutoLayoutControl);
			info.AddBoolean("ViewFrame", mViewFrame);
			info.AddBoolean("SplittableView", mSplittableView);
			if (mSplittableView)
			{
				// Direction is written only for splittable views, and LoadObjectData reads it
				// under the same condition; the keys and conditions of both methods must stay in
				// step.
				info.AddInt32("Direction", (int)((SplittableView)mControl).Style);
			}
			if (mActionItemButton)
			{
				string actionName = null;
				ActionItemButton buttonItem = mControl as ActionItemButton;
				if (buttonItem != null)
				{
					actionName = buttonItem.ActionName;
				}
				else
				{
					ActionItemToggle toggleItem = mControl as ActionItemToggle;
					if (toggleItem != null)
					{
						actionName = toggleItem.ActionName;
					}
				}
				info.AddString("Name", actionName);
				// Action buttons store just their action name, with no children or control state.
				return;
			}
			if (mCD == null)
			{
				// mName is only set by LoadObjectData, so a node whose descriptor could not be
				// resolved writes back the name it was read with.
				info.AddString("Name", mName);
			}
			else
			{
				info.AddString("Name", mCD.ActionID);
			}
			info.AddObject("Children", mChildren);

			ISaveCustomControlState ssccs = mControl as ISaveCustomControlState;
			if (ssccs != null)
			{
				IOSupport state = ssccs.GetControlState();
				if (state != null)
				{
					info.AddBoolean("HasControlState", true);
					info.AddObject("ControlState", state);
				}
				else
				{
					info.AddBoolean("HasControlState", false);
				}
			}
			else
			{
				info.AddBoolean("HasControlState", false);
			}
		}

		public void LoadObjectData(IOProvider info)
		{
			mActionItemButton = info.GetBoolean("ActionItem");
			mAutoLayoutControl = (AutoLayoutControl)info.GetObject("AutoLayoutControl", typeof(AutoLayoutControl));
			mViewFrame = info.GetBoolean("ViewFrame");
			mSplittableView = info.GetBoolean("SplittableView");
			if (mActionItemButton)
			{
				mActionItemName = info.GetString("Name");
				return;
			}
			if (mSplittableView)
			{
				mDir = (AutoLayoutPanelStyle)info.GetInt32("Direction");
			}
			mName = info.GetString("Name");
			// An unknown name leaves mCD null, which CreateUI turns into the missing plug-in
			// label.
			mCD = ACustomControlClassDesc.GetClassDesc(mName);
			mChildren = (UIDesc[])info.GetObject("Children", typeof(UIDesc[]));

			bool hasState = info.GetBoolean("HasControlState");
			if (hasState)
			{
				mState = (IOSupport)info.GetObject("ControlState", typeof(IOSupport));
			}
		}

		#endregion

		public ACustomControlClassDesc CD
		{
			get
			{
				return mCD;
			}
		}
	}
}

// Stand-in for the application core (LANDEFEN.Components.UI.CommandModes); not part of the product.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.Components.UI.CommandModes
{
	/// <summary>Kind of command mode.</summary>
	public enum CommandModeCategory
	{
		Edit
	}

	/// <summary>
	/// A mode of the viewports: while it is the base mode, the viewport hands it the mouse.
	/// EnterMode and ExitMode raise ModeEntered and ModeExited.
	/// </summary>
	public abstract class ACommandMode
	{
		public event EventHandler ModeEntered;
		public event EventHandler ModeExited;

		public abstract bool Transparent { get; }
		public abstract ClassDesc ClassDesc { get; }
		public abstract CommandModeCategory Category { get; }
		/// <summary>The cursor the viewport shows in this mode.</summary>
		public abstract Cursor StandardCursor { get; }

		public virtual void EnterMode()
		{
			if (ModeEntered != null)
				ModeEntered(this, EventArgs.Empty);
		}

		public virtual void ExitMode()
		{
			if (ModeExited != null)
				ModeExited(this, EventArgs.Empty);
		}

		/// <summary>True when the mode wants the mouse event at this point; hitDist is the distance of the hit.</summary>
		public virtual bool HitTest(AView3D viewport, MouseEventArgs mea, bool mouseWheel, ref float hitDist)
		{
			return false;
		}

		public virtual void OnMouseDown(AView3D viewport, MouseEventArgs mea)
		{
		}

		public virtual void OnMouseUp(AView3D viewport, MouseEventArgs mea)
		{
		}

		/// <summary>Shows the mode's current cursor.</summary>
		protected void Update()
		{
			Cursor.Current = StandardCursor;
		}
	}

	/// <summary>Base of the command modes of the plug-ins.</summary>
	public abstract class CommandMode : ACommandMode
	{
	}

	/// <summary>
	/// A mode that picks one entity: Current is the picked entity, OnPick receives a new pick (or
	/// null to clear), IsEligibleNode says what may be picked and Text titles the pick.
	/// </summary>
	public abstract class PickCMode : CommandMode
	{
		public abstract Entity Current { get; }
		public abstract string Text { get; }
		public abstract bool IsEligibleNode(Entity entity);
		public abstract void OnPick(Entity entity);
	}

	/// <summary>Describes a command mode class; its action makes the mode the base mode.</summary>
	public abstract class ACommandModeClassDesc : ActionProviderClassDesc
	{
		public abstract ACommandMode GetCommandMode();
	}

	/// <summary>The stack of base modes of the viewports, and the actions of the command modes.</summary>
	public class CommandModeManager
	{
		private static readonly CommandModeManager msInstance = new CommandModeManager();

		private Stack<ACommandMode> mBaseModes = new Stack<ACommandMode>();

		/// <summary>The manager the application's viewports use.</summary>
		public static CommandModeManager Instance
		{
			get { return msInstance; }
		}

		/// <summary>The mode the viewports are in, or null.</summary>
		public ACommandMode BaseMode
		{
			get { return mBaseModes.Count > 0 ? mBaseModes.Peek() : null; }
		}

		/// <summary>Leaves the current base mode and enters mode on top of it.</summary>
		public void PushBaseMode(ACommandMode mode)
		{
			if (BaseMode != null)
				BaseMode.ExitMode();
			mBaseModes.Push(mode);
			mode.EnterMode();
		}

		/// <summary>Leaves the current base mode and enters again the one below it.</summary>
		public void PopBaseMode()
		{
			if (mBaseModes.Count == 0)
				return;
			mBaseModes.Pop().ExitMode();
			if (BaseMode != null)
				BaseMode.EnterMode();
		}

		/// <summary>Registers the action of a command mode class (its ActionID).</summary>
		public void AddCommandMode(ACommandModeClassDesc desc)
		{
			if (!string.IsNullOrEmpty(desc.ActionID))
				Core.ActionManager[desc.ActionID] = new CMGActionItem(desc);
		}

		/// <summary>The action of a command mode: makes the mode the base mode.</summary>
		public class CMGActionItem : AActionItem
		{
			private ACommandModeClassDesc mDesc;

			public CMGActionItem(ACommandModeClassDesc desc)
			{
				mDesc = desc;
				Enabled = desc.InitEnabled;
				IconIndex = desc.IconIndex;
			}

			public ACommandModeClassDesc CommandModeClassDesc
			{
				get { return mDesc; }
			}

			public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
			{
				Instance.PushBaseMode(mDesc.GetCommandMode());
				return null;
			}

			public override string ID { get { return mDesc.ActionID; } }
			public override string UIName { get { return mDesc.Name; } }
			public override string Description { get { return mDesc.ActionDescription; } }
			public override Category Category { get { return Core.CategoryManager[mDesc.ActionCategoryID]; } }
			public override bool Public { get { return mDesc.Public; } }
			public override bool ToggleStyle { get { return mDesc.ToggleStyle; } }
			public override string IconFile { get { return mDesc.IconFile; } }
			public override bool NotYetImplemented { get { return mDesc.NotYetImplemented; } }
		}
	}
}

// Stand-in for the application core (LANDEFEN.ToolAPI); not part of the product.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.ToolAPI
{
	/// <summary>
	/// A tool of the tools panel. Its command mode drives the viewports while it is the active
	/// tool. The tool classes are registered with AddToolClass, which also makes each one's
	/// action (invoking it activates the tool).
	/// </summary>
	public abstract class ATool : IClassDescProvider
	{
		private static readonly List<AToolClassDesc> msToolClassDescs = new List<AToolClassDesc>();
		private static ATool msActiveTool;

		/// <summary>Raised after the active tool has changed.</summary>
		public static event EventHandler<ActiveToolChangedEventArgs> ActiveToolChanged;

		/// <summary>The registered tool classes, in registration order.</summary>
		public static IList<AToolClassDesc> ToolClasssDescriptors
		{
			get { return msToolClassDescs.AsReadOnly(); }
		}

		/// <summary>Registers a tool class and its action.</summary>
		public static void AddToolClass(AToolClassDesc desc)
		{
			if (msToolClassDescs.Contains(desc))
			{
				return;
			}
			msToolClassDescs.Add(desc);
			if (!string.IsNullOrEmpty(desc.ActionID))
			{
				Core.ActionManager[desc.ActionID] = new ToolActionItem(desc);
			}
		}

		/// <summary>
		/// The tool in use, or null. Changing it leaves the old tool's command mode (when it is the
		/// base mode) and makes the new tool's mode the base mode.
		/// </summary>
		public static ATool ActiveTool
		{
			get { return msActiveTool; }
			set
			{
				if (value == msActiveTool)
				{
					return;
				}
				ATool oldTool = msActiveTool;
				CommandModeManager modes = App.CommandModeManager;
				if (oldTool != null && oldTool.CommandMode != null && modes.BaseMode == oldTool.CommandMode)
				{
					modes.PopBaseMode();
				}
				msActiveTool = value;
				if (value != null && value.CommandMode != null)
				{
					modes.PushBaseMode(value.CommandMode);
				}
				if (ActiveToolChanged != null)
				{
					ActiveToolChanged(null, new ActiveToolChangedEventArgs(oldTool, value));
				}
			}
		}

		public abstract ClassDesc ClassDesc { get; }

		/// <summary>The mode the viewports are in while the tool is active.</summary>
		public abstract ACommandMode CommandMode { get; }

		public abstract V12Icon SmallIcon { get; }

		/// <summary>Position in the tools panel, lower first.</summary>
		public virtual int UIPriority
		{
			get { return 0; }
		}

		/// <summary>True when the tools panel puts a separator after this tool.</summary>
		public virtual bool NeedSeperator
		{
			get { return false; }
		}

		/// <summary>The tool's options, shown in the tools panel's flyout, or null.</summary>
		public virtual Control OptionsUI
		{
			get { return null; }
		}

		/// <summary>The action of a tool class: makes its tool the active tool.</summary>
		private class ToolActionItem : AActionItem
		{
			private readonly AToolClassDesc mDesc;

			public ToolActionItem(AToolClassDesc desc)
			{
				mDesc = desc;
				Enabled = desc.InitEnabled;
				IconIndex = desc.IconIndex;
			}

			public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
			{
				ActiveTool = mDesc.GetTool();
				return null;
			}

			public override string ID { get { return mDesc.ActionID; } }
			public override string UIName { get { return mDesc.Name; } }
			public override string Description { get { return mDesc.ActionDescription; } }
			public override Category Category { get { return Core.CategoryManager[mDesc.ActionCategoryID]; } }
			public override bool Public { get { return mDesc.Public; } }
			public override string IconFile { get { return mDesc.IconFile; } }
			public override bool NotYetImplemented { get { return mDesc.NotYetImplemented; } }
		}
	}

	/// <summary>Describes a tool class.</summary>
	public abstract class AToolClassDesc : ActionProviderClassDesc
	{
		private string mActionDescriptionToolTip;

		/// <summary>The tool tip of the tool's button; the action description until set.</summary>
		public string ActionDescriptionToolTip
		{
			get { return mActionDescriptionToolTip != null ? mActionDescriptionToolTip : ActionDescription; }
			set { mActionDescriptionToolTip = value; }
		}

		/// <summary>The tool of this class (the same object on every call).</summary>
		public abstract ATool GetTool();
	}

	public class ActiveToolChangedEventArgs : EventArgs
	{
		private readonly ATool mOldTool;
		private readonly ATool mNewTool;

		public ActiveToolChangedEventArgs(ATool oldTool, ATool newTool)
		{
			mOldTool = oldTool;
			mNewTool = newTool;
		}

		public ATool OldTool
		{
			get { return mOldTool; }
		}

		public ATool NewTool
		{
			get { return mNewTool; }
		}
	}
}

/*
 * Describes custom controls that can be registered with the application and opened through
 * generated action items. Each concrete descriptor sets layout flags such as fixed size, docking
 * and a preferred size, and supplies the control through GetCustomControl. RegisterCustomControl
 * adds a descriptor to a static list and to a table keyed by ActionID. CreateActionItems later
 * walks that list and, per descriptor flags, adds a floater item that opens the control in its own
 * form and a secondary-view item that docks it. Only descriptors registered before that call get
 * action items.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	public abstract class ACustomControlClassDesc : ActionProviderClassDesc, IClassDescProvider, IComparable
	{
		#region Constructors
	
		public ACustomControlClassDesc()
		{
		}

		#endregion Constructors

		#region CustomToolbarItemClassDesc Members

		/// <summary>
		/// Ordering is by Name only. Casting o throws if it is not an ACustomControlClassDesc.
		/// </summary>
		public int CompareTo(object o)
		{
			AActionItem A = Core.ActionManager[this.ActionID];
			AActionItem B = Core.ActionManager[((ACustomControlClassDesc)o).ActionID];
		
			return Name.CompareTo(((ACustomControlClassDesc)o).Name);
		}
		public override string ToString()
		{
			return Name;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Setting true also forces FixedCreationHeight to true. Setting false leaves
		/// FixedCreationHeight as it was.
		/// </summary>
		public bool FixedHeight
		{
			get 
			{ 
				return mFixedHeight;
			}
			set 
			{ 
				mFixedHeight = value; 
				if (mFixedHeight == true)
				{
					mFixedCreationHeight = true;
				}
			}
		}
		/// <summary>
		/// Setting true also forces FixedCreationWidth to true. Setting false leaves
		/// FixedCreationWidth unchanged.
		/// </summary>
		public bool FixedWidth
		{
			get 
			{ 
				return mFixedWidth;
			}
			set 
			{ 
				mFixedWidth = value; 
				if (mFixedWidth == true)
				{
					mFixedCreationWidth = true;
				}
			}
		}
		public bool FixedCreationHeight
		{
			get 
			{ 
				return mFixedCreationHeight;
			}
			set 
			{ 
				mFixedCreationHeight = value; 
			}
		}
		public bool FixedCreationWidth
		{
			get 
			{ 
				return mFixedCreationWidth;
			}
			set 
			{ 
				mFixedCreationWidth = value; 
			}
		}
		public bool Dockable
		{
			get
			{
				return mDockable;
			}
			set
			{
				mDockable = value;
			}
		}
		public bool Floatable
		{
			get
			{
				return mFloatable;
			}
			set
			{
				mFloatable = value;
			}
		}
		public bool CreateFloaterAction
		{
			get
			{
				return mCreateFloaterAction;
			}
			set
			{
				mCreateFloaterAction = value;
			}
		}
		public bool CreateSecondaryViewAction
		{
			get
			{
				return mCreateSecondaryViewAction;
			}
			set
			{
				mCreateSecondaryViewAction = value;
			}
		}
		public int Width
		{
			get
			{
				return mWidth;
			}
			set
			{
				mWidth = value;
			}
		}
		public int Height
		{
			get
			{
				return mHeight;
			}
			set
			{
				mHeight = value;
			}
		}
		public bool SmallBorder
		{
			get
			{
				return mSmallBorder;
			}
			set
			{
				mSmallBorder = value;
			}
		}
		public bool NoToolbar
		{
			get
			{
				return mNoToolbar;
			}
			set
			{
				mNoToolbar = value;
			}
		}
		public bool NoViewSwitcher
		{
			get
			{
				return mNoViewSwitcher;
			}
			set
			{
				mNoViewSwitcher = value;
			}
		}
		/// <summary>
		/// Falls back to Name while no title has been set, so a null assignment restores the
		/// default.
		/// </summary>
		public string DialogTitle
		{
			get
			{
				if (mDialogTitle == null)
					return Name;
				return mDialogTitle;
			}
			set
			{
				mDialogTitle = value;
			}
		}
		public abstract ClassDesc ClassDesc { get; }

		#endregion Properties

		public abstract Control GetCustomControl();

		#region Static Methods

		public override Type CategorizedType
		{
			get { return typeof(ACustomControlClassDesc); }
		}

		/// <summary>
		/// The class descriptor is fetched from the type manager, and nothing is registered unless
		/// it derives from ACustomControlClassDesc. Both static collections are created on first
		/// use.
		/// </summary>
		public static void RegisterCustomControl(Type t)
		{
			ClassDesc cd = Core.TypeManager.GetClassDesc(t);
			if (t == null)
				return;

			ACustomControlClassDesc classDesc = cd as ACustomControlClassDesc;
			if (classDesc == null)
				return;

            if (msControl == null)
			    msControl = new ArrayList();

			// With duplicate ActionIDs the list keeps every descriptor, while the table below
			// keeps only the last one registered.
			msControl.Add(classDesc);

			if (msClassDescs == null)
				msClassDescs = new Hashtable();
			msClassDescs[classDesc.ActionID] = classDesc;
		}
		
		/// <summary>
		/// Looks up msClassDescs, so the name is an ActionID, not the display Name.
		/// </summary>
		public static ACustomControlClassDesc GetClassDesc(string name)
		{
			return (ACustomControlClassDesc)msClassDescs[name];
		}

		public static IEnumerable CustomControlClassDescs
		{
			get
			{
				return msControl;
			}
		}

		/// <summary>
		/// Linear search of the registration list by ActionID. With duplicates it returns the
		/// earliest registered, unlike GetClassDesc, which returns the latest.
		/// </summary>
		public static ACustomControlClassDesc GetCustomControlClassDesc(string name)
		{
			foreach (ACustomControlClassDesc ratcd in msControl)
			{
				if (ratcd.ActionID == name)
				{
					return ratcd;
				}
			}
			return null;
		}

		/// <summary>
		/// Descriptors with a null or empty ActionID get no items. Item IDs append ".Secondary" or
		/// ".Floater" to the ActionID, so "Action.X" yields "Action.X.Secondary" and
		/// "Action.X.Floater".
		/// </summary>
		internal static void CreateActionItems()
		{
			// iterate through the list
			for (int i = 0; i < msControl.Count; i++)
			{
				ACustomControlClassDesc cd = (ACustomControlClassDesc)msControl[i];

				if (cd.ActionID != null && cd.ActionID != "")
				{
					// if it has the "create secondary view action item" activated, we will create it now.
					if (cd.CreateSecondaryViewAction == true)
					{
						CreateSecondaryViewActionItem(cd);
					}

					// if it has the "create floater action item" activated, we will create it now.
					if (cd.CreateFloaterAction == true)
					{
						CreateFloaterActionItem(cd);
					}	
				}
			}
		}

		private static void CreateFloaterActionItem(ACustomControlClassDesc cd)
		{
			ControlFloaterActionItem ai = new ControlFloaterActionItem(cd);
			// Assigning through the indexer stores the item under its ID. A later call with the
			// same descriptor would replace the earlier item.
			Core.ActionManager[ai.ID] = ai;
		}

		private static void CreateSecondaryViewActionItem(ACustomControlClassDesc cd)
		{
			ControlSecondaryActionItem ai = new ControlSecondaryActionItem(cd);
			Core.ActionManager[ai.ID] = ai;
		}

		/// <summary>
		/// Action item that adds the descriptor's control to the application's secondary view. It
		/// forwards most behaviour flags to the descriptor.
		/// </summary>
		private class ControlSecondaryActionItem : AActionItem
		{
			private ACustomControlClassDesc mCD;

			public ControlSecondaryActionItem(ACustomControlClassDesc cd)
			{
				// Subscribing to this event makes InvokeCallback re-evaluate Enabled whenever the
				// secondary view appears or goes away.
				Core.ActionManager.AddActionEvent(this, "SecondaryViewStatusChanged");
				mCD = cd;
				// Starts disabled until the first SecondaryViewStatusChanged callback finds a
				// secondary view.
				Enabled = false;
				IconIndex = mCD.IconIndex;
				if (mCD.ActionEvents != null)
				{
					foreach (string s in mCD.ActionEvents)
					{
						Core.ActionManager.AddActionEvent(this, s);
					}
				}
			}

			public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
			{
				// The cast assumes the application's secondary view is a SecondaryView. When none
				// exists, the item does nothing and still returns null.
				SecondaryView ss = (SecondaryView) AppApi.App.SecondaryView;
				if(ss != null)
				{
					ss.AddCustomControl(mCD);
				}
				return null;
			}

			public override string ID
			{
				get
				{
					return mCD.ActionID + ".Secondary";
				}
			}

			public override string UIName
			{
				get
				{
					return mCD.Name;
				}
			}

			public override string Description
			{
				get
				{
					return mCD.ActionDescription + " Docked";
				}
			}

			public override Category Category
			{
				get
				{
					string catID = mCD.ActionCategoryID;
					// Only the Windows category is redirected to its ".Docked" sub-category. Every
					// other category ID is used as given.
					if (catID == "Category.Actions.Windows")
					{
						catID = catID + ".Docked";
					}
					return Core.CategoryManager[catID];
				}
			}

			/// <summary>
			/// Updates Enabled from the presence of a secondary view on every event, then passes
			/// the event on to the descriptor.
			/// </summary>
			public override void InvokeCallback(string eventName)
			{
				Enabled = (AppApi.App.SecondaryView != null) ? true : false;
				mCD.ActionEvent(eventName);
			}

			public override bool AutoBeginAccept
			{
				get { return mCD.AutoBeginAccept; }
			}

			public override bool CatchInvokeErrors
			{
				get { return mCD.CatchInvokeErrors; }
			}

			public override bool AutoSuspendResumeUpdate
			{
				get { return mCD.AutoSuspendResumeUpdate; }
			}

			public override bool AutoAnimationPushPopModeSpecified
			{
				get { return mCD.AutoAnimationPushPopModeSpecified; }
			}

			public override AnimationModes AutoAnimationPushPopMode
			{
				get { return mCD.AutoAnimationPushPopMode; }
			}

			public override AActionItem.RecordModes Record
			{
				get { return mCD.Record; }
			}

			public override bool Public
			{
				// Visible only when the named environment variable exists, whatever its value. The
				// descriptor's own Public flag is ignored here.
				get { return (System.Environment.GetEnvironmentVariable("CaltetroDebugMenu") != null); }
			}

			public override bool ToggleStyle
			{
				get { return mCD.ToggleStyle; }
			}

			public override string IconFile
			{
				get { return mCD.IconFile; }
			}
		}

		/// <summary>
		/// Action item that opens the descriptor's control in a new CustomControlForm.
		/// </summary>
		private class ControlFloaterActionItem : AActionItem
		{
			private ACustomControlClassDesc mCD;

			public ControlFloaterActionItem(ACustomControlClassDesc cd)
			{
				mCD = cd;
				Enabled = mCD.InitEnabled;
				IconIndex = mCD.IconIndex;
				if (mCD.ActionEvents != null)
				{
					foreach (string s in mCD.ActionEvents)
					{
						Core.ActionManager.AddActionEvent(this, s);
					}
				}
			}

			public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
			{
				CustomControlForm ccf = new CustomControlForm(mCD);
	
				// A first parameter of true shows the form modally. In that case the form is
				// returned only when closed with OK, otherwise null. Any other call shows it
				// modelessly and returns it at once.
				if (iparameters != null && iparameters.Length > 0 && (bool)iparameters[0])
				{
					if (ccf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					{
						return null;
					}
					return ccf;
				}
				ccf.Show();
				return ccf;
			}

			public override string ID
			{
				get
				{
					return mCD.ActionID + ".Floater";
				}
			}

			public override string UIName
			{
				get
				{
					return mCD.Name;
				}
			}

			public override string Description
			{
				get
				{
					return mCD.ActionDescription + " Floater";
				}
			}

			public override Category Category
			{
				get
				{
					string catID = mCD.ActionCategoryID;
					return Core.CategoryManager[catID];
				}
			}

			public override void InvokeCallback(string eventName)
			{
				// When a secondary-view item also exists, that item forwards the events. Skipping
				// them here keeps the descriptor from receiving each event twice.
				if (mCD.CreateSecondaryViewAction == false)
				{
					mCD.ActionEvent(eventName);
				}
			}

			public override bool AutoBeginAccept
			{
				get { return mCD.AutoBeginAccept; }
			}

			public override bool CatchInvokeErrors
			{
				get { return mCD.CatchInvokeErrors; }
			}

			public override bool AutoSuspendResumeUpdate
			{
				get { return mCD.AutoSuspendResumeUpdate; }
			}

			public override bool AutoAnimationPushPopModeSpecified
			{
				get { return mCD.AutoAnimationPushPopModeSpecified; }
			}

			public override AnimationModes AutoAnimationPushPopMode
			{
				get { return mCD.AutoAnimationPushPopMode; }
			}

			public override AActionItem.RecordModes Record
			{
				get { return mCD.Record; }
			}

			public override Type ReturnType
			{
				get
				{
					return typeof(CustomControlForm);
				}
			}

			public override bool Public
			{
				// Requires both the descriptor's Public flag and the presence of the environment
				// variable.
				get { return mCD.Public && (System.Environment.GetEnvironmentVariable("CaltetroDebugMenu") != null); }
			}

			public override bool ToggleStyle
			{
				get { return mCD.ToggleStyle; }
			}

			public override string IconFile
			{
				get { return mCD.IconFile; }
			}
		}
		#endregion Static Methods

		#region Fields

		private bool mFixedHeight = false;
		private bool mFixedWidth = false;
		private bool mFixedCreationHeight = false;
		private bool mFixedCreationWidth = false;
		private bool mDockable = true;
		private bool mFloatable = true;
        private bool mCreateFloaterAction = false;
        private bool mCreateSecondaryViewAction = false;
		/// <summary>
		/// -1 is the default width and height until a descriptor sets a size.
		/// </summary>
		private int mWidth = -1;
		private int mHeight = -1;
		private bool mSmallBorder = false;
		private bool mNoToolbar = false;
		private bool mNoViewSwitcher = false;
		private string mDialogTitle = null;
		
		/// <summary>
		/// Stay null until the first RegisterCustomControl call creates them.
		/// </summary>
		private static ArrayList msControl = null;
		private static Hashtable msClassDescs = null;

		#endregion

	}
}

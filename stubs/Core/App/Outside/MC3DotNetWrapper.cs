// Stand-in for the native telemetry wrapper (MC3DotNetWrapper); not part of the product.
// Nothing leaves the machine: the facade only records, in memory, whether it was started and
// which waypoints were reached, and keeps the user's opt-in answer in the user's defaults.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace MC3DotNetWrapper
{
	public class mgMLAttribute
	{
		private readonly string mName;
		private object mValue;

		public mgMLAttribute(string name)
		{
			mName = name;
		}

		public mgMLAttribute(string name, string value)
		{
			mName = name;
			mValue = value;
		}

		public string Name
		{
			get { return mName; }
		}

		public object Value
		{
			get { return mValue; }
		}

		public void SetValue(int value)
		{
			mValue = value;
		}

		public void SetValue(string value)
		{
			mValue = value;
		}

		public void SetValue(bool value)
		{
			mValue = value;
		}
	}

	public class mgMLState
	{
		private readonly string mName;
		private readonly List<mgMLAttribute> mAttributes = new List<mgMLAttribute>();

		public mgMLState(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}

		public IList<mgMLAttribute> Attributes
		{
			get { return mAttributes; }
		}

		public void AddAttribute(mgMLAttribute attribute)
		{
			mAttributes.Add(attribute);
		}
	}

	public class mgMLWaypoint
	{
		private readonly string mName;
		private readonly List<mgMLState> mStates = new List<mgMLState>();

		public mgMLWaypoint(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}

		public IList<mgMLState> States
		{
			get { return mStates; }
		}

		public void AddState(mgMLState state)
		{
			mStates.Add(state);
		}
	}

	/// <summary>
	/// The telemetry session: from Initialize to Uninitialize, and only while the user takes part
	/// (the answer of the opt-in dialog, read at Initialize; a user never asked takes part).
	/// Waypoints reached while active are kept in Waypoints.
	/// </summary>
	public static class mgMLFacade
	{
		private static bool msInitialized;
		private static bool msActive;
		private static readonly List<mgMLWaypoint> msWaypoints = new List<mgMLWaypoint>();

		/// <summary>The waypoints recorded during this session, starting with the start-up one.</summary>
		public static IList<mgMLWaypoint> Waypoints
		{
			get { return msWaypoints; }
		}

		public static bool IsMC3Active()
		{
			return msActive;
		}

		public static void Initialize(mgMLWaypoint startWaypoint, string upiFile, string mapFile, string subscriptionMacID,
			int languageLCID, uint crashCount, long totalTime, long userTime, bool debug, string serialNumber)
		{
			msWaypoints.Clear();
			msInitialized = true;
			msActive = TakesPart;
			WaypointReached(startWaypoint);
		}

		public static void Uninitialize(mgMLWaypoint shutdownWaypoint)
		{
			WaypointReached(shutdownWaypoint);
			msInitialized = false;
			msActive = false;
		}

		public static void WaypointReached(mgMLWaypoint waypoint)
		{
			if (msActive)
			{
				msWaypoints.Add(waypoint);
			}
		}

		/// <summary>
		/// On demand (not at start-up, which only reads the stored answer): asks whether the user
		/// takes part, stores the answer and lets the running session follow it.
		/// </summary>
		public static void DisplayOptInDialog(IntPtr owner, bool atStartup)
		{
			if (atStartup)
			{
				return;
			}
			DialogResult answer = V12MessageBox.Show(
				"Do you want to take part in the Customer Involvement Program?\n\n" +
				"While you take part, the program records which commands you use\nand which kinds of files you open and save. " +
				"Nothing leaves this computer.\n\n" + (TakesPart ? "You take part now." : "You do not take part now."),
				"Customer Involvement Program", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (answer == DialogResult.Cancel)
			{
				return;
			}
			Core.DefaultsManager.SetDefault("CustomerInvolvement", typeof(mgMLFacade), answer == DialogResult.Yes);
			msActive = msInitialized && TakesPart;
		}

		/// <summary>The stored answer of the opt-in dialog; true while the user was never asked.</summary>
		private static bool TakesPart
		{
			get { return (bool)Core.DefaultsManager.GetDefault("CustomerInvolvement", typeof(mgMLFacade), true); }
		}
	}
}

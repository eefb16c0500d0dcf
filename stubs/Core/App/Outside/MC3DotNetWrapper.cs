// Stand-in for the native telemetry wrapper (MC3DotNetWrapper); not part of the product.
// Nothing leaves the machine: the facade only records, in memory, whether it was started and
// which waypoints were reached.
using System;
using System.Collections.Generic;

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
	/// The telemetry session: active from Initialize to Uninitialize. Waypoints reached while
	/// active are kept in Waypoints; the opt-in dialog is only counted, never shown.
	/// </summary>
	public static class mgMLFacade
	{
		private static bool msActive;
		private static readonly List<mgMLWaypoint> msWaypoints = new List<mgMLWaypoint>();
		private static int msOptInRequests;

		/// <summary>The waypoints recorded during this session, starting with the start-up one.</summary>
		public static IList<mgMLWaypoint> Waypoints
		{
			get { return msWaypoints; }
		}

		/// <summary>How often the opt-in dialog was asked for.</summary>
		public static int OptInRequests
		{
			get { return msOptInRequests; }
		}

		public static bool IsMC3Active()
		{
			return msActive;
		}

		public static void Initialize(mgMLWaypoint startWaypoint, string upiFile, string mapFile, string subscriptionMacID,
			int languageLCID, uint crashCount, long totalTime, long userTime, bool debug, string serialNumber)
		{
			msWaypoints.Clear();
			msActive = true;
			msWaypoints.Add(startWaypoint);
		}

		public static void Uninitialize(mgMLWaypoint shutdownWaypoint)
		{
			if (msActive)
			{
				msWaypoints.Add(shutdownWaypoint);
			}
			msActive = false;
		}

		public static void WaypointReached(mgMLWaypoint waypoint)
		{
			if (msActive)
			{
				msWaypoints.Add(waypoint);
			}
		}

		public static void DisplayOptInDialog(IntPtr owner, bool atStartup)
		{
			msOptInRequests++;
		}
	}
}

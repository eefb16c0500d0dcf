/*
 * Drives the session exposed by the MC3DotNetWrapper facade. ClassInit registers a debug flag and
 * one instance as the ICIPManager service. InitCIP gathers startup data from the registry, the
 * current culture, process times and the serial number, passes it to the facade's Initialize, and
 * then opens the opt-in dialog; UninitCIP sends a shutdown waypoint. The RegisterWaypoint
 * overloads build a waypoint with one state and its attributes and report it. A debug flag or an
 * environment variable makes InitCIP return early, which leaves the initialized flag false, and
 * facade failures are written to the debug printer rather than thrown.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.Kernel.ManagedUtilities;
using MC3DotNetWrapper;

namespace LANDEFEN.UI.UILib
{
    public class CIPManager : ICIPManager
    {
        #region Private Data Members

        // CIP Initialization flag
        private bool mCIPInitialized;

        // The upi filepath and mapfile filepath
        private readonly string upiFilePath = @"\Upi\upiconfig.xml";
        /// <summary>
        /// Both paths begin with a backslash because they are appended to the directory from
        /// Path.GetDirectoryName, which has no trailing separator.
        /// </summary>
        private readonly string mapFilePath = @"\CIP\mapfile.mlm";

        // Start timer to retririve a timestamp
        private int mStartTime;

        #endregion

        #region ICIPManager Implementation

        /// <summary>
        /// Counts from the mStartTime recorded in InitCIP, using int arithmetic; for example, a
        /// counter of 7,500,000 with a start of 2,500,000 gives 5,000,000 / 1000 = 5000.
        /// </summary>
        public int TimeStamp
        {
            get
            {
                int dwCurrentTime = Win32Util.GetHighResolutionCounter();
                dwCurrentTime -= mStartTime;
                return dwCurrentTime / 1000; // Convert micro seconds into milliseconds
            }
        }

        /// <summary>
        /// The facade is queried only when CIP is enabled and InitCIP reached the point of setting
        /// the flag, so a disabled or failed startup never calls IsMC3Active.
        /// </summary>
        public bool CIPActive
        {
            get
            {
                if (!IsCIPEnabled)
                {
                    return false;
                }
                else if (!mCIPInitialized)
                {
                    return false;
                }
                return mgMLFacade.IsMC3Active();
            }
        }

        public bool CIPInitialized
        {
            get
            {
                return mCIPInitialized;
            }
        }

        /// <summary>
        /// Read fresh on every access, not cached. The debug flag wins first; otherwise the
        /// environment variable disables CIP only for "1", "Y" or "YES" in any case, so "yes"
        /// disables but "true" or an unset variable leaves it enabled.
        /// </summary>
        private static bool IsCIPEnabled
        {
            get
            {
                if (Core.CorePreferencesManager.DebugFlag["DisableCIP"])
                {
                    return false;
                }

                string value = Environment.GetEnvironmentVariable("CALTETRO_DISABLE_CIP");
                if (value != null)
                {
                    if (String.Compare(value, "1", true) == 0)
                    {
                        return false;
                    }
                    else if (String.Compare(value, "Y", true) == 0)
                    {
                        return false;
                    }
                    else if (String.Compare(value, "YES", true) == 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// For Core registration from Command.cs
        /// Used to add the DebugFlag
        /// </summary>
        /// <param name="thisType"></param>
        public static void ClassInit(Type thisType)
        {
            // Registers the flag that IsCIPEnabled reads, then makes a single instance available
            // as the ICIPManager service.
            Core.CorePreferencesManager.DebugFlag.RegisterDebugFlag("DisableCIP");
            //register service
            CIPManager f = new CIPManager();
            Core.RegisterService(typeof(ICIPManager), f);
        }

        // CIP Initialization
        public void InitCIP(IntPtr mainWndHandle)
        {
            // The start time is taken before the enabled check, so TimeStamp counts from here even
            // when CIP is disabled.
            mStartTime = Win32Util.GetHighResolutionCounter();

            // CIPEnabled?
            if (!IsCIPEnabled)
            {
                return;
            }

            try
            {
                // Register common waypoint
                mgMLWaypoint startWaypoint = new mgMLWaypoint("COMMON.STARTUP");

                string appPath = GetExePath();

                // Construct the upi file absolute path and mapfile absolute file path
                string upiAbsoluteFilePath = appPath + upiFilePath;
                string mapAbsoluteFilePath = appPath + mapFilePath;

                string subscriptionMacID = string.Empty;
                // If the key is absent, key is null and GetValue throws; the catch logs this and
                // leaves subscriptionMacID empty so startup continues.
                try
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Autodesk\\SendMiniDmp\\Settings");
                    subscriptionMacID = (string)key.GetValue("SubscriptionMacID");
                }
                catch
                {
                    LANDEFEN.CoreApi.DebugPrinter.WriteLine("Get the SubscriptionMacID failed");
                }

                // Language Identifier for translation purpose
                int languageLCID = CultureInfo.CurrentCulture.LCID;

                // Number of crashes statistic
                uint crashCount = GetCrashCount();

                // Uptimes
                long totalTime = 0;
                long userTime = 0;
                // Combines stored totals from the registry with the time of the current session.
                GetAccumulateTime(out totalTime, out userTime);

                // Product Serial Number
                string serialNumber = AppApi.App.SerialNumber;

                // Initialize CIP
                mgMLFacade.Initialize(startWaypoint, upiAbsoluteFilePath, mapAbsoluteFilePath,
                    subscriptionMacID, languageLCID, crashCount, totalTime, userTime, false, serialNumber);

                // Set the CIP initialization flag
                mCIPInitialized = true;

                //load the opt in pages and determine if we need to show the optin dialog
                mgMLFacade.DisplayOptInDialog(mainWndHandle, true);
            }
            catch
            {
                // Any exception in the block ends here; if it occurs before the flag is set,
                // CIPInitialized stays false and CIPActive reports false.
                DebugPrinter.WriteLine("Initialize CIP failed");
            }
        }

        /// <summary>
        /// Runs without checking whether CIP is enabled or initialized; any failure is only logged.
        /// </summary>
        public void UninitCIP()
        {
            try
            {
                // Register common waypoint
                mgMLWaypoint shutdownWaypoint = new mgMLWaypoint("COMMON.SHUTDOWN");
                mgMLFacade.Uninitialize(shutdownWaypoint);
            }
            catch
            {
                DebugPrinter.WriteLine("Uninitialize CIP failed");
            }
        }

        public void OptInCIP()
        {
            try
            {
                // Passes a zero window handle and false, where the startup call in InitCIP passes
                // the main window and true.
                mgMLFacade.DisplayOptInDialog(System.IntPtr.Zero, false);
            }
            catch
            {
                DebugPrinter.WriteLine("Fail to open CIP OptIn Dialog");
            }
        }

        #endregion

        #region Private Methods

        //return the executable path
        private String GetExePath()
        {
            // The directory of the process's entry assembly serves as the base for both
            // configuration paths.
            Assembly executable = Assembly.GetEntryAssembly();
            return Path.GetDirectoryName(executable.Location);
        }

        private uint GetCrashCount()
        {
            uint crashCount = 0;
            // CreateSubKey opens the key or creates it, so on a first run the key exists with no
            // values and Count falls back to 0.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\" + BuildUtil.GetRegistryPath() + "\\MiniDump");
            if (key != null)
            {
                Object value = key.GetValue("Count", 0);
                crashCount = Convert.ToUInt32(value);
            }
            return crashCount;
        }

        /// <summary>
        /// Example: stored totals of 1000 and 400, with a session userTime of 50 and upTime of 30,
        /// give 1030 and 450.
        /// </summary>
        private void GetAccumulateTime(out long accumulatedUptime, out long accumulatedUserUptime)
        {
            accumulatedUptime = 0;
            accumulatedUserUptime = 0;

            GetUptimeData(out accumulatedUptime, out accumulatedUserUptime);

            long startTime;
            long currentTime;
            long userTime;
            long upTime;
            //user time is Session Duration Time, it should be (current time) - (process start time)
            startTime = Win32Util.ProcesStartTime();
            currentTime = Win32Util.CurrentTime();
            // Session length is the current time minus the process start time, in whatever units
            // Win32Util returns.
            userTime = currentTime - startTime;
            accumulatedUserUptime += userTime;

            //uptime is Application Uptime, is (current time since Utilities Designed initialization) + Previous Utilities Designed session uptime
            upTime = Win32Util.UnmanagedProcessTime();
            accumulatedUptime += upTime;
        }

        private void GetUptimeData(out long uptime, out long userUptime)
        {
            uptime = 0;
            userUptime = 0;

            string subkey = "Software\\" + BuildUtil.GetRegistryPath() + "\\MiniDump";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey);
            if (key != null)
            {
                // The stored values must be 64-bit, because the unboxing cast accepts only a boxed
                // long; a missing value falls back to 0L.
                uptime = (long)key.GetValue("AccumulatedUptime", (long)0);
                userUptime = (long)key.GetValue("AccumulatedUserUptime", (long)0);
                key.Close();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds one waypoint holding one state with one string attribute and reports it; failures
        /// are logged, not thrown.
        /// </summary>
        public void RegisterWaypoint(string waypointName, string stateName, string attributeName, string attributeValue)
        {
            try
            {
                mgMLWaypoint waypoint = new mgMLWaypoint(waypointName);
                mgMLState state = new mgMLState(stateName);
                waypoint.AddState(state);
                mgMLAttribute stringAttribute = new mgMLAttribute(attributeName, attributeValue);
                state.AddAttribute(stringAttribute);
                mgMLFacade.WaypointReached(waypoint);
            }
            catch
            {
                DebugPrinter.WriteLine("Fail to register the waypoint");
            }
        }

        /// <summary>
        /// Same shape as the string overload, but the value is set through SetValue with an int.
        /// </summary>
        public void RegisterWaypoint(string waypointName, string stateName, string attributeName, int attributeValue)
        {
            try
            {
                mgMLWaypoint waypoint = new mgMLWaypoint(waypointName);
                mgMLState state = new mgMLState(stateName);
                waypoint.AddState(state);
                mgMLAttribute intAttribute = new mgMLAttribute(attributeName);
                intAttribute.SetValue(attributeValue);
                state.AddAttribute(intAttribute);
                mgMLFacade.WaypointReached(waypoint);
            }
            catch
            {
                DebugPrinter.WriteLine("Fail to register waypoint");
            }
        }

        /// <summary>
        /// The names and values are paired by index; if the lengths differ, the method returns
        /// without reporting anything.
        /// </summary>
        public void RegisterWaypoint(string waypointName, string stateName, string[] attributeNames, object[] attributeValues)
        {
            try
            {
                int attrCount = attributeNames.Length;
                if (attrCount != attributeValues.Length)
                {
                    return;
                }
                else
                {
                    mgMLWaypoint waypoint = new mgMLWaypoint(waypointName);
                    mgMLState state = new mgMLState(stateName);
                    waypoint.AddState(state);
                    for (int i = 0; i < attrCount; i++)
                    {
                        mgMLAttribute attr = new mgMLAttribute(attributeNames[i]);
                        object value = attributeValues[i];
                        // Only int, string and bool values are applied; any other type is logged,
                        // but the attribute is still added to the state with no value set.
                        if (value is int)
                        {
                            int intValue = (int)value;
                            attr.SetValue(intValue);
                        }
                        else if (value is string)
                        {
                            string stringValue = value as string;
                            attr.SetValue(stringValue);
                        }
                        else if (value is bool)
                        {
                            bool boolValue = (bool)value;
                            attr.SetValue(boolValue);
                        }
                        else
                        {
                            DebugPrinter.WriteLine("Unknown type in attribute value array");
                        }

                        state.AddAttribute(attr);
                    }
                    mgMLFacade.WaypointReached(waypoint);
                }
            }
            catch
            {
                DebugPrinter.WriteLine("Fail to register waypoint");
            }
        }

        #endregion
    }


}

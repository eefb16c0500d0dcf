/*
 * Gathers several preference groups, looked up by ID from the core preferences manager, and keeps
 * each live object beside a cloned copy. Reads and edits go to the clones, and Commit pushes each
 * clone back into its live object. Commit also reports whether any property that requires a
 * restart is dirty. Value-change notifications raised by the clones are passed on to listeners
 * through PropertyValueChanged.
 */
using System;
using System.Collections.Generic;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
    public class BaseAggregator
    {
        #region Private Data Members

        /// <summary>
        /// Live preference objects keyed by ID; this class changes them only through Commit.
        /// </summary>
        private Dictionary<string, GlobalPreferences> mPrefs;
        /// <summary>
        /// Working copies keyed by the same IDs, so edits leave the live values untouched until
        /// Commit.
        /// </summary>
        private Dictionary<string, GlobalPreferences> mPrefsClone;

        /// <summary>
        /// The order of this array sets the search order used by GetProperty and GetPreferences.
        /// </summary>
        private string[] mPrefIDs;

        private string mID;

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyValueChanged;

        #endregion

        #region Protected Properties

        protected Dictionary<string, GlobalPreferences> Prefs 
        { 
            get { return mPrefs; }

        }

        protected Dictionary<string, GlobalPreferences> PrefsClone
        {
            get { return mPrefsClone; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each ID is fetched twice from the manager, once kept as is and once cloned; a duplicate
        /// ID makes Dictionary.Add throw.
        /// </summary>
        public BaseAggregator(string[] prefIDs)
        {
            mPrefIDs = prefIDs;

            mPrefs = new Dictionary<string,GlobalPreferences>();
            mPrefsClone = new Dictionary<string, GlobalPreferences>();

            for (int i = 0; i < mPrefIDs.Length; i++)
            {
                mPrefs.Add(prefIDs[i],(GlobalPreferences)Core.PreferencesManager[prefIDs[i]]);
                mPrefsClone.Add(prefIDs[i], (GlobalPreferences)Core.PreferencesManager[prefIDs[i]].Clone());

                // The handler is attached to the clone, so listeners hear about edits made before
                // Commit.
                mPrefsClone[prefIDs[i]].NonLivePropertyValueChanged += OnPropertyValueChanged;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every group is committed even after one needing a restart is found; each clone is
        /// checked after its own Commit call, using the Dirty flags it holds at that point.
        /// </summary>
        public bool Commit()
        {
            bool restartNeeded = false;
            
            for (int i = 0; i < mPrefIDs.Length; i ++)
            {
                mPrefs[mPrefIDs[i]].Commit(mPrefsClone[mPrefIDs[i]]);
                if (IsRestartNeeded(mPrefsClone[mPrefIDs[i]]))
                    restartNeeded = true;
            }

            return restartNeeded;
        }

        private bool IsRestartNeeded(Properties properties)
        {
            bool restart = false;

            foreach (PropertyAttribute p in properties.AllProperties)
            {
                if (p.Dirty && p.RequiresRestart)
                {
                    restart = true;
                    break;
                }
            }

            return restart;
        }

        /// <summary>
        /// Returns the first match in ID order from the clones, or null if no group has the
        /// property.
        /// </summary>
        public PropertyAttribute GetProperty(string name)
        {
            PropertyAttribute attribute;

            for (int i = 0; i < mPrefIDs.Length; i++)
            {
                attribute = mPrefsClone[mPrefIDs[i]].GetProperty(name);
                if (attribute != null)
                    return attribute;
            }

            return null;
        }

        /// <summary>
        /// Unlike GetProperty, this scans every group and throws if two or more have the property;
        /// it returns the matching clone, or null when none does.
        /// </summary>
        public GlobalPreferences GetPreferences(string name)
        {
            GlobalPreferences theOne = null;

            PropertyAttribute attribute;

            for (int i = 0; i < mPrefIDs.Length; i++)
            {
                attribute = mPrefsClone[mPrefIDs[i]].GetProperty(name);
                if (attribute != null)
                {
                    if (theOne == null)
                    {
                        theOne = mPrefsClone[mPrefIDs[i]];
                    }
                    else
                    {
                        throw (new Exception("There are more than one Preferences with " + name + " Property"));
                    }
                }
            }

            return theOne;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Passes the original sender, the clone that raised the event, on to subscribers.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyEventArgs e)
        {
            // Notify listners
            if (PropertyValueChanged != null)
            {
                PropertyValueChanged(sender, e);
            }
        }

        #endregion

        public string ID
        {
            get { return mID; }
            set { mID = value; } 
        }
    }
}

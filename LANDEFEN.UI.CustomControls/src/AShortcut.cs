using System.Windows.Forms;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.Kernel.ManagedUtilities;

namespace LANDEFEN.UI.CustomControls
{
	/// <summary>
    /// Shortcut is the base for all shortcut classes. Every new shortcut should
    /// derive from this class.
    /// </summary>
	public abstract class AShortcut:LANDEFEN.Kernel.V12Interfaces.IOSupport
	{
		/// <summary>
		/// In milliseconds; on save, a shortcut using this value writes -1 instead of the number.
		/// </summary>
		public static int DefaultStickyKeyInterval = 2500;

		private Keys mKey;

        bool mWantsKeyUpNotification;
        KeyState mKeyState;
        int mKeypressInterval;
        int mStartTime;

        #region Virtual methods

        /// <summary>
        /// Returns the name of the shortcut which will be used when the
        /// shortcut is written into the config file.
        /// </summary>
        /// <returns>the name of this shortcut. Cannot be null or empty.</returns>
		public abstract string Name { get; }

        /// <summary>
        /// Returns whether this is a sticky key, i.e. whether it stays down (i.e. graphics
        /// is switched while the key is beeing pressed).
        /// </summary>
        public abstract bool IsStickyKey { get; }

        /// <summary>
        /// Returns or sets the interval in milliseconds which must
        /// be exceeded before the 'sticky' stop is called. This is
        /// only valid for sticky keys.
        /// </summary>
        public abstract int StickyKeyInterval { get; set; }

        /// <summary>
        /// This method is called if the shortcut is triggered.
        /// </summary>
        public abstract void Invoke(KeyState keyState);
		#endregion

		#region Constructors
        
		/// <summary>
		/// Creates a new shortcut, key must be a valid virtual key.
		/// </summary>
		public AShortcut(Keys key)
		{
			mKey=key;
        }

        /// <summary>
        /// Creates a new shortcut which wants also key-up notification
        /// </summary>
        public AShortcut(Keys key, bool wantsKeyUpNotification)
        {
            mKey = key;
            mWantsKeyUpNotification = wantsKeyUpNotification;
        }
		#endregion

        #region Propertes

        /// <summary>
		/// Obtains the key of this shortcut.
		/// </summary>
		public Keys Key
		{
			get
			{
                return mKey;
			}
		}

        /// <summary>
        /// Low byte of the key, dropping modifier bits: Keys.Shift | Keys.A (0x10041) gives 0x41.
        /// </summary>
        public int VirtKey
        {
            get
            {
                int key = (int)mKey;
                return key & 255;
            }
        }

        /// <summary>
        /// Determines if shortcut wants to be informed about KeyUp events.
        /// </summary>
        public bool WantsKeyUpNotification
        {
            get
            {
                return mWantsKeyUpNotification;
            }
            set
            {
                mWantsKeyUpNotification = value;
            }
        }

        public KeyState KeyState
        {
            get
            {
                return mKeyState;
            }
            set
            {
                mKeyState = value;
            }
        }

        public int KeypressInterval
        {
            get
            {
                return mKeypressInterval;
            }
            set
            {
                mKeypressInterval = value;
            }
        }

        /// <summary>
        /// For KeyDown events only. Returns the value when the key was pressed down.
        /// </summary>
        public int StartTime
        {
            get
            {
                return mStartTime;
            }
        }
        #endregion

        #region Internal methods

        internal void InvokeInner(KeyState keyState)
        {
            // The state is recorded before Invoke so the subclass can read KeyState, StartTime and
            // KeypressInterval.
            mKeyState = keyState;
            if(keyState == KeyState.KeyDown)
            {
                mStartTime = Win32Util.GetHighResolutionCounter();
            }
            else
            {
                // The interval uses the start time of the last key-down; it is meaningful only for
                // shortcuts that receive key-up.
                mKeypressInterval = Win32Util.GetHighResolutionCounter() - mStartTime;
            }

            Invoke(keyState);
        }

        #endregion

        #region Public methods

        public string GetShortcutString()
        {
            return KeysStringConverter.GetKeysString(mKey);
        }
        #endregion

        #region Implementation of IOSupport
		public virtual void SaveObjectData(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
		{
			info.AddInt32("Key", (int)mKey);
			info.AddBoolean("Want", mWantsKeyUpNotification);
			if(mWantsKeyUpNotification)
			{
				// Storing -1 for the default lets a later change of DefaultStickyKeyInterval apply
				// to saved shortcuts.
				info.AddInt32("Interval", StickyKeyInterval==DefaultStickyKeyInterval ? -1:StickyKeyInterval);
			}
		}

		public virtual void LoadObjectData(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
		{
			mKey = (Keys)info.GetInt32("Key");
			mWantsKeyUpNotification = info.GetBoolean("Want");
			if(mWantsKeyUpNotification)
			{
				// The saved -1 is handed to StickyKeyInterval unchanged; the subclass setter must
				// map it back.
				StickyKeyInterval=info.GetInt32("Interval");
			}
		}

		#endregion
    }
}

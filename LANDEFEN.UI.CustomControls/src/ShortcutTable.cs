using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// This table resolves shortcuts using fast arrays. Internally it allocates
    /// 8 arrays of max virtual key size. The advantage is fast lookups compared
    /// to hashlookup. The only disadvantage is about memory consumption, but
    /// since it uses only 8 * 255 entries, also that one is nearly neglectable.
    /// </summary>
    /// <remarks>
    /// Note: Keep constant cMaxVirtKey up-to-date, otherwise
    /// array index out of bound exceptions will be thrown during lookups.
    /// </remarks>
    public class ShortcutTable : LANDEFEN.Kernel.V12Interfaces.IOSupport
    {
        /// <summary>
        /// Arrays are sized 255, so valid indexes are 0 to 254; VirtKey can yield 255, which is out
        /// of range here.
        /// </summary>
        const int cMaxVirtKey = 255;

        /// <summary>
        /// One array per modifier combination, indexed by virtual key code, so lookup is two array
        /// accesses.
        /// </summary>
        AShortcut[] mUnmodifiedKeys;
        AShortcut[] mShiftKeys;
        AShortcut[] mShiftControlKeys;
        AShortcut[] mShiftAltKeys;
        AShortcut[] mControlKeys;
        AShortcut[] mControlAltKeys;
        AShortcut[] mShiftControlAltKeys;
        AShortcut[] mAltKeys;
        Dictionary<int, System.Windows.Forms.Keys> mPressedKeys;

        #region Constructors

        /// <summary>
        /// Creates new empty shortcut table.
        /// </summary>
        public ShortcutTable()
        {
            Init();
        }


        public void Init()
        {
            mUnmodifiedKeys = new AShortcut[cMaxVirtKey];
            mShiftKeys = new AShortcut[cMaxVirtKey];
            mShiftControlKeys = new AShortcut[cMaxVirtKey];
            mShiftAltKeys = new AShortcut[cMaxVirtKey];
            mControlKeys = new AShortcut[cMaxVirtKey];
            mControlAltKeys = new AShortcut[cMaxVirtKey];
            mShiftControlAltKeys = new AShortcut[cMaxVirtKey];
            mAltKeys=new AShortcut[cMaxVirtKey];
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Picks the array for the Shift, Control and Alt bits and ignores all other bits; no
        /// modifiers selects the unmodified table.
        /// </summary>
        AShortcut[] GetTable(Keys mods)
        {
            if ((mods & Keys.Shift) != 0 &&
                (mods & Keys.Control) != 0 &&
                (mods & Keys.Alt) != 0)
            {
                return mShiftControlAltKeys;
            }
            else if ((mods & Keys.Shift) != 0 &&
                     (mods & Keys.Control) != 0 &&
                     (mods & Keys.Alt) == 0)
            {
                return mShiftControlKeys;
            }
            else if ((mods & Keys.Shift) != 0 &&
                 (mods & Keys.Control) == 0 &&
                 (mods & Keys.Alt) != 0)
            {
                return mShiftAltKeys;
            }
            else if ((mods & Keys.Shift) == 0 &&
                (mods & Keys.Control) != 0 &&
                (mods & Keys.Alt) != 0)
            {
                return mControlAltKeys;
            }
            else if ((mods & Keys.Shift) != 0 && (mods & Keys.Control) == 0 && (mods & Keys.Alt) == 0)
            {
                return mShiftKeys;
            }
            else if ((mods & Keys.Shift) == 0 && (mods & Keys.Control) != 0 && (mods & Keys.Alt) == 0)
            {
                return mControlKeys;
            }
            else if ((mods & Keys.Shift) == 0 && (mods & Keys.Control) == 0 && (mods & Keys.Alt) != 0)
            {
                return mAltKeys;
            }
            else
            {
                return mUnmodifiedKeys;
            }
        }

        /// <summary>
        /// Tests whether a key and its current state defines a shortcut.
        /// If it does, shortcut is also called and true returned, false
        /// otherwise.
        /// </summary>
        /// <param name="virtKey"></param>
        /// <param name="keyState"></param>
        /// <returns>true if shortcut found and triggered, false otherwise.</returns>
        public virtual bool DispatchShortcut(int virtKey, KeyState keyState)
        {
            // Keys beyond the arrays are ignored rather than indexed.
            if (virtKey >= cMaxVirtKey)
                return false;

            // Modifiers are sampled at key-down and stored per key, so the key-up goes to the same
            // table even if modifiers were released first.
            Keys mods = Control.ModifierKeys;
            if (keyState == KeyState.KeyDown)
            {
                // add key to pressed keys table
                if (mPressedKeys == null)
                    mPressedKeys = new Dictionary<int, Keys>(2);
                // A key already marked pressed in this table is not dispatched again until its
                // key-up arrives.
                if(!mPressedKeys.ContainsKey(virtKey))
                    mPressedKeys.Add(virtKey, mods);
                else
                    return false;
            }
            else
            {
                // remove key from pressed keys table
                if (mPressedKeys == null)
                    mPressedKeys = new Dictionary<int, Keys>(2);

                // Key-ups without a recorded key-down in this table are ignored.
                if (mPressedKeys.ContainsKey(virtKey))
                {
                    mods = mPressedKeys[virtKey];
                    mPressedKeys.Remove(virtKey);
                }
                else
                    return false;
            }

            // obtain desired shortcut table
            AShortcut[] keys = GetTable(mods);

            // index array with virtual key and obtain shortcut
            AShortcut shortcut = keys[virtKey];

            if (shortcut == null)
                return false;

            // Non-sticky shortcuts fire only on key-down; the key-up is still consumed from
            // tracking above.
            if (keyState == KeyState.KeyUp && !shortcut.WantsKeyUpNotification)
                return false;

            shortcut.InvokeInner(keyState);
            return true;
        }

        /// <summary>
        /// Adds shortcut to the table. If shortcut already exists, it
        /// will be replaced with the new one.
        /// </summary>
        public void AddShortcut(AShortcut shortcut)
        {
            // Only one shortcut fits per key and modifier combination; adding another replaces it.
            AShortcut[] keys = GetTable(shortcut.Key);

            // store shortcut in array
            keys[shortcut.VirtKey] = shortcut;
        }

        /// <summary>
        /// Removes shortcut from the table.
        /// </summary>
        public void RemoveShortcut(AShortcut shortcut)
        {
            AShortcut[] keys = GetTable(shortcut.Key);

            // clear shortcut in array
            keys[shortcut.VirtKey] = null;
        }

        /// <summary>
        /// Removes all shortcuts from this table.
        /// </summary>
        public void RemoveAllShortcuts()
        {
            Init();
        }

        /// <summary>
        /// Returns the shortcut associated with key. If no
        /// association is found null is returned.
        /// </summary>
        public AShortcut GetShortcutFor(Keys key)
        {
            AShortcut[] keys = GetTable(key);

            int virtKey = (int)key;
            // Masks off modifier bits: Keys.Control | Keys.F (0x20046) gives 0x46.
            int mod = virtKey & cMaxVirtKey;
            return keys[mod];
        }

        #endregion

        #region Helper methods

        int CountArray(AShortcut[] arr)
        {
            int num = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != null)
                    num++;
            }
            return num;
        }

        int AddToArray(AShortcut[] keys, AShortcut[] arr, int index)
        {
            int num = 0;
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] != null)
                {
                    arr[index + num] = keys[i];
                    num++;
                }
            }
            return index + num;
        }

        /// <summary>
        /// Returns an array with all registered shortcuts in
        /// this table.
        /// </summary>
        public AShortcut[] GetAllShortcuts()
        {
            int num = 0;
            num += CountArray(mUnmodifiedKeys);
            num += CountArray(mShiftKeys);
            num += CountArray(mAltKeys);
            num += CountArray(mShiftControlKeys);
            num += CountArray(mShiftAltKeys);
            num += CountArray(mControlKeys);
            num += CountArray(mControlAltKeys);
            num += CountArray(mShiftControlAltKeys);

            // Sized from the counts so that AddToArray fills it exactly; both loops must visit the
            // same arrays.
            AShortcut[] arr = new AShortcut[num];

            int index = 0;
            index = AddToArray(mUnmodifiedKeys, arr, index);
            index = AddToArray(mShiftKeys, arr, index);
            index = AddToArray(mAltKeys, arr, index);
            index = AddToArray(mShiftControlKeys, arr, index);
            index = AddToArray(mShiftAltKeys, arr, index);
            index = AddToArray(mControlKeys, arr, index);
            index = AddToArray(mControlAltKeys, arr, index);
            index = AddToArray(mShiftControlAltKeys, arr, index);

            return arr;
        }

        #endregion

        #region Implementation of IOSupport
        public void SaveObjectData(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
        {
            info.AddObject("Keys", GetAllShortcuts());
        }

        public void LoadObjectData(LANDEFEN.Kernel.V12Interfaces.IOProvider info)
        {
            // Init clears the existing shortcuts first, so the loaded set replaces rather than
            // merges.
            AShortcut[] keys = (AShortcut[])info.GetObject("Keys", typeof(AShortcut[]));
            Init();
            for (int i = 0; i < keys.Length; i++)
            {
                AddShortcut(keys[i]);
            }
        }
        #endregion
    }
}

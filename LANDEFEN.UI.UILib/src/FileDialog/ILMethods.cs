/*
 * Wraps Windows shell item identifier lists (PIDLs) and the shell's folder and view COM interfaces
 * for a file dialog. ILMethods declares the PIDL operations and has two implementations:
 * ILMethodsWin32 forwards each one to the shell exports in CustomControls.Win32, and ILMethodsNET
 * reimplements them with unsafe pointer walks over items that each start with a 2-byte cb and end
 * at a zero cb. In the managed version, new lists come from the COM task allocator and are
 * released through ILFree. ShellFolder binds ShellIDList values to IShellFolder objects, starting
 * from a cached desktop folder, and hands out ShellIDListEnumerator and ShellView wrappers.
 * OSHelper reads Environment.OSVersion to choose between OS-dependent calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using static LANDEFEN.UI.CustomControls.Win32;
using System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.UI.UILib.FileDialog
{
    //Item identifier list (IL) access methods
    #region ILMethods
    internal abstract class ILMethods
    {
        /// <summary>
        /// Every member takes or returns raw PIDL pointers. Lists returned by ILClone, ILCombine
        /// and ILLoadFromStream are new buffers that the caller releases with ILFree, while
        /// ILFindChild and ILFindLastID return pointers into a list that was passed in.
        /// </summary>
        public abstract bool ILIsEqual(IntPtr pidl1, IntPtr pidl2);
        public abstract IntPtr ILFindChild(IntPtr intPtr, IntPtr PIDL);
        public abstract IntPtr ILClone(IntPtr relativePidl);
        public abstract int ILGetSize(IntPtr PIDL);
        public abstract IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);
        public abstract int ILRemoveLastID(IntPtr PIDL);
        public abstract IntPtr ILFindLastID(IntPtr PIDL);
        public abstract void ILSaveToStream(IStream iStream, IntPtr pidl);
        public abstract void ILLoadFromStream(IStream iStream, out IntPtr pidl);

        public abstract void ILFree(IntPtr PIDL);
    }

    /// <summary>
    /// Each override passes its arguments unchanged to the matching shell function in
    /// CustomControls.Win32, so ownership and error behaviour are those of the shell; only
    /// ILLoadFromStream chooses between two functions.
    /// </summary>
    internal class ILMethodsWin32 : ILMethods
    { 
        //Call CustomControls.Win32.IL___ method to implement the Windows version.
        #region ILMethods (use original method in kernel)
        public override bool ILIsEqual(IntPtr pidl1, IntPtr pidl2)
        {
            return CustomControls.Win32.ILIsEqual(pidl1, pidl2);
        }

        public override IntPtr ILFindChild(IntPtr parent, IntPtr child)
        {
            return CustomControls.Win32.ILFindChild(parent, child);
        }
        
        public override IntPtr ILClone(IntPtr srcPidl)
        {
            return CustomControls.Win32.ILClone(srcPidl);
        }

        public override int ILGetSize(IntPtr pidl)
        {
            return CustomControls.Win32.ILGetSize(pidl);
        }

        public override IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2)
        {
            return CustomControls.Win32.ILCombine(pidl1, pidl2);
        }
        public override int ILRemoveLastID(IntPtr pidl)
        {
            return CustomControls.Win32.ILRemoveLastID(pidl);
        }

        public override IntPtr ILFindLastID(IntPtr pidl)
        {
            return CustomControls.Win32.ILFindLastID(pidl);
        }

        public override void ILSaveToStream(IStream iStream, IntPtr pidl)
        {
            CustomControls.Win32.ILSaveToStream(iStream, pidl);
        }

        public override void ILLoadFromStream(IStream iStream, out IntPtr pidl)
        {
            // On NT major version 6 and later ILLoadFromStreamEx is used; on earlier NT versions
            // and on non-NT platforms the older ILLoadFromStream is called.
            if (OSHelper.AfterVista())
                CustomControls.Win32.ILLoadFromStreamEx(iStream, out pidl);
            else
                CustomControls.Win32.ILLoadFromStream(iStream, out pidl);
        }

        public override void ILFree(IntPtr pidl)
        {
            CustomControls.Win32.ILFree(pidl);
        }
        #endregion
    }

    internal partial class ILMethodsNET : ILMethods
    {
        //Implement ILMethods in managed code.
        #region Private Methods and Variables

        //Size of the Header (in Bytes)
        private const ushort kHeaderSize = 2;

        //compare memory
        unsafe private static bool MemCmp(byte* p1, byte* p2, int size)
        {
            // Both pointers advance while their bytes match, and the method returns true only if
            // the walk covers all size bytes. A size of 0 returns true at once, and the first
            // differing byte stops the loop with false.
            byte* pTemp1 = p1;
            byte* pTemp2 = p2;

            byte* pEnd1 = pTemp1 + size;
            while (pTemp1 != pEnd1 && *pTemp1 == *pTemp2)
            {
                pTemp1++;
                pTemp2++;
            }
            return (pTemp1 == pEnd1);
        }

        //copy memory
        unsafe private static byte* MemCpy(byte* pFrom, byte* pTo, int size)
        {
            // Copies size bytes forward one at a time and returns the address just past the last
            // byte written; ILCombine uses that address as the start of its second copy.
            byte* pFromTemp = pFrom;
            byte* pToTemp = pTo;

            byte* pEnd = pToTemp + size;
            while (pToTemp != pEnd)
                *pToTemp++ = *pFromTemp++;

            return pEnd;
        }
        #endregion
        unsafe public override bool ILIsEqual(IntPtr pidl1, IntPtr pidl2)
        {
            // Both lists must be non-null: here a zero pointer throws, whereas ILGetSize treats it
            // as an empty list.
            if (pidl1 == IntPtr.Zero || pidl2 == IntPtr.Zero)
                throw new ArgumentNullException();

            bool bEqual = false;
            // Each SHITEMID begins with its 2-byte cb, which counts itself, so comparing cb and
            // then cb bytes compares the whole item, its length included.
            SHITEMID* pId1 = (SHITEMID*)pidl1;
            SHITEMID* pId2 = (SHITEMID*)pidl2;

            //Compare pId1 != pid2
            if (pId1 != pId2)
            {
                // Items of different lengths make the lists unequal. When both cb are 0, both
                // lists have reached their terminators together, which makes them equal.
                if (pId1->cb == pId2->cb)
                {
                    if (pId1->cb == 0)
                    {
                        bEqual = true;
                    }
                    else
                    {
                        byte* pb1 = (byte*)pId1;
                        byte* pb2 = (byte*)pId2;

                        byte* pb1_new = pb1 + pId1->cb;
                        byte* pb2_new = pb2 + pId2->cb;

                        //Compare memory
                        bool bEqualMem = MemCmp(pb1, pb2, pId1->cb);
                        // A matching item moves both pointers past it and recurses on the rest,
                        // one stack frame per item. Example: [cb=6 A][0] against [cb=6 A][0]
                        // matches 6 bytes, then sees two zero cbs and returns true; [cb=6 A][0]
                        // against [cb=6 A][cb=8 B][0] reaches cb 0 against 8 and returns false.
                        if (bEqualMem == true)
                        {
                            bEqual = ILIsEqual(new IntPtr(pb1_new), new IntPtr(pb2_new));
                        }
                    }
                }
            }
            else
            {
                // The same pointer passed twice counts as equal without any items being read.
                bEqual = true;
            }
            return bEqual;
        }

        unsafe public override IntPtr ILFindChild(IntPtr parent, IntPtr child)
        {

            // The result is a pointer into child, not a new buffer, so it must not be freed
            // separately and is usable only while child is.
            if (parent == IntPtr.Zero || child == IntPtr.Zero)
                throw new ArgumentNullException();

            IntPtr returnPIDL = IntPtr.Zero;

            SHITEMID* pParentId = (SHITEMID*)parent;
            SHITEMID* pChildId = (SHITEMID*)child;

            returnPIDL = new IntPtr((void*)ILFindChildInternal(pParentId, pChildId));
        
            return returnPIDL;
        }

        /// <summary>
        /// When parent's terminator is reached, every parent item has matched the child item at the
        /// same position, so the current child position is the part of child below parent. Example:
        /// parent [A][0] and child [A][B][0] match A, then the parent hits 0 and the pointer to
        /// [B][0] inside child is returned; child [C][0] instead returns zero.
        /// </summary>
        private unsafe SHITEMID* ILFindChildInternal(SHITEMID* pParentId, SHITEMID* pChildId)
        {
            //if no parent return child
            if (pParentId->cb == 0)
            {
                // An empty parent list matches any child, so the child pointer itself is returned.
                return pChildId;
            }

            SHITEMID* pResult = (SHITEMID*)IntPtr.Zero;

            //Compare pId1 != pid2
            if (pParentId != pChildId)
            {
                // A length mismatch, or a byte mismatch below, means child does not start with
                // parent's items, and zero is returned.
                if (pParentId->cb == pChildId->cb)
                {
                    byte* pb1 = (byte*)pParentId;
                    byte* pb2 = (byte*)pChildId;

                    byte* pb1_new = pb1 + pParentId->cb;
                    byte* pb2_new = pb2 + pChildId->cb;

                    //Compare memory
                    bool bEqualMem = ILMethodsNET.MemCmp(pb1, pb2, pParentId->cb);
                    if (bEqualMem == false)
                        return (SHITEMID*)IntPtr.Zero;

                    //recursive
                    return ILFindChildInternal((SHITEMID*)pb1_new, (SHITEMID*)pb2_new);
                }
                return (SHITEMID*)IntPtr.Zero;
            }
            else
            {
                return pResult;
            }
        }

        unsafe public override IntPtr ILClone(IntPtr pSrcIdl)
        {
            // The copy is a complete list, terminator included, in a new COM task-memory block
            // owned by the caller.
            int cbSrcIdl = ILGetSize(pSrcIdl);

            IntPtr newBuffer = Marshal.AllocCoTaskMem(cbSrcIdl);
            ILMethodsNET.MemCpy((byte*)pSrcIdl, (byte*)newBuffer, cbSrcIdl);
            return newBuffer;
        }


        unsafe public override int ILGetSize(IntPtr pidl)
        {
            // A null pointer counts as an empty list of size 0 rather than as an error.
            if (pidl == IntPtr.Zero)
                return 0;

            SHITEMID* pItemId = (SHITEMID*)pidl;
            ushort cbAllLength = 0;

            // Adds each item's cb until the zero terminator is reached, then adds the 2-byte
            // terminator itself; the total is kept in a ushort. Example: items of 10 and 14 bytes
            // sum to 24, and 26 is returned.
            while (pItemId->cb != 0)
            {
                cbAllLength += pItemId->cb;
                pItemId = ILGetNextID(pItemId);
            }
            cbAllLength += kHeaderSize;

            return cbAllLength;
        }

        unsafe public override IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2)
        {
            // A null argument is treated as an empty list. Two nulls give zero, and one null gives
            // a fresh copy of the other, so a new buffer is returned whenever either input is
            // non-null.
            if (pidl1 == IntPtr.Zero && pidl2 == IntPtr.Zero)
                return IntPtr.Zero;

            if (pidl1 == IntPtr.Zero && pidl2 != IntPtr.Zero)
                return ILClone(pidl2);

            if (pidl1 != IntPtr.Zero && pidl2 == IntPtr.Zero)
                return ILClone(pidl1);


            int cb1 = ILGetSize(pidl1);
            int cb2 = ILGetSize(pidl2);

            //NOTE: Reserve header region for item id list(2Byte) independently of number of list
            //Because there is same item id in 1 and 2.
            int cbNewSize = cb1 + cb2 - kHeaderSize;
            // Only one terminator is kept: pidl1 is copied without its last 2 bytes, then pidl2 is
            // copied in full with its terminator. Example: sizes 26 and 12 give a 36-byte block,
            // 24 bytes from pidl1 followed by 12 from pidl2.
            IntPtr newBuffer = Marshal.AllocCoTaskMem(cbNewSize);

            //1.Copy memory pidl1
            byte* pTo = ILMethodsNET.MemCpy((byte*)pidl1, (byte*)newBuffer, cb1 - kHeaderSize);
            //2.Copy memory pidl2
            pTo = ILMethodsNET.MemCpy((byte*)pidl2, pTo, cb2);

            return newBuffer;
        }


        unsafe public override IntPtr ILFindLastID(IntPtr pidl)
        {
            // The item before each advance is remembered, so the result points at the last item
            // with a non-zero cb inside pidl. For an empty list the loop never runs, and pidl
            // itself, which points at its terminator, is returned.
            IntPtr returnPtr = pidl;

            SHITEMID* pItemId = (SHITEMID*)pidl;
            SHITEMID* pLastItemId = (SHITEMID*)returnPtr;

            while (pItemId->cb != 0)
            {
                pLastItemId = pItemId;
                pItemId = ILGetNextID(pItemId);
            }

            return new IntPtr(pLastItemId);
        }

        unsafe public override void ILSaveToStream(IStream iStream, IntPtr pidl)
        {
            // A null list and a null stream are both rejected with NullReferenceException before
            // anything is written.
            if (pidl == IntPtr.Zero || iStream == null)
                throw new NullReferenceException();

            int iSize = ILGetSize(pidl);

            byte[] bytes = new byte[iSize];

            // The array is pinned only while MemCpy writes through the raw pointer, so its address
            // cannot move during the copy.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            byte* buffer = (byte*)Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0);

            MemCpy((byte*)pidl, buffer, iSize);
            handle.Free();

            
            //Save 2byte size header for IL to create managed stream
            byte[] sizeBytes = BitConverter.GetBytes(iSize);
            // Writes the first 2 of the 4 bytes that BitConverter produces for the size, and
            // ILLoadFromStream reads them back with ToUInt16. On a little-endian machine these are
            // the low 16 bits; for example, 26 is written as 0x1A 0x00. The list bytes follow,
            // terminator included.
            iStream.Write(sizeBytes, kHeaderSize, IntPtr.Zero);

            //Save data to passed IStream(not real stream but genuine one void*)
            iStream.Write(bytes, iSize, IntPtr.Zero);
        }

        unsafe public override void ILLoadFromStream(IStream iStream, out IntPtr pidl)
        {
            // pidl is cleared first, so it is zero if a read throws before the allocation.
            pidl = IntPtr.Zero;

            byte[] bufSize = new byte[kHeaderSize];

            //Read header size
            iStream.Read(bufSize, kHeaderSize, IntPtr.Zero);

            // The 2-byte prefix gives the full list size with its terminator, so the block
            // allocated and filled below holds a complete list, which the caller releases with
            // ILFree.
            int iSize = BitConverter.ToUInt16(bufSize, 0);
            pidl = Marshal.AllocCoTaskMem(iSize);

            byte[] buf = new byte[iSize];
            iStream.Read(buf, iSize, IntPtr.Zero);

            GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
            byte* pbyte = (byte*)Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0);
            MemCpy(pbyte, (byte*)pidl, iSize);
            handle.Free();
        }

        public override void ILFree(IntPtr pidl)
        {
            // Frees a COM task-allocator block, the allocator that ILClone, ILCombine and
            // ILLoadFromStream use here.
            Marshal.FreeCoTaskMem(pidl);
        }

        private unsafe SHITEMID* ILGetNextID(SHITEMID* pidl)
        {
            // Advances by the current item's cb. At the terminator cb is 0 and the same pointer is
            // returned, so loops that stop on cb 0 never step past the end.
            ushort cb = pidl->cb;
            if (cb != 0)
            {
                pidl = (SHITEMID*)(((byte*)pidl) + cb);
            }
            return pidl;
        }

        /// <summary>
        /// Mirrors the start of a shell item: a 2-byte cb that counts the whole item, followed by
        /// its data, of which only the first byte is declared. The code here reads only cb and
        /// moves by bytes, so the struct's own size is never used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHITEMID
        {
            public ushort cb;
            public byte abID;
        }
    }
    #endregion
    #region OSHelper
    //Helper function which knows the OS.
    internal class OSHelper
    {
        /// <summary>
        /// Returns true for any non-NT platform and for an NT version below 5.1.2600, so for
        /// example a version 5.0 system gives true; otherwise false.
        /// </summary>
        public static bool BeforeXP()
        {
            //get OS infro by .NET
            OperatingSystem os = Environment.OSVersion;

            //compare with windows xp version.
        	bool result = true;
			if (os.Platform != PlatformID.Win32NT || 
				os.Version < new Version(5, 1, 2600))
			{
				result = true;
			}
			else
			{
				result = false;
			}

			return result;
        }

        /// <summary>
        /// Returns true only on NT when the major version is 6 or more, so version 6.0 already
        /// counts.
        /// </summary>
        public static bool AfterVista()
        {
            //get OS infro by .NET
            OperatingSystem os = Environment.OSVersion;

            //compare with windows vista version.
            bool result = false;
            if (os.Platform == PlatformID.Win32NT &&
                os.Version.Major >= 6 &&
                os.Version.Major >= 1)
            {
                result = true;
            }

            return result;
        }
    }
    #endregion
    #region ShellIDListEnumerator
    /// <summary>
    /// Adapts a shell IEnumIDList to IEnumerator&lt;ShellIDList&gt;. Each MoveNext fetches one PIDL
    /// and wraps it with ShellIDList.FromPIDL.
    /// </summary>
    internal class ShellIDListEnumerator : IEnumerator<ShellIDList>
    {
        public ShellIDListEnumerator(IEnumIDList enumIdList)
        {
            // A null enumerator is replaced by one that reports S_FALSE at once, so a folder that
            // could not be enumerated yields an empty sequence.
            mEnumIDList = enumIdList ?? new NullIEnumIDList();
        }

        public ShellIDList Current
        {
            get
            {
                return mCurrentIdList;
            }
        }

        public void Dispose()
        {
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return mCurrentIdList;
            }
        }

        public bool MoveNext()
        {
            // The previous item is disposed before the next one is fetched. A ShellIDList taken
            // from Current is therefore disposed by the following MoveNext, so callers who keep an
            // item past that point need their own copy.
            if (mCurrentIdList != null)
            {
                mCurrentIdList.Dispose();
                mCurrentIdList = null;
            }

            IntPtr pidl;
            int celtFetched;

            int hResult = mEnumIDList.Next(1, out pidl, out celtFetched);
            
            // S_FALSE ends the enumeration, and any other non-zero HRESULT is thrown as its
            // matching exception. Only S_OK leads to the returned PIDL being wrapped.
            if (hResult == HRESULT.S_FALSE)
            {
                return false;
            }
            else if (hResult != 0)
            {
                throw Marshal.GetExceptionForHR(hResult);
            }
            mCurrentIdList = ShellIDList.FromPIDL(pidl);
            return true;
        }

        public void Reset()
        {
            // Rewinds the underlying enumerator but leaves Current unchanged until the next
            // MoveNext.
            mEnumIDList.Reset();
        }

        /// <summary>
        /// An empty enumerator: Next returns no element with S_FALSE, and the other members do
        /// nothing.
        /// </summary>
        private class NullIEnumIDList : IEnumIDList
        {
            public int Next(int celt, out IntPtr rgelt, out int pceltFetched)
            {
                rgelt = IntPtr.Zero;
                pceltFetched = 0;
                return HRESULT.S_FALSE;
            }

            public void Skip(int celt)
            {
            }

            public void Reset()
            {
            }

            public void Clone(out IntPtr ppenum)
            {
                ppenum = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The item fetched most recently; null before the first MoveNext and after the sequence
        /// ends.
        /// </summary>
        private ShellIDList mCurrentIdList;
        private IEnumIDList mEnumIDList;
    }
    #endregion
    #region ShellFolder
    /// <summary>
    /// Holds one IShellFolder and exposes its calls with ShellIDList arguments. Several of these
    /// calls turn COM failures into null, zero or empty results instead of exceptions.
    /// </summary>
    internal class ShellFolder : IDisposable, ICloneable
    {
        public static ShellFolder Desktop
        {
            get
            {
                IShellFolder desktop;
                // Each read gets a fresh desktop IShellFolder and a new wrapper, whereas
                // DesktopInternal caches one. A failing HRESULT is thrown as a Win32Exception
                // built from the last Win32 error.
                int hresult = SHGetDesktopFolder(out desktop);
                if (hresult != 0)
                {
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                return new ShellFolder(desktop);
            }
        }

        private static IShellFolder DesktopInternal
        {
            get
            {
                // The desktop folder is fetched on first use and kept in a static field shared by
                // all instances; ShellFolder(ShellIDList) binds other folders from it.
                if (msDesktopInternal == null)
                {
                    int hresult = SHGetDesktopFolder(out msDesktopInternal);
                    if (hresult != 0)
                    {
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                return msDesktopInternal;
            }
        }

        private static ShellIDList DesktopShellIDList
        {
            get
            {
                // ShellIDList.Desktop is read once and cached, so every comparison against the
                // desktop uses the same instance.
                if (msDesktopShellIDList == null)
                {
                    msDesktopShellIDList = ShellIDList.Desktop;
                }
                return msDesktopShellIDList;
            }
        }

        private IShellFolder IShellFolder
        {
            get
            {
                return mIShellFolder;
            }
        }

        public ShellFolder(IShellFolder shellFolder)
        {
            mIShellFolder = shellFolder;
        }

        public ShellFolder(ShellIDList idList)
        {
            // A list equal to the desktop reuses the cached desktop folder. Any other list is
            // replaced by the result of idList.FindChild(DesktopShellIDList), which is bound from
            // the desktop with the IShellFolder IID; the returned IUnknown is then turned into a
            // managed wrapper.
            if (idList.Equals(DesktopShellIDList))
            {
                Marshal.GetComInterfaceForObject(DesktopInternal, typeof(IShellFolder));
                mIShellFolder = DesktopInternal;
            }
            else
            {
                IntPtr iunkPtr;
                // The list returned by FindChild is disposed right after binding, and only the
                // bound folder is kept.
                using (ShellIDList newIdList = idList.FindChild(DesktopShellIDList))
                {
                    DesktopInternal.BindToObject(newIdList.PIDL, IntPtr.Zero, ref msIShellFolderGuid, out iunkPtr);
                    mIShellFolder = (IShellFolder)Marshal.GetObjectForIUnknown(iunkPtr);
                }
            }
        }

        ~ShellFolder()
        {
            Dispose(false);
        }

        public bool Disposed
        {
            get
            {
                return mDisposed;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the wrapper as disposed; the IShellFolder reference stays in the field, and
        /// Disposed reports the flag.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            mDisposed = true;
        }
        #region ICloneable Members

        /// <summary>
        /// The clone wraps the same IShellFolder instance rather than a separately obtained folder.
        /// </summary>
        public object Clone()
        {
            Marshal.GetComInterfaceForObject(IShellFolder, typeof(IShellFolder));
            return new ShellFolder(IShellFolder);
        }
        #endregion

        public int ParseDisplayName(IntPtr hwnd, IntPtr pbc, string displayName, ref int chEaten, out ShellIDList idList, ref SFGAOF attributes)
        {
            // idList stays null unless the HRESULT indicates success. That HRESULT is returned
            // unchanged, so callers can tell a failure from a parsed result.
            idList = null;
        
            IntPtr pidl;
            int hResult = IShellFolder.ParseDisplayName(hwnd, pbc, displayName, ref chEaten, out pidl, ref attributes);

            if (HRESULT.SUCCEEDED(hResult))
            {
                idList = ShellIDList.FromPIDL(pidl);
            }
            return hResult;
        }

        public ShellIDListEnumerator EnumObjects(IntPtr hwnd, SHCONTF grfFlags)
        {
            // If EnumObjects throws a COMException, rawEnum stays null and the returned enumerator
            // is empty.
            IEnumIDList rawEnum = null;
            try
            {
                IShellFolder.EnumObjects(hwnd, grfFlags, out rawEnum);
            }
            catch (COMException)
            {
                //利用できる項目がないとき
            }
            return new ShellIDListEnumerator(rawEnum);
        }

        /// <summary>
        /// Binds the item relative to this folder with the given IID and returns the managed
        /// wrapper, or null when the call throws a COMException.
        /// </summary>
        public object BindToObject(ShellIDList idList, IntPtr pbc, Guid riid)
        {
            IntPtr obj;
            try
            {
                IShellFolder.BindToObject(idList.PIDL, IntPtr.Zero, ref riid, out obj);
                return Marshal.GetObjectForIUnknown(obj);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same pattern as BindToObject, but asks the folder for a storage object for
        /// the item.
        /// </summary>
        public object BindToStorage(ShellIDList idList, IntPtr pbc, Guid riid)
        {
            IntPtr obj;
            try
            {
                IShellFolder.BindToStorage(idList.PIDL, IntPtr.Zero, ref riid, out obj);
                return Marshal.GetObjectForIUnknown(obj);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the folder's comparison result. A COMException yields 0, which reads the same as
        /// two equal items.
        /// </summary>
        public int CompareIDs(int lParam, ShellIDList idList1, ShellIDList idList2)
        {
            try
            {
                return IShellFolder.CompareIDs(lParam, idList1.PIDL, idList2.PIDL);
            }
            catch (COMException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Asks the folder for a view under the IShellView GUID and wraps it; errors are not caught
        /// here.
        /// </summary>
        public ShellView CreateViewObject(IntPtr hwndOwner)
        {
            Guid viewType = typeof(IShellView).GUID;
            IShellView value;
            IShellFolder.CreateViewObject(hwndOwner, ref viewType, out value);

            return new ShellView(value);
        }

        /// <summary>
        /// Passes a single PIDL (count 1). attributes goes in as the mask to query and comes back
        /// as the flags the folder reports, which is the value returned.
        /// </summary>
        public SFGAOF GetAttributesOf(ShellIDList idList, SFGAOF attributes)
        {
			CustomControls.ThrowHelper.CheckArgumentNull(idList, "idList");
            IntPtr pidl = idList.PIDL;
            IShellFolder.GetAttributesOf(1, ref pidl, ref attributes);
            return attributes;
        }

        /// <summary>
        /// Any exception, including a failed cast, gives null instead of an ExtractIcon.
        /// </summary>
        public ExtractIcon GetExtractIconObjectOf(IntPtr hwndOwner, ShellIDList idList)
        {
            Guid typeGuid = typeof(IExtractIcon).GUID;
            try
            {
                return new ExtractIcon((IExtractIcon)GetUIObjectOf(hwndOwner, idList, typeof(IExtractIcon)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests the UI object for a single child PIDL, with the reserved argument set to 0, and
        /// turns the returned IUnknown into a managed object.
        /// </summary>
        private object GetUIObjectOf(IntPtr hwndOwner, ShellIDList idList, Type type)
        {
            int i = 0;
            IntPtr ptr;
            Guid gType = type.GUID;
            IntPtr pidl = idList.PIDL;

            IShellFolder.GetUIObjectOf(hwndOwner, 1, ref pidl, ref gType, (IntPtr)i, out ptr);
            return Marshal.GetObjectForIUnknown(ptr);
        }

        public string GetDisplayNameOf(ShellIDList idList, SHGNO uFlags)
        {
            // StrRetToBuf reads a STRRET of offset type from the PIDL passed to it, here the
            // clone's, which stays alive until the using block ends. The name is limited to
            // MAX_PATH characters, and any failure or exception gives an empty string.
            using (ShellIDList idListCloned = (ShellIDList)idList.Clone())
            {
                STRRET strret = new STRRET();
                try
                {
                    IShellFolder.GetDisplayNameOf(idList.PIDL, uFlags, out strret);
                    StringBuilder name = new StringBuilder(CustomControls.Win32.MAX_PATH);
                    //can not use 'ref' because idListCloned is class variable
                    int hresult = StrRetToBuf(ref strret, idListCloned.PIDL, name, CustomControls.Win32.MAX_PATH);
                    if (HRESULT.SUCCEEDED(hresult))
                    {
                        return name.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public ShellIDList SetNameOf(IntPtr hwnd, ShellIDList idList, string pszName, SHGNO uFlags)
        {
            return null;
        }
        #region Private Variable

        private static Guid msIShellFolderGuid = typeof(IShellFolder).GUID;
        /// <summary>
        /// Process-wide caches filled on first use by DesktopInternal and DesktopShellIDList.
        /// </summary>
        private static IShellFolder msDesktopInternal;
        private static ShellIDList msDesktopShellIDList;
        private IShellFolder mIShellFolder;
        private bool mDisposed;
        #endregion
    }
    #endregion
    #region ShellView
    /// <summary>
    /// Wraps one IShellView. Most forwarding methods swallow exceptions and return a neutral value,
    /// while CreateViewWindow, SaveViewState, SelectItem and GetItemObject let exceptions through.
    /// </summary>
    internal class ShellView : IDisposable, ICloneable
    {
        public ShellView(IShellView shellView)
        {
            mIShellView = shellView;
        }

        ~ShellView()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            // A repeated call returns early; disposal only sets the flag and does not release the
            // view.
            if (mDisposed)
            { 
                return;
            }
            mDisposed = true;
        }

        public object Clone()
        {
            // The clone wraps the same IShellView object as this instance.
            Marshal.GetIUnknownForObject(mIShellView);
            return new ShellView(mIShellView);
        }

        public bool Disposed
        {
            get
            {
                return mDisposed;
            }
        }

        public IShellView IShellView
        {
            get
            {
                return mIShellView;
            }
        }

        /// <summary>
        /// Returns the view's window handle, or zero if the call throws.
        /// </summary>
        public IntPtr GetWindow()
        {
            try
            {
                IntPtr hwnd;
                IShellView.GetWindow(out hwnd);
                return hwnd;
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        public void ContextSensitiveHelp(bool fEnterMode)
        {
            try
            {
                IShellView.ContextSensitiveHelp(fEnterMode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the view's result, or 0 if the call throws.
        /// </summary>
        public int TranslateAccelerator(ref System.Windows.Forms.Message msg)
        {
            try
            {
                return IShellView.TranslateAccelerator(ref msg);
            }
            catch
            {
                return 0;
            }
        }

        public void EnableModeless(bool enable)
        {
            try
            {
                IShellView.EnableModeless(enable);
            }
            catch
            {
            }
        }

        public void UIActivate(ActivationStates activtionState)
        {
            try
            {
                IShellView.UIActivate(activtionState);
            }
            catch
            {
            }
        }

        public void Refresh()
        {
            try
            {
                IShellView.Refresh();
            }
            catch
            {
            }
        }

        public IntPtr CreateViewWindow(ShellView previousShellView, ref FolderSettings folderSetting, IShellBrowser shellBrowser, System.Drawing.Rectangle bounds)
        {
            // The browser is passed to the view as a raw COM interface pointer, the bounds are
            // converted to a native RECT, and a null previous view is passed on as null. The
            // handle of the window the view creates is returned.
            IntPtr browserPtr = Marshal.GetComInterfaceForObject(shellBrowser, typeof(IShellBrowser));
            RECT rect = RECT.FromRectangle(bounds);
            IntPtr hwnd = new IntPtr();
            IShellView prevView = (previousShellView == null) ? null : previousShellView.IShellView;
            IShellView.CreateViewWindow(prevView, ref folderSetting, browserPtr, ref rect, out hwnd);
            return hwnd;
        }

        public void DestroyViewWindow()
        {
            try
            {
                IShellView.DestroyViewWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// If GetCurrentInfo throws, a default FolderSettings is returned.
        /// </summary>
        public FolderSettings GetCurrentInfo()
        {
            FolderSettings folderSetting = new FolderSettings();
            try
            {
                IShellView.GetCurrentInfo(ref folderSetting);
            }
            catch
            {
            }

            return folderSetting;
        }

        public void SaveViewState()
        {
            IShellView.SaveViewState();
        }

        public void SelectItem(ShellIDList idList, SVSI flags)
        {
            IShellView.SelectItem(idList.PIDL, (int)flags);
        }

        /// <summary>
        /// E_NOINTERFACE is accepted like success and returns whatever o holds, which may be null;
        /// any other failure returns null.
        /// </summary>
        public Object GetItemObject(SVGIO aspectOfView, Guid riid)
        {
            object o = null;
            int result = IShellView.GetItemObject(aspectOfView, ref riid, out o);
            if (HRESULT.SUCCEEDED(result) || (result == HRESULT.E_NOINTERFACE))
            {
                return o;
            }
            return null;
        }

        /// <summary>
        /// Asks the view for an IDataObject that describes the current selection.
        /// </summary>
        IDataObject GetItemDataObject()
        {
            IDataObject dataObject;
            Guid riid = typeof(IDataObject).GUID;
            dataObject = (IDataObject)GetItemObject(SVGIO.SVGIO_SELECTION, riid);
            return dataObject;
        }

        //ATTN: You must release each ShellIDList object
        public ShellIDList[] GetSelectedItems()
        {
            // The returned array starts with the folder list from the data, followed by each
            // relative item list in order, so a selection of two files gives three entries. Every
            // entry is a clone, so it outlives the wrapper and the released medium.
            List<ShellIDList> idListArrayList = new List<ShellIDList>();

            IDataObject dataObject = null;
            try
            {
                dataObject = GetItemDataObject();
                if (dataObject != null)
                {
                    FORMATETC formatIDList = new FORMATETC();
                    // The "Shell IDList Array" clipboard format is registered by name, which
                    // yields the same id for the same name on each call. Its content is requested
                    // whole as an HGLOBAL.
                    formatIDList.cfFormat = (short)RegisterClipboardFormat("Shell IDList Array");
                    formatIDList.dwAspect = DVASPECT.DVASPECT_CONTENT;
                    formatIDList.lindex = -1;
                    formatIDList.tymed = TYMED.TYMED_HGLOBAL;

                    STGMEDIUM stgmedium;
                    dataObject.GetData(ref formatIDList, out stgmedium);

                    IntPtr hGlobal = stgmedium.unionmember;
                    //release dataobject in next using block
                    using (CIDAWrapper wrapper = new CIDAWrapper(hGlobal))
                    {
                        idListArrayList.Add((ShellIDList)ShellIDList.FromPIDL(wrapper.Folder).Clone());

                        for (int i = 0; i < wrapper.Count; i++)
                        {
                            IntPtr relPidl = wrapper[i];
                            idListArrayList.Add((ShellIDList)ShellIDList.FromPIDL(relPidl).Clone());
                        }
                    }
                    // The medium is released only after the lists have been cloned out of it. If
                    // anything throws earlier, the catch below swallows it and the lists gathered
                    // so far are returned.
                    ReleaseStgMedium(ref stgmedium);
                }
            }
            catch
            {
            }
            finally
            {
                if (dataObject != null)
                {
                    // The data object's managed wrapper is released on every path, including after
                    // a failure.
                    Marshal.ReleaseComObject(dataObject);
                }
            }

            return idListArrayList.ToArray();
        }

        /// <summary>
        /// Lists the formats the data object offers for reading, one FORMATETC per Next call, and
        /// maps each one to a WinForms DataFormats entry by clipboard id.
        /// </summary>
        System.Windows.Forms.DataFormats.Format[] GetFormats(IDataObject pDataObject)
        {
            List<System.Windows.Forms.DataFormats.Format> FormatList = new List<System.Windows.Forms.DataFormats.Format>();
            IEnumFORMATETC pEnumFORMATETC = null;

            try
            {
                pEnumFORMATETC = pDataObject.EnumFormatEtc(DATADIR.DATADIR_GET);
            }
            catch
            {
            }

            if (pEnumFORMATETC != null)
            {
                FORMATETC[] formatsArr = new FORMATETC[1] { new FORMATETC() };
                // fetched starts at 1 so the loop runs at least once. Each pass clears it, and a
                // Next call that returns nothing or throws leaves it at 0, which ends the loop.
                int[] fetched = new int[1] { 1 };

                pEnumFORMATETC.Reset();
                while (fetched[0] > 0)
                {
                    fetched[0] = 0;
                    try
                    {
                        pEnumFORMATETC.Next(1, formatsArr, fetched);
                    }
                    catch
                    {
                    }

                    if (fetched[0] > 0)
                    {
                        System.Windows.Forms.DataFormats.Format format = System.Windows.Forms.DataFormats.GetFormat((int)formatsArr[0].cfFormat);
                        FormatList.Add(format);
                    }
                }
            }

            return FormatList.ToArray();
        }
        #region Private Variable
        private IShellView mIShellView;
        private bool mDisposed;
        #endregion
    }
    #endregion
}

using System;
using System.Runtime.InteropServices;
using System.Drawing;
using LANDEFEN.UI.CustomControls;
using static LANDEFEN.UI.CustomControls.Win32;

namespace LANDEFEN.UI.UILib.FileDialog
{
	// COM wrapper using interface 'IFolderView'
	// to get CLSID = IID_IFolderView
	internal class FolderView : IDisposable, ICloneable
	{
		// disposal infrastructure

		bool mDisposed = false;
		/// <summary>
		/// Holds the view's COM object as IFolderView. Every wrapper below except GetAutoArrange
		/// swallows COM failures and returns a fallback value.
		/// </summary>
		IFolderView mFolderView;

		public FolderView( ShellView shellView )
		{
			// The cast queries the shell view's COM object for IFolderView and throws
			// InvalidCastException if the view does not support it.
			mFolderView = ( IFolderView )shellView.IShellView;
		}

		private FolderView( IFolderView folderView )
		{
			mFolderView = folderView;
		}

		~FolderView()
		{
			Dispose( false );
		}

		public bool Disposed
		{
			get
			{
				return mDisposed;
			}
		}

		public IFolderView IFolderView
		{
			get
			{
				return mFolderView;
			}
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected void Dispose( bool disposing )
		{
			if( !( mDisposed ) )
			{
				if( mFolderView != null )
				{
				}
			}
		}

		#region ICloneable 成员

		public object Clone()
		{
			IntPtr pFolderViewCloned = Marshal.GetIUnknownForObject( this.IFolderView );
			return new FolderView( this.IFolderView );
		}

		#endregion

		public FolderViewMode GetCurrentViewMode()
		{
			// The default is prefilled and passed by ref, so it comes back unchanged if the call
			// fails.
			FolderViewMode viewMode = FolderViewMode.FolderViewModeClassic;
			try
			{
				this.IFolderView.GetCurrentViewMode( ref viewMode );
			}
			catch
			{ }

			return viewMode;
		}

		public void SetCurrentViewMode( FolderViewMode viewMode )
		{
			try
			{
				this.IFolderView.SetCurrentViewMode( viewMode );
			}
			catch
			{ }
		}

		/// <summary>
		/// Returns null on any failure, so callers cannot tell a failure apart from an empty
		/// result.
		/// </summary>
		public object GetFolder( Guid riid )
		{
			object oRetval = null;

			try
			{
				this.IFolderView.GetFolder( ref riid,
					ref oRetval );

				return oRetval;
			}
			catch
			{
				return null;
			}
		}

		public ShellIDList Item( int iItemIndex )
		{
			try
			{
				ShellIDList idList;
				IntPtr pPIDL;
				// The PIDL the view returns is wrapped by ShellIDList.FromPIDL. Any failure gives
				// null instead of an exception.
				IFolderView.Item( iItemIndex, out pPIDL );
				idList = ShellIDList.FromPIDL( pPIDL );
				return idList;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Returns 0 on failure, the same value as an empty view.
		/// </summary>
		public int ItemCount( SVGIO uFlags )
		{
			try
			{
				int cItemCount;
				this.IFolderView.ItemCount( uFlags, out cItemCount );
				return cItemCount;
			}
			catch
			{
				return 0;
			}
		}

		public object Items( SVGIO uFlags,
			Guid riid )
		{
			// The riid copy is passed by ref to match the interop signature.
			object oRetItems = null; /*outer [out] REFIID parameters marked as riid could be both in and out.*/

			try
			{
				this.IFolderView.Items( uFlags, ref riid, ref oRetItems );
			}
			catch
			{ }

			return oRetItems;
		}

		public int GetSelectionMarkedItem()
		{
			// Stays -1 when no item is marked or the call fails.
			int iItem = -1;
			try
			{
				this.IFolderView.GetSelectionMarkedItem( ref iItem );
			}
			catch
			{ }

			return iItem;
		}

		public int GetFocusedItem()
		{
			// Stays -1 when no item has focus or the call fails.
			int iItem = -1;
			try
			{
				this.IFolderView.GetFocusedItem( ref iItem );
			}
			catch
			{ }

			return iItem;
		}

		public Point GetItemPosition( ShellIDList idList )
		{
			// Point.Empty on failure, the same value as an item at the origin.
			Point point = Point.Empty;
			try
			{
				this.IFolderView.GetItemPosition( idList.PIDL, ref point );
			}
			catch
			{ }

			return point;
		}

		public Size GetSpacing()
		{
			// A failed call leaves this zero size, the same result GetDefaultSpacing gives on
			// failure.
			Size size = new Size();
			try
			{
				this.IFolderView.GetSpacing( ref size );
			}
			catch
			{ }

			return size;
		}

		public Size GetDefaultSpacing()
		{
			Size size = new Size();
			try
			{
				this.IFolderView.GetDefaultSpacing( ref size );
				return size;
			}
			catch
			{
				return Size.Empty;
			}
		}

		public bool GetAutoArrange()
		{
			// The raw HRESULT is compared. S_OK (0) means auto-arrange is on, and S_FALSE or any
			// failure code reads as false.
			int hr = unchecked(this.IFolderView.GetAutoArrange());
			return hr == 0; //S_OK
		}

		public void SelectItem( int iItem,
			int dwFlags /* really SVSIF */ )
		{
			try
			{
				this.IFolderView.SelectItem( iItem,
					dwFlags );
			}
			catch
			{ }
		}

		/// <summary>
		/// Selects an item in a shell view, specifies whether the item is focused, and indicates its position in the view.
		/// </summary>
		/// <param name="cidl">[in] The number of items in <i>pidl</i>.</param>
		/// <param name="pidl">[in] A pointer to an item identifier list array. If <i>cidl</i> is zero, the children of the root folder and the root folder itself are eligible for selection, and the root folder is selected.</param>
		/// <param name="pt">[in] A pointer to a POINT structure that indicates the coordinates of the item within the view window. If the shell view is in report mode, the x-coordinate must be zero. If the shell view is in details, small icon, or list view, the y-coordinate must be zero.</param>
		/// <param name="dwFlags">[in] One or more of the <see cref="SVSI">SVSI</see> bit flags. If <see cref="SVSI.SVSI_ENSUREVISIBLE">SVSI_ENSUREVISIBLE</see> is specified, it must be specified alone.</param>
		public void SelectAndPositionItems( int cidl,
			IntPtr pidl,
			Point pt,
			SVSI dwFlags )
		{
			try
			{
				this.IFolderView.SelectAndPositionItems( cidl,
					pidl,
					ref pt,
					( int )dwFlags );
			}
			catch
			{ }
		}
	}

	/// <summary>
	/// A C# wrapper for the COM object IExtractIcon
	/// </summary>
	internal class ExtractIcon : IDisposable
	{
		/// <summary>
		/// Shared by all instances per process and filled lazily, once each, by
		/// InitSystemImageLists.
		/// </summary>
		static IntPtr msSysImgListSmall;
		static IntPtr msSysImgListLarge;

		private IExtractIcon mExtractIcon;

		private void InitSystemImageLists()
		{
			SHFILEINFO info = new SHFILEINFO();
			int iFileSize = Marshal.SizeOf( info );
			SHGFI iFlags1 = SHGFI.SysIconIndex | SHGFI.UseFileAttributes | SHGFI.Icon | SHGFI.SmallIcon;
			SHGFI iFlags2 = SHGFI.SysIconIndex | SHGFI.UseFileAttributes | SHGFI.Icon | SHGFI.LargeIcon;

			if( msSysImgListSmall == IntPtr.Zero )
			{
				// With SysIconIndex, SHGetFileInfo returns the system image list handle.
				// UseFileAttributes means no ".txt" file has to exist.
				msSysImgListSmall = Win32.SHGetFileInfo( ".txt",
					256,
					ref info,
					iFileSize,
					iFlags1 );
			}
			if( msSysImgListLarge == IntPtr.Zero )
			{
				msSysImgListLarge = Win32.SHGetFileInfo( ".txt",
					256,
					ref info,
					iFileSize,
					iFlags2 );
			}
		}

		public ExtractIcon( IExtractIcon extractIcon )
		{
			mExtractIcon = extractIcon;
		}

		#region IDisposable Members

		public void Dispose()
		{
			if( mExtractIcon != null )
			{
			}
		}

		#endregion

		/// <summary>
		/// Gets the location of an icon.
		/// </summary>
		/// <param name="inputFlags">[in] A <see cref="GILInput">GILInput</see> value that specifies the input parameters.</param>
		/// <param name="iconIndex">[in, out] The current icon index. After a successful call, this value is set to the appropriate icon index to use. See Remarks for information about how this index is interpreted.</param>
		/// <param name="outputFlags">[out] A <see cref="GILOutput">GILOutput</see> value that receives information about the icon. </param>
		/// <returns>The icon location as a string, or <c>null</c> if an error occurred.</returns>
		public string GetIconLocation( GILInput inputFlags,
			ref int iconIndex,
			out GILOutput outputFlags )
		{
			// 260 characters of room. The capacity is passed as the buffer size so the callee
			// cannot write past it.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder( 260 );
			int hr = this.mExtractIcon.GetIconLocation( inputFlags,
				buffer,
				buffer.Capacity,
				ref iconIndex,
				out outputFlags );

			// Any nonzero HRESULT, S_FALSE included, gives null.
			if( hr != 0 )
			{
				return null;
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Retrieves a large or small icon from the icon location provided by IExtractIcon.
		/// </summary>
		/// <param name="szFile">[in] Points to a null-terminated string containing the path to the file. The <i>uFlags</i> parameter specifies how this parameter is interpreted. </param>
		/// <param name="iconIndex">[in] The current icon index. After a successful call, this value is set to the appropriate icon index to use. See Remarks for information about how this index is interpreted.</param>
		/// <param name="iconSize">[in] A value that specifies the width and height of the icon in pixels. This lets a shell folder return a custom-size icon.</param>
		/// <returns>An object containing the extracted icons.</returns>
		public IconInfo Extract( String szFile,
			Int32 iconIndex,
			Int32 iconSize )
		{
			IntPtr largeIcon = System.IntPtr.Zero;
			IntPtr smallIcon = System.IntPtr.Zero;
			IconInfo retval = new IconInfo();
			int hr = 0;

			hr = this.mExtractIcon.Extract( szFile,
				iconIndex,
				ref largeIcon,
				ref smallIcon,
				iconSize );

			// S_FALSE (1) means the handler asks the caller to extract the icon itself from the
			// file. The sign of the index is dropped for ExtractIconEx.
			if( hr == 1 )
			{
				int count = Win32.ExtractIconEx( szFile,
					Math.Abs( iconIndex ),
					ref largeIcon,
					ref smallIcon,
					1 );

				// if the ExtractIconEx failed, try looking up the icon in the system's file cache				
				if( count == 0 || largeIcon == IntPtr.Zero || smallIcon == IntPtr.Zero )
				{
					SHFILEINFO shellInfo = new SHFILEINFO();
					uint size = ( uint )Marshal.SizeOf( shellInfo );
					SHGFI icsl = SHGFI.Icon | SHGFI.LargeIcon;
					SHGFI icss = SHGFI.Icon | SHGFI.SmallIcon;
					IntPtr iret;
					// This is the fallback through the shell's file info with the real path. The
					// small icon is fetched first and the large one second, and both reuse
					// shellInfo.
					iret = Win32.SHGetFileInfo( szFile, 0, ref shellInfo, ( int )size, icss );
					if( iret != IntPtr.Zero )
						smallIcon = shellInfo.hIcon;

					iret = Win32.SHGetFileInfo( szFile, 0, ref shellInfo, ( int )size, icsl );
					if( iret != IntPtr.Zero )
						largeIcon = shellInfo.hIcon;
				}
			}

			if( largeIcon != IntPtr.Zero )
			{
				System.Drawing.Icon largeTempIcon;
				largeTempIcon = System.Drawing.Icon.FromHandle( largeIcon );
				// The bitmap is copied before the handle is destroyed, so IconInfo owns images
				// that are independent of the icon handle.
				retval.LargeIcon = largeTempIcon.ToBitmap();
				Win32.DestroyIcon( largeTempIcon.Handle );
			}

			if( smallIcon != IntPtr.Zero )
			{
				System.Drawing.Icon smallTempIcon;
				smallTempIcon = System.Drawing.Icon.FromHandle( smallIcon );
				retval.SmallIcon = smallTempIcon.ToBitmap();
				Win32.DestroyIcon( smallTempIcon.Handle );
			}

			return retval;
		}
	}

	/// <summary>
	/// CIDAWrapper Wrapper to interface with marshalled pointers
	/// </summary>
	internal class CIDAWrapper : IDisposable
	{
		// appropriate information if a CIDA structure exists to release
		IntPtr mPCIDA; // pointer to CIDA structure
		IntPtr mPOffset; // pointer to offset member
		System.Runtime.InteropServices.HandleRef mHandleRef; // hGlobal containing elem

		// IDispose implementation
		public void Dispose()
		{
			Win32.GlobalUnlock( mHandleRef );
		}

		public CIDAWrapper( IntPtr hGlobal )
		{
			mHandleRef = new HandleRef( this,
				hGlobal );
			// The global block stays locked until Dispose unlocks it. Pointers returned by this
			// wrapper are valid only until then.
			this.mPCIDA = Win32.GlobalLock( mHandleRef );
			unsafe
			{
				// CIDA layout is a 4-byte item count followed by an offset array. Each offset is
				// relative to the start of the CIDA.
				this.mPOffset = new IntPtr( mPCIDA.ToInt64() + 4 );
			}
		}

		// Access to CIDA members
		public int Count
		{
			get
			{
				// Item count only; the parent folder entry is not counted.
				return Marshal.ReadInt32( this.mPCIDA,
					0 );
			}
		}
		public IntPtr Folder
		{
			get
			{
				int iOff = Marshal.ReadInt32( this.mPOffset,
				0 );
				// The first offset entry points to the parent folder PIDL.
				return new IntPtr( mPCIDA.ToInt64() + iOff );
			}
		}
		public IntPtr this[ int index ]
		{
			// Get item PIDL
			get
			{
				if( index < 0 || index >= this.Count )
				{
					throw new IndexOutOfRangeException();
				}
				// the HIDA structure offset list comprises offsets
				// for folder and then for items
				int iOff = Marshal.ReadInt32( this.mPOffset,
					( index + 1 ) * 4 );
				return new IntPtr( mPCIDA.ToInt64() + iOff );
			}
		}
	}

	/// <summary>
	/// Marshaling for COM IStream compatible HGLOBAL
	/// </summary>
	internal class HGlobalStreamWrapper : IDisposable
	{
		#region IDispose Implementation		

		/// <summary>
		/// Implements IDispose
		/// </summary>
		public void Dispose()
		{
		}

		#endregion

		private System.Runtime.InteropServices.ComTypes.IStream mStream;
		private IntPtr mStreamHandle;

		public HGlobalStreamWrapper(
			byte[] buffer )
		{
			this.mStreamHandle = System.IntPtr.Zero;
			// GHND gives zero-initialised moveable memory. A failure surfaces the Win32 error as
			// an exception.
			this.mStreamHandle = Win32.GlobalAlloc( Win32.GHND | Win32.GMEM_DDESHARE,
				buffer.Length );
			if( this.mStreamHandle == IntPtr.Zero )
			{
				throw new System.ComponentModel.Win32Exception( Marshal.GetLastWin32Error() );
			}

			System.Runtime.InteropServices.HandleRef hmem = new HandleRef( this,
				mStreamHandle );

			IntPtr pbuf = Win32.GlobalLock( hmem );
			Marshal.Copy( buffer,
				0,
				pbuf,
				buffer.Length );
			Win32.GlobalUnlock( hmem );

			// fDeleteOnRelease 0 means releasing the stream does not free this HGLOBAL.
			Win32.CreateStreamOnHGlobal( mStreamHandle,
				0,
				out mStream );
		}
		/// <summary>
		/// Starts at 256 bytes; the stream can grow past that as it is written.
		/// </summary>
		public HGlobalStreamWrapper()
			: this( 256 )
		{ }

		public HGlobalStreamWrapper( int capacity )
		{
			this.mStreamHandle = System.IntPtr.Zero;
			// Zero is accepted; only negative values are rejected.
			if( capacity < 0 )
			{
				throw new System.ArgumentException( "invalid capacity" );
			}

			this.mStreamHandle = Win32.GlobalAlloc( Win32.GHND | Win32.GMEM_DDESHARE,
				capacity );
			if( this.mStreamHandle == IntPtr.Zero )
			{
				throw new System.ComponentModel.Win32Exception( Marshal.GetLastWin32Error() );
			}

			// fDeleteOnRelease 1 means the HGLOBAL is freed together with the stream.
			Win32.CreateStreamOnHGlobal( mStreamHandle,
				1,
				out mStream );
		}

		public IntPtr InterfacePointer
		{
			get
			{
				// Each call returns a new AddRef'd pointer, which the caller must release.
				return Marshal.GetComInterfaceForObject( this.Stream, typeof( System.Runtime.InteropServices.ComTypes.IStream ) );
			}
		}

		public System.Runtime.InteropServices.ComTypes.IStream Stream
		{
			get
			{
				return this.mStream;
			}
		}

		public byte[] ToArray()
		{
			System.Runtime.InteropServices.ComTypes.STATSTG statstg;
			// STATFLAG_NONAME (1) avoids allocating a name string. Only cbSize is used.
			this.mStream.Stat( out statstg,
				1 );

			long iSize = statstg.cbSize;
			// Rewinds to the start so the whole content is read whatever the current position. The
			// stream is left at the end afterwards.
			mStream.Seek( 0,
				0,
				System.IntPtr.Zero );

			// cbSize is a long; a stream of more than int.MaxValue bytes throws here.
			byte[] buffer = new byte[ iSize ];
			mStream.Read( buffer,
				buffer.Length,
				System.IntPtr.Zero );
			return buffer;
		}
	}

	/// <summary> 
	/// Infomation of ExtractIcon 
	/// </summary> 
	public class IconInfo : System.IDisposable
	{
		private System.Drawing.Image mLargeIcon = null;
		private System.Drawing.Image mSmallIcon = null;
		private bool mLargeIconUsed = false;
		private bool mSmallIconUsed = false;

		/// <summary>
		/// Reading an image hands ownership to the caller, so Dispose will not free it. Setting an
		/// image resets that flag.
		/// </summary>
		public System.Drawing.Image LargeIcon
		{
			get
			{
				this.mLargeIconUsed = true;
				return mLargeIcon;
			}
			set
			{
				this.mLargeIcon = value;
				this.mLargeIconUsed = false;
			}
		}
		public System.Drawing.Image SmallIcon
		{
			get
			{
				this.mSmallIconUsed = true;
				return mSmallIcon;
			}
			set
			{
				this.mSmallIcon = value;
				this.mSmallIconUsed = false;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Only images never read through the getters are disposed here.
			if( mLargeIcon != null && !this.mLargeIconUsed )
			{
				mLargeIcon.Dispose();
			}
			if( mSmallIcon != null && !this.mSmallIconUsed )
			{
				mSmallIcon.Dispose();
			}
		}

		#endregion
	}
}

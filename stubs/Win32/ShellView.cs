// Stand-in for the Windows shell (shell32) on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.Win32Host
{
	/// <summary>The view of a folder's items (IShellView, IFolderView) that a browser window hosts:
	/// a list of the items the browser includes (ICommDlgBrowser.IncludeObject), in a view window
	/// placed in the browser's window. Opening an item asks the browser first
	/// (OnDefaultCommand); selection changes and renames are told to it (OnStateChange).</summary>
	sealed class ShellView : Win32.IShellView, Win32.IFolderView
	{
		const int S_OK = 0, S_FALSE = 1;
		const int SVGIO_BACKGROUND = 0, SVGIO_SELECTION = 1, SVGIO_ALLVIEW = 2;
		const int SVSI_SELECT = 0x1, SVSI_EDIT = 0x3, SVSI_DESELECTOTHERS = 0x4, SVSI_ENSUREVISIBLE = 0x8, SVSI_FOCUSED = 0x10;

		readonly ShellFolder mFolder;
		Win32.IShellBrowser mBrowser;
		Win32.ICommDlgBrowser mCommDlgBrowser;
		Win32.FolderSettings mSettings;
		ViewWindow mWindow;
		ListView mList;

		public ShellView(ShellFolder folder)
		{
			mFolder = folder;
		}

		#region The view window

		/// <summary>The view's window (as the shell's view window holds its list view). It fills in
		/// the WINDOWPOS of WM_WINDOWPOSCHANGED, which Mono posts without one, before windows that
		/// subclass it read it, and takes the view commands (WM_COMMAND, FCIDM_SHVIEW_*).</summary>
		sealed class ViewWindow : UserControl
		{
			const int WM_WINDOWPOSCHANGED = 0x0047, WM_COMMAND = 0x0111, FCIDM_SHVIEW_LARGEICON = 0x7029;
			readonly ShellView mView;
			IntPtr mWindowPos = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32.WINDOWPOS)));

			public ViewWindow(ShellView view)
			{
				mView = view;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_WINDOWPOSCHANGED && m.LParam == IntPtr.Zero && mWindowPos != IntPtr.Zero)
				{
					Win32.WINDOWPOS position = new Win32.WINDOWPOS { hwnd = Handle, x = Left, y = Top, cx = Width, cy = Height };
					Marshal.StructureToPtr(position, mWindowPos, false);
					m.LParam = mWindowPos;
				}
				else if (m.Msg == WM_COMMAND)
				{
					int command = (int)m.WParam.ToInt64() & 0xFFFF;
					if (command >= FCIDM_SHVIEW_LARGEICON && command <= FCIDM_SHVIEW_LARGEICON + 6)
					{
						mView.SetCurrentViewMode((Win32.FolderViewMode)(command - FCIDM_SHVIEW_LARGEICON + 1));
						return;
					}
				}
				base.WndProc(ref m);
			}

			/// <summary>Windows detaches the windows that subclass a window when it goes; Mono keeps
			/// them and hands them the messages still queued for it.</summary>
			protected override void OnHandleDestroyed(EventArgs e)
			{
				MonoWindows.ReleaseSubclasses(Handle);
				base.OnHandleDestroyed(e);
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				Marshal.FreeHGlobal(mWindowPos);
				mWindowPos = IntPtr.Zero;
			}
		}

		static ImageList Icons(int size)
		{
			ImageList icons = new ImageList();
			icons.ColorDepth = ColorDepth.Depth32Bit;
			icons.ImageSize = new Size(size, size);
			foreach (string kind in new string[] { "folder", "file", "computer", "drive" })
				icons.Images.Add(kind, ShellNamespace.Icon(kind, size));
			return icons;
		}

		static View ListViewOf(Win32.FolderViewMode mode)
		{
			switch ((int)mode)
			{
				case 2: return View.SmallIcon;
				case 3: return View.List;
				case 4: return View.Details;
				case 6: return View.Tile;
				// Thumbnail, thumbstrip and content modes (5, 7 and 8) fall through to large icons
				// here, unlike Windows, whose view draws each of those modes as such.
				default: return View.LargeIcon;
			}
		}

		List<byte[]> LocationOf(ListViewItem item)
		{
			return ShellNamespace.Concat(mFolder.Location, new byte[][] { (byte[])item.Tag });
		}

		/// <summary>Lists the folder's items again, each the browser includes, keeping the
		/// selection.</summary>
		void Fill()
		{
			List<string> selected = new List<string>();
			foreach (ListViewItem item in mList.SelectedItems)
				selected.Add(item.Name);
			uint flags = ShellNamespace.SHCONTF_FOLDERS | ShellNamespace.SHCONTF_NONFOLDERS;
			if (Shell32.ShowAllObjects)
				flags |= ShellNamespace.SHCONTF_INCLUDEHIDDEN;
			List<byte[]> children;
			try
			{
				children = ShellNamespace.Children(mFolder.Location, flags);
			}
			catch (COMException)
			{
				children = new List<byte[]>();
			}
			mList.BeginUpdate();
			mList.Items.Clear();
			foreach (byte[] child in children)
			{
				if (mCommDlgBrowser != null)
				{
					IntPtr pidl = ShellNamespace.Write(new byte[][] { child });
					int include = mCommDlgBrowser.IncludeObject(this, pidl);
					Marshal.FreeCoTaskMem(pidl);
					if (include != S_OK)
						continue;
				}
				mList.Items.Add(NewItem(child));
			}
			foreach (ListViewItem item in mList.Items)
				item.Selected = selected.Contains(item.Name);
			mList.EndUpdate();
		}

		ListViewItem NewItem(byte[] child)
		{
			List<byte[]> location = ShellNamespace.Concat(mFolder.Location, new byte[][] { child });
			string name = ShellNamespace.DisplayName(location, ShellNamespace.SHGDN_INFOLDER);
			ListViewItem item = new ListViewItem(name, ShellNamespace.IconKind(location));
			item.Name = name;
			item.Tag = child;
			string path = ShellNamespace.PathOf(location);
			FileSystemInfo info = path == null ? null : Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
			bool isFile = info is FileInfo && info.Exists;
			item.SubItems.Add(isFile ? string.Format("{0:N0} KB", (((FileInfo)info).Length + 1023) / 1024) : string.Empty);
			item.SubItems.Add(isFile ? (info.Extension.Length > 1 ? info.Extension.Substring(1).ToUpperInvariant() + " File" : "File") : "Folder");
			item.SubItems.Add(info != null && info.Exists ? info.LastWriteTime.ToString("g") : string.Empty);
			return item;
		}

		/// <summary>Folders first, then by name.</summary>
		sealed class ItemOrder : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				ListViewItem a = (ListViewItem)x, b = (ListViewItem)y;
				int folders = (b.ImageKey == "folder").CompareTo(a.ImageKey == "folder");
				return folders != 0 ? folders : string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		void StateChange(Win32.CDBOSC change)
		{
			if (mCommDlgBrowser != null)
				mCommDlgBrowser.OnStateChange(this, change);
		}

		/// <summary>Opening an item: the browser's default command, or else browsing into a
		/// folder.</summary>
		void DefaultCommand()
		{
			if (mCommDlgBrowser != null && mCommDlgBrowser.OnDefaultCommand(this) == S_OK)
				return;
			if (mList.SelectedItems.Count == 1 && ShellNamespace.IsFolder(LocationOf(mList.SelectedItems[0])) && mBrowser != null)
			{
				const int SBSP_RELATIVE = 0x1000;
				IntPtr pidl = ShellNamespace.Write(new byte[][] { (byte[])mList.SelectedItems[0].Tag });
				mBrowser.BrowseObject(pidl, SBSP_RELATIVE);
				Marshal.FreeCoTaskMem(pidl);
			}
		}

		/// <summary>The view's keys: F2 renames, Delete moves to the trash, F5 refreshes.</summary>
		bool Key(Keys key)
		{
			switch (key)
			{
				case Keys.F2:
					if (mList.FocusedItem != null)
						mList.FocusedItem.BeginEdit();
					return true;
				case Keys.F5:
					Fill();
					return true;
				case Keys.Delete:
					foreach (ListViewItem item in mList.SelectedItems)
						MoveToTrash(ShellNamespace.PathOf(LocationOf(item)));
					Fill();
					return true;
			}
			return false;
		}

		/// <summary>Moves a file or directory to the user's trash (the freedesktop.org trash, the
		/// recycle bin here).</summary>
		static void MoveToTrash(string path)
		{
			if (path == null || (!File.Exists(path) && !Directory.Exists(path)))
				return;
			string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			if (string.IsNullOrEmpty(dataHome))
				dataHome = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/", ".local/share");
			string files = Path.Combine(dataHome, "Trash/files"), info = Path.Combine(dataHome, "Trash/info");
			Directory.CreateDirectory(files);
			Directory.CreateDirectory(info);
			string name = Path.GetFileName(path), trashed = name;
			for (int i = 2; File.Exists(Path.Combine(files, trashed)) || Directory.Exists(Path.Combine(files, trashed)); i++)
				trashed = name + "." + i;
			File.WriteAllText(Path.Combine(info, trashed + ".trashinfo"),
				"[Trash Info]\nPath=" + Uri.EscapeUriString(path) + "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
			if (Directory.Exists(path))
				Directory.Move(path, Path.Combine(files, trashed));
			else
				File.Move(path, Path.Combine(files, trashed));
		}

		/// <summary>Tells the view window of a label edit, as a list view does (WM_NOTIFY with
		/// LVN_BEGINLABELEDITW or LVN_ENDLABELEDITW).</summary>
		void NotifyLabelEdit(int code)
		{
			const int WM_NOTIFY = 0x004E;
			// NMHDR: hwndFrom, idFrom, code.
			IntPtr header = Marshal.AllocHGlobal(3 * IntPtr.Size);
			try
			{
				Marshal.WriteIntPtr(header, mList.Handle);
				Marshal.WriteIntPtr(header, IntPtr.Size, new IntPtr(1));
				Marshal.WriteInt32(header, 2 * IntPtr.Size, code);
				MonoWindows.SendMessage(mWindow.Handle, WM_NOTIFY, new IntPtr(1), header);
			}
			finally
			{
				Marshal.FreeHGlobal(header);
			}
		}

		void AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			const int LVN_ENDLABELEDITW = -176;
			ListViewItem item = mList.Items[e.Item];
			if (!string.IsNullOrEmpty(e.Label) && e.Label != item.Text)
			{
				IntPtr pidl = ShellNamespace.Write(new byte[][] { (byte[])item.Tag });
				try
				{
					IntPtr renamed;
					mFolder.SetNameOf(IntPtr.Zero, pidl, e.Label, 0, out renamed);
					item.Tag = ShellNamespace.Read(renamed)[0];
					item.Name = e.Label;
					Marshal.FreeCoTaskMem(renamed);
					StateChange(Win32.CDBOSC.CDBOSC_RENAME);
				}
				catch (Exception error)
				{
					e.CancelEdit = true;
					MessageBox.Show(mList, error.Message, "Rename", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					Marshal.FreeCoTaskMem(pidl);
				}
			}
			NotifyLabelEdit(LVN_ENDLABELEDITW);
		}

		/// <summary>Makes a new folder ("New Folder", numbered if taken), selects it and starts
		/// renaming it.</summary>
		public void NewFolder()
		{
			string path = ShellNamespace.PathOf(mFolder.Location);
			if (path == null)
				return;
			string name = "New Folder";
			for (int i = 2; Directory.Exists(Path.Combine(path, name)) || File.Exists(Path.Combine(path, name)); i++)
				name = string.Format("New Folder ({0})", i);
			Directory.CreateDirectory(Path.Combine(path, name));
			Fill();
			ListViewItem item = mList.Items[name];
			if (item != null)
			{
				mList.SelectedItems.Clear();
				item.Selected = true;
				item.Focused = true;
				item.EnsureVisible();
				item.BeginEdit();
			}
		}

		#endregion

		#region IShellView

		public void GetWindow(out IntPtr phwnd)
		{
			phwnd = mWindow == null ? IntPtr.Zero : mWindow.Handle;
		}

		public void ContextSensitiveHelp(bool fEnterMode)
		{
		}

		/// <summary>Key messages meant for the view: handled, S_OK; anything else, S_FALSE.</summary>
		public int TranslateAccelerator(ref Message pmsg)
		{
			const int WM_KEYDOWN = 0x0100;
			if (mWindow == null || pmsg.Msg != WM_KEYDOWN || (pmsg.HWnd != mWindow.Handle && pmsg.HWnd != mList.Handle))
				return S_FALSE;
			return Key((Keys)((int)pmsg.WParam.ToInt64() & 0xFFFF) | Control.ModifierKeys) ? S_OK : S_FALSE;
		}

		public void EnableModeless(bool fEnable)
		{
			if (mWindow != null)
				mWindow.Enabled = fEnable;
		}

		public void UIActivate(Win32.ActivationStates uState)
		{
			if (uState == Win32.ActivationStates.SVUIA_ACTIVATE_FOCUS && mList != null)
				mList.Focus();
		}

		public void Refresh()
		{
			if (mList != null)
				Fill();
		}

		public void CreateViewWindow(Win32.IShellView psvPrevious, ref Win32.FolderSettings pfs, IntPtr psb, ref Win32.RECT prcView, out IntPtr phWnd)
		{
			mBrowser = (Win32.IShellBrowser)Marshal.GetObjectForIUnknown(psb);
			mCommDlgBrowser = mBrowser as Win32.ICommDlgBrowser;
			mSettings = pfs;
			IntPtr parentHandle;
			mBrowser.GetWindow(out parentHandle);
			Control parent = Control.FromHandle(parentHandle);

			mWindow = new ViewWindow(this);
			mWindow.Bounds = Rectangle.FromLTRB(prcView.left, prcView.top, prcView.right, prcView.bottom);
			mList = new ListView();
			mList.Dock = DockStyle.Fill;
			mList.HideSelection = false;
			mList.LabelEdit = true;
			mList.FullRowSelect = true;
			mList.MultiSelect = (mSettings.fFlags & Win32.FolderFlags.SingleSel) == 0;
			mList.SmallImageList = Icons(16);
			mList.LargeImageList = Icons(32);
			mList.View = ListViewOf(mSettings.ViewMode);
			mList.Columns.Add("Name", 200);
			mList.Columns.Add("Size", 80, HorizontalAlignment.Right);
			mList.Columns.Add("Type", 100);
			mList.Columns.Add("Date modified", 130);
			mList.ListViewItemSorter = new ItemOrder();
			LoadViewState();
			mList.SelectedIndexChanged += delegate { StateChange(Win32.CDBOSC.CDBOSC_SELCHANGE); };
			mList.ItemActivate += delegate { DefaultCommand(); };
			mList.KeyDown += delegate (object sender, KeyEventArgs e) { e.Handled = Key(e.KeyData); };
			mList.BeforeLabelEdit += delegate
			{
				const int LVN_BEGINLABELEDITW = -175;
				NotifyLabelEdit(LVN_BEGINLABELEDITW);
			};
			mList.AfterLabelEdit += AfterLabelEdit;
			mWindow.Controls.Add(mList);
			Fill();
			if (parent != null)
				parent.Controls.Add(mWindow);
			phWnd = mWindow.Handle;
		}

		public void DestroyViewWindow()
		{
			if (mWindow == null)
				return;
			if (mWindow.Parent != null)
				mWindow.Parent.Controls.Remove(mWindow);
			mWindow.Dispose();
			mWindow = null;
			mList = null;
		}

		public void GetCurrentInfo(ref Win32.FolderSettings pfs)
		{
			pfs = mSettings;
		}

		public void AddPropertySheetPages(uint dwReserved, IntPtr pfn, IntPtr lparam)
		{
		}

		/// <summary>Keeps the column widths in the browser's view state stream.</summary>
		public void SaveViewState()
		{
			if (mList == null || mBrowser == null)
				return;
			ComTypes.IStream stream = ViewStateStream(Win32.STGM.STGM_WRITE);
			if (stream == null)
				return;
			byte[] state = new byte[mList.Columns.Count * 4];
			for (int i = 0; i < mList.Columns.Count; i++)
				BitConverter.GetBytes(mList.Columns[i].Width).CopyTo(state, i * 4);
			stream.SetSize(0);
			stream.Write(state, state.Length, IntPtr.Zero);
		}

		void LoadViewState()
		{
			ComTypes.IStream stream = ViewStateStream(Win32.STGM.STGM_READ);
			if (stream == null)
				return;
			byte[] state = new byte[mList.Columns.Count * 4];
			IntPtr read = Marshal.AllocHGlobal(4);
			try
			{
				stream.Read(state, state.Length, read);
				if (Marshal.ReadInt32(read) == state.Length)
					for (int i = 0; i < mList.Columns.Count; i++)
						mList.Columns[i].Width = BitConverter.ToInt32(state, i * 4);
			}
			finally
			{
				Marshal.FreeHGlobal(read);
			}
		}

		/// <summary>The browser's stream for the view's state, or null when it has none.</summary>
		ComTypes.IStream ViewStateStream(Win32.STGM mode)
		{
			try
			{
				IntPtr pointer;
				mBrowser.GetViewStateStream(mode, out pointer);
				return pointer == IntPtr.Zero ? null : (ComTypes.IStream)Marshal.GetObjectForIUnknown(pointer);
			}
			catch (Exception)
			{
				return null;
			}
		}

		ListViewItem Find(IntPtr pidlItem)
		{
			List<byte[]> items = ShellNamespace.Read(pidlItem);
			if (items.Count == 0 || mList == null)
				return null;
			foreach (ListViewItem item in mList.Items)
				if (ShellNamespace.SameItem((byte[])item.Tag, items[0]))
					return item;
			return null;
		}

		public void SelectItem(IntPtr pidlItem, int uFlags)
		{
			ListViewItem item = Find(pidlItem);
			if ((uFlags & SVSI_DESELECTOTHERS) != 0 && mList != null)
				foreach (ListViewItem other in mList.Items)
					if (other != item)
						other.Selected = false;
			if (item == null)
				return;
			item.Selected = (uFlags & SVSI_SELECT) != 0;
			if ((uFlags & SVSI_FOCUSED) != 0)
				item.Focused = true;
			if ((uFlags & SVSI_ENSUREVISIBLE) != 0)
				item.EnsureVisible();
			if ((uFlags & SVSI_EDIT) == SVSI_EDIT)
				item.BeginEdit();
		}

		/// <summary>The selection (or all items) as a data object holding the shell's list-array
		/// format, or the background's context menu.</summary>
		public int GetItemObject(Win32.SVGIO uItem, ref Guid riid, out object ppv)
		{
			ppv = null;
			if (mList == null)
				return Ole32.E_FAIL;
			if ((int)uItem == SVGIO_BACKGROUND && riid == typeof(Win32.IContextMenu).GUID)
			{
				ppv = new BackgroundMenu(this);
				return S_OK;
			}
			if (((int)uItem == SVGIO_SELECTION || (int)uItem == SVGIO_ALLVIEW) && riid == typeof(ComTypes.IDataObject).GUID)
			{
				List<byte[]> items = Items((int)uItem);
				if (items.Count == 0)
					return Ole32.E_FAIL;
				ppv = Ole32.AsComObject(new IdListData(mFolder.Location, items));
				return S_OK;
			}
			// Any other request, such as the selection's context menu (IContextMenu with
			// SVGIO_SELECTION), gives E_NOINTERFACE in this stub, unlike Windows, which returns a
			// menu for the selected items.
			return Ole32.E_NOINTERFACE;
		}

		List<byte[]> Items(int which)
		{
			List<byte[]> items = new List<byte[]>();
			if (mList != null)
			{
				System.Collections.IEnumerable list = which == SVGIO_SELECTION ? (System.Collections.IEnumerable)mList.SelectedItems : mList.Items;
				foreach (ListViewItem item in list)
					items.Add((byte[])item.Tag);
			}
			return items;
		}

		#endregion

		#region IFolderView

		public void GetCurrentViewMode(ref Win32.FolderViewMode pViewMode)
		{
			pViewMode = mSettings.ViewMode;
		}

		public void SetCurrentViewMode(Win32.FolderViewMode ViewMode)
		{
			mSettings.ViewMode = ViewMode;
			if (mList != null)
				mList.View = ListViewOf(ViewMode);
		}

		public void GetFolder(ref Guid riid, ref object ppv)
		{
			// Any interface other than IShellFolder gives E_NOINTERFACE in this stub, unlike
			// Windows, which asks the folder for the interface requested.
			if (riid != typeof(Win32.IShellFolder).GUID)
				throw new COMException("No such interface", Ole32.E_NOINTERFACE);
			ppv = mFolder;
		}

		/// <summary>A new item list (relative) of the item at the index.</summary>
		public void Item(int iItemIndex, out IntPtr ppidl)
		{
			if (mList == null || iItemIndex < 0 || iItemIndex >= mList.Items.Count)
				throw new COMException("No such item", Ole32.E_INVALIDARG);
			ppidl = ShellNamespace.Write(new byte[][] { (byte[])mList.Items[iItemIndex].Tag });
		}

		public void ItemCount(Win32.SVGIO uFlags, out int pcItems)
		{
			pcItems = Items((int)uFlags & 0xF).Count;
		}

		public void Items(Win32.SVGIO uFlags, ref Guid riid, ref object ppv)
		{
			object items;
			int hr = GetItemObject(uFlags, ref riid, out items);
			if (hr != S_OK)
				throw new COMException("No items", hr);
			ppv = items;
		}

		public void GetSelectionMarkedItem(ref int piItem)
		{
			piItem = mList != null && mList.SelectedIndices.Count > 0 ? mList.SelectedIndices[0] : -1;
		}

		public void GetFocusedItem(ref int piItem)
		{
			piItem = mList != null && mList.FocusedItem != null ? mList.FocusedItem.Index : -1;
		}

		public void GetItemPosition(IntPtr pidl, ref Point ppt)
		{
			ListViewItem item = Find(pidl);
			if (item == null)
				throw new COMException("No such item", Ole32.E_INVALIDARG);
			ppt = item.Position;
		}

		public void GetSpacing(ref Size ppt)
		{
			GetDefaultSpacing(ref ppt);
		}

		/// <summary>The cell an icon takes in the icon view: the icon and a line of text below.</summary>
		public void GetDefaultSpacing(ref Size ppt)
		{
			int icon = mList == null || mList.View != View.LargeIcon ? 16 : 32;
			int text = mList == null ? Control.DefaultFont.Height : mList.Font.Height;
			ppt = mList != null && mList.View == View.LargeIcon ? new Size(icon + 43, icon + text * 2 + 8) : new Size(icon + 4, Math.Max(icon, text) + 2);
		}

		/// <summary>S_OK: the items are arranged by the list, as they are here.</summary>
		public int GetAutoArrange()
		{
			// Always S_OK in this stub, unlike Windows, which gives S_FALSE when the view's
			// auto-arrange is off.
			return S_OK;
		}

		public void SelectItem(int iItem, int dwFlags)
		{
			if (mList == null || iItem < 0 || iItem >= mList.Items.Count)
				throw new COMException("No such item", Ole32.E_INVALIDARG);
			IntPtr pidl = ShellNamespace.Write(new byte[][] { (byte[])mList.Items[iItem].Tag });
			SelectItem(pidl, dwFlags);
			Marshal.FreeCoTaskMem(pidl);
		}

		/// <summary>Selects the items; positions are the list's own, as it arranges them.</summary>
		public void SelectAndPositionItems(int cidl, IntPtr apidl, ref Point apt, int dwFlags)
		{
			// The points in apt are ignored in this stub, unlike Windows, which moves each item to
			// its point when the flags ask for it.
			for (int i = 0; i < cidl; i++)
				SelectItem(Marshal.ReadIntPtr(apidl, i * IntPtr.Size), dwFlags);
		}

		#endregion

		/// <summary>The context menu of the view's background: its one command, the verb
		/// "NewFolder", makes a new folder. It is placed in the view through its site.</summary>
		sealed class BackgroundMenu : Win32.IContextMenu, Win32.IObjectWithSite
		{
			readonly ShellView mView;
			object mSite;

			public BackgroundMenu(ShellView view)
			{
				mView = view;
			}

			/// <summary>Adds no menu items here (the menu is the caller's, not one the shell
			/// fills): the command is reached by its verb.</summary>
			public int QueryContextMenu(IntPtr hmenu, uint indexMenu, uint idCmdFirst, uint idCmdLast, Win32.CMF uFlags)
			{
				// Unlike the shell's own background menu, which adds its view, sort, refresh and
				// new commands to the menu, this stub adds none and reports zero items added.
				return 0;
			}

			public void InvokeCommand(ref Win32.INVOKECOMMANDINFO pici)
			{
				// Only the string verb "NewFolder" is taken; a command given by menu offset, or
				// any other verb, is refused, unlike the shell's background menu, which runs the
				// commands it added.
				if (pici.lpVerb != "NewFolder")
					throw new COMException("No such command", Ole32.E_INVALIDARG);
				mView.NewFolder();
			}

			public void GetCommandString(UIntPtr idCmd, uint uType, IntPtr pReserved, IntPtr pszName, uint cchMax)
			{
				// Always fails in this stub, unlike Windows, which gives the verb or help text of
				// the commands its menu added.
				throw new COMException("No such command", Ole32.E_INVALIDARG);
			}

			public void SetSite(object pUnkSite)
			{
				mSite = pUnkSite is IntPtr ? null : pUnkSite;
			}

			public void GetSite(ref Guid riid, out IntPtr ppvSite)
			{
				ppvSite = IntPtr.Zero;
				if (mSite == null)
					throw new COMException("No site", Ole32.E_FAIL);
				int hr = Ole32.QueryInterface(mSite, riid, out ppvSite);
				if (hr != 0)
					throw new COMException("No such interface", hr);
			}
		}
	}

	/// <summary>Items of a folder as a data object in the shell's list-array format ("Shell IDList
	/// Array", a CIDA in global memory: the count, the offsets, the folder's list, each item's
	/// list).</summary>
	sealed class IdListData : ComTypes.IDataObject
	{
		const int DV_E_FORMATETC = unchecked((int)0x80040064), OLE_E_ADVISENOTSUPPORTED = unchecked((int)0x80040003);
		readonly List<byte[]> mFolder;
		readonly List<byte[]> mItems;

		public IdListData(List<byte[]> folder, List<byte[]> items)
		{
			mFolder = folder;
			mItems = items;
		}

		static short Format
		{
			get { return (short)DataFormats.GetFormat("Shell IDList Array").Id; }
		}

		bool Offers(ref ComTypes.FORMATETC format)
		{
			return format.cfFormat == Format && (format.tymed & ComTypes.TYMED.TYMED_HGLOBAL) != 0;
		}

		public void GetData(ref ComTypes.FORMATETC format, out ComTypes.STGMEDIUM medium)
		{
			medium = new ComTypes.STGMEDIUM();
			if (!Offers(ref format))
				throw new COMException("No such format", DV_E_FORMATETC);
			List<byte[]> lists = new List<byte[]>();
			lists.Add(ShellNamespace.Bytes(mFolder));
			foreach (byte[] item in mItems)
				lists.Add(ShellNamespace.Bytes(new byte[][] { item }));
			int header = 4 * (lists.Count + 1), size = header;
			foreach (byte[] list in lists)
				size += list.Length;
			IntPtr cida = Kernel32.Alloc(size);
			Marshal.WriteInt32(cida, mItems.Count);
			int offset = header;
			for (int i = 0; i < lists.Count; i++)
			{
				Marshal.WriteInt32(cida, 4 * (i + 1), offset);
				Marshal.Copy(lists[i], 0, cida + offset, lists[i].Length);
				offset += lists[i].Length;
			}
			medium.tymed = ComTypes.TYMED.TYMED_HGLOBAL;
			medium.unionmember = cida;
		}

		public void GetDataHere(ref ComTypes.FORMATETC format, ref ComTypes.STGMEDIUM medium)
		{
			throw new COMException("Not offered", DV_E_FORMATETC);
		}

		public int QueryGetData(ref ComTypes.FORMATETC format)
		{
			return Offers(ref format) ? 0 : DV_E_FORMATETC;
		}

		public int GetCanonicalFormatEtc(ref ComTypes.FORMATETC formatIn, out ComTypes.FORMATETC formatOut)
		{
			formatOut = formatIn;
			formatOut.ptd = IntPtr.Zero;
			const int DATA_S_SAMEFORMATETC = 0x00040130;
			return DATA_S_SAMEFORMATETC;
		}

		public void SetData(ref ComTypes.FORMATETC formatIn, ref ComTypes.STGMEDIUM medium, bool release)
		{
			throw new COMException("The items are read only", Ole32.E_NOTIMPL);
		}

		public ComTypes.IEnumFORMATETC EnumFormatEtc(ComTypes.DATADIR direction)
		{
			ComTypes.FORMATETC format = new ComTypes.FORMATETC { cfFormat = Format, dwAspect = ComTypes.DVASPECT.DVASPECT_CONTENT, lindex = -1, tymed = ComTypes.TYMED.TYMED_HGLOBAL };
			return new FormatEnumerator(direction == ComTypes.DATADIR.DATADIR_GET ? new ComTypes.FORMATETC[] { format } : new ComTypes.FORMATETC[0]);
		}

		public int DAdvise(ref ComTypes.FORMATETC pFormatetc, ComTypes.ADVF advf, ComTypes.IAdviseSink adviseSink, out int connection)
		{
			connection = 0;
			return OLE_E_ADVISENOTSUPPORTED;
		}

		public void DUnadvise(int connection)
		{
			throw new COMException("No advise", OLE_E_ADVISENOTSUPPORTED);
		}

		public int EnumDAdvise(out ComTypes.IEnumSTATDATA enumAdvise)
		{
			enumAdvise = null;
			return OLE_E_ADVISENOTSUPPORTED;
		}

		sealed class FormatEnumerator : ComTypes.IEnumFORMATETC
		{
			readonly ComTypes.FORMATETC[] mFormats;
			int mNext;

			public FormatEnumerator(ComTypes.FORMATETC[] formats)
			{
				mFormats = formats;
			}

			public int Next(int celt, ComTypes.FORMATETC[] rgelt, int[] pceltFetched)
			{
				int n = 0;
				while (n < celt && mNext < mFormats.Length)
					rgelt[n++] = mFormats[mNext++];
				if (pceltFetched != null && pceltFetched.Length > 0)
					pceltFetched[0] = n;
				return n == celt ? 0 : 1;
			}

			public int Skip(int celt)
			{
				mNext = Math.Min(mFormats.Length, mNext + celt);
				return mNext < mFormats.Length ? 0 : 1;
			}

			public int Reset()
			{
				mNext = 0;
				return 0;
			}

			public void Clone(out ComTypes.IEnumFORMATETC newEnum)
			{
				FormatEnumerator clone = new FormatEnumerator(mFormats);
				clone.mNext = mNext;
				newEnum = clone;
			}
		}
	}
}

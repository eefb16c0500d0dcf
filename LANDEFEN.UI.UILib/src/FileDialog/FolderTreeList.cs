/*
 * Builds the flat, level-indented folder list behind a shell look-in combo box. Setting
 * CurrentFolder gathers the desktop with its file-system-ancestor children (levels 0 and 1) and My
 * Computer's file-system children. It also gathers the chain from the current folder up to the
 * first listed ancestor, merges everything into one list and selects the current folder. Each
 * item's Tag holds a ShellIDList that the list owns, and these are disposed when the list is
 * rebuilt or the component is disposed. Selection and change events come from the inner
 * SelectionList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
	public class FolderTreeList : Component, IEnumerable<ShellComboBoxItem>
	{
		/// <summary>
		/// Holds the items and the selected index; the two public events are forwarded straight to
		/// it.
		/// </summary>
		private SelectionList<ShellComboBoxItem> mList;

		public FolderTreeList()
		{
			mList = new SelectionList<ShellComboBoxItem>();
		}

		public FolderTreeList(IContainer container)
			: this()
		{
			// Adding the component to the container ties its disposal to the container's.
			ThrowHelper.CheckArgumentNull(container, "container");
			container.Add(this);
		}

		#region IEnumerable<ShellComboBoxItem> Members

		public IEnumerator<ShellComboBoxItem> GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion IEnumerable<ShellComboBoxItem> Members

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion IEnumerable Members

		#region Events

		public event BindingListChangedEventHandler<ShellComboBoxItem> BindingListChanged
		{
			add { mList.BindingListChanged += value; }
			remove { mList.BindingListChanged -= value; }
		}

		public event System.EventHandler SelectedIndexChanged
		{
			add { mList.SelectedIndexChanged += value; }
			remove { mList.SelectedIndexChanged -= value; }
		}

		#endregion Events

		#region Properties

		public ShellIDList CurrentFolder
		{
			get
			{
				if (SelectedIndex < 0)
					return null;

				ShellComboBoxItem item = mList.SelectedItem;
				var folder = item.Tag as ShellIDList;
				// Returns a clone, because the item's own ShellIDList is disposed by
				// ClearFolderList on the next rebuild.
				return folder.Clone() as ShellIDList;
			}
			set
			{
				if (value != null)
					UpdateFolderTreeList(value);
			}
		}

		public int SelectedIndex
		{
			get { return mList.SelectedIndex; }
			set { mList.SelectedIndex = value; }
		}

		public int Count
		{
			get { return mList.Count; }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ClearFolderList();

			base.Dispose(disposing);
		}

		public ShellIDList GetParent(ShellIDList currentFolder)
		{
			// A folder found in the desktop list (the desktop itself or one of its listed
			// children) gets the desktop as its parent; otherwise the last ID is removed from a
			// clone of the folder.
			ShellIDList parent = currentFolder.Clone() as ShellIDList;

			List<ShellIDList> desktopList = GetDesktopFolderList();
			if (Contains(desktopList, parent) == -1)
				parent.RemoveLastID();
			else
				parent = ShellIDList.Desktop;

			return parent;
		}

		//private methods

		private void UpdateFolderTreeList(ShellIDList currentFolder)
		{
			List<ShellIDList> desktopList = GetDesktopFolderList();
			List<ShellIDList> myComputerList = GetMyComputerFolderList();
			List<ShellIDList> presetFolderList = GetPresetFolderList();
			List<ShellIDList> insertFolderList = GetCurrentInsertList(currentFolder, myComputerList, desktopList, presetFolderList);

			// The old items' ShellIDLists are disposed only after the new lists have been
			// gathered.
			ClearFolderList();
			mList.AddRange(MergeFolderLists(desktopList, myComputerList, insertFolderList, presetFolderList));
			// The index is -1, meaning no selection, when the folder ends up outside the merged
			// list.
			SelectedIndex = FindIndex(mList, currentFolder);
		}

		private List<ShellIDList> GetDesktopFolderList()
		{
			List<ShellIDList> folderList = new List<ShellIDList>();
			ShellIDList desktopIDList = ShellIDList.Desktop;
			folderList.Add(desktopIDList);
			ShellFolder shellFolder = ShellFolder.Desktop;
			using (ShellIDListEnumerator iter = shellFolder.EnumObjects(IntPtr.Zero, Win32.SHCONTF.FOLDERS))
			{
				while (iter.MoveNext())
				{
					ShellIDList subFolder = desktopIDList.Combine(iter.Current);
					// Only children for which the attribute query returns the requested
					// SFGAO_FILESYSANCESTOR flag are kept; GetMyComputerFolderList filters the
					// same way on SFGAO_FILESYSTEM.
					Win32.SFGAOF sfgaoFlags = Win32.SFGAOF.SFGAO_FILESYSANCESTOR;
					sfgaoFlags = shellFolder.GetAttributesOf(subFolder, sfgaoFlags);
					if (sfgaoFlags != Win32.SFGAOF.NONE)
						folderList.Add(subFolder);
				}
			}
			shellFolder.Dispose();
			return folderList;
		}

		private List<ShellIDList> GetMyComputerFolderList()
		{
			List<ShellIDList> folderList = new List<ShellIDList>();
			ShellIDList myComputerIDList = ShellIDList.MyComputer;
			folderList.Add(myComputerIDList);
			ShellFolder myComputerShellFolder = new ShellFolder(myComputerIDList);
			using (ShellIDListEnumerator iter = myComputerShellFolder.EnumObjects(myComputerIDList.PIDL, Win32.SHCONTF.FOLDERS))
			{
				while (iter.MoveNext())
				{
					ShellIDList subFolder = myComputerIDList.Combine(iter.Current);
					Win32.SFGAOF sfgaoFlags = Win32.SFGAOF.SFGAO_FILESYSTEM;
					sfgaoFlags = ShellIDList.GetAttributes(subFolder, sfgaoFlags);
					if (sfgaoFlags != Win32.SFGAOF.NONE)
						folderList.Add(subFolder);
				}
			}
			myComputerShellFolder.Dispose();
			return folderList;
		}

		private List<ShellIDList> GetPresetFolderList()
		{
			return null;
		}

		private List<ShellIDList> GetCurrentInsertList(ShellIDList currentFolder, List<ShellIDList> myComputerList, List<ShellIDList> desktopList, List<ShellIDList> presetList)
		{
			List<ShellIDList> insertFolder = new List<ShellIDList>();
			ShellIDList currentIDL = currentFolder.Clone() as ShellIDList;
			insertFolder.Add(currentIDL);
			// A folder that is already listed needs no chain, and the one-entry list adds nothing
			// in MergeFolderLists.
			if (Contains(myComputerList, currentIDL) != -1)
				return insertFolder;
			else if (Contains(desktopList, currentIDL) != -1)
				return insertFolder;

			// For example, current C:\a\b, where C:\ is a My Computer child: the walk adds C:\a
			// and then C:\ and stops, and the list is reversed to [C:\, C:\a, C:\a\b]. If no
			// ancestor is listed, the walk runs until RemoveLastID returns false.
			ShellIDList iter = currentFolder.Clone() as ShellIDList;
			while (iter.RemoveLastID())
			{
				ShellIDList addID = iter.Clone() as ShellIDList;
				insertFolder.Add(addID);
				if (Contains(myComputerList, addID) != -1 || Contains(desktopList, addID) != -1)
					break;
			}
			insertFolder.Reverse();
			return insertFolder;
		}

		private List<ShellComboBoxItem> MergeFolderLists(List<ShellIDList> desktopList, List<ShellIDList> myComputerList, List<ShellIDList> insertList, List<ShellIDList> presetFolderList)
		{
			List<ShellComboBoxItem> shellComboList = new List<ShellComboBoxItem>();

			// The clone only fetches the icon and is disposed; the item's tag is desktopList[0]
			// itself, which the list then owns.
			ShellIDList desktopID = desktopList[0].Clone() as ShellIDList;
			using (IconInfo iconInfo = desktopID.GetIcon(IntPtr.Zero))
			{
				Image desktopIcon = (iconInfo == null) ? null : iconInfo.SmallIcon;
				desktopID.Dispose();

				shellComboList.Add(new ShellComboBoxItem(0, desktopIcon, ShellIDList.GetShortName(desktopList[0]), desktopList[0]));
				List<ShellComboBoxItem> tempList = CreateItemList(0, desktopList, false);
				shellComboList.InsertRange(1, tempList);
			}

			// This relies on My Computer being among the desktop children just inserted. Its
			// children go right after it at its level plus one.
			int desktopIndex = FindIndex(shellComboList, myComputerList[0]);
			ShellComboBoxItem tempShellComboBox = shellComboList[desktopIndex];
			List<ShellComboBoxItem> computerToInsert = CreateItemList(tempShellComboBox.Level, myComputerList, false);
			shellComboList.InsertRange(desktopIndex + 1, computerToInsert);

			// The chain head is the listed ancestor; the folders below it are inserted after it
			// one level deeper each, so C:\ at level 2 gives C:\a at 3 and C:\a\b at 4.
			int insertIndex = FindIndex(shellComboList, insertList[0]);
			if (insertIndex != -1)
			{
				ShellComboBoxItem insertShellComboBox = shellComboList[insertIndex];
				List<ShellComboBoxItem> folderToInsert = CreateItemList(insertShellComboBox.Level, insertList, true);
				shellComboList.InsertRange(insertIndex + 1, folderToInsert);
			}
			return shellComboList;
		}

		private int FindIndex(IList<ShellComboBoxItem> list, ShellIDList shellIDList)
		{
			int index = -1;
			foreach (ShellComboBoxItem box in list)
			{
				if (((ShellIDList)box.Tag).Equals(shellIDList))
				{
					index = list.IndexOf(box);
					break;
				}
			}
			return index;
		}

		private List<ShellComboBoxItem> CreateItemList(int baseLevel, List<ShellIDList> shellIDlist, bool increaseOffset)
		{
			List<ShellComboBoxItem> comboItemList = new List<ShellComboBoxItem>();
			// Starts at 1 because entry 0 is the parent, which is already in the combo list. With
			// increaseOffset each entry nests below the previous one; without it, all entries are
			// siblings one level below baseLevel.
			for (int i = 1; i < shellIDlist.Count; ++i)
			{
				ShellIDList idl = shellIDlist[i].Clone() as ShellIDList;
				using (IconInfo iconInfo = idl.GetIcon(IntPtr.Zero))
				{
					Image icon = (iconInfo == null) ? null : iconInfo.SmallIcon;
					idl.Dispose();

					if (increaseOffset)
						comboItemList.Add(new ShellComboBoxItem(baseLevel + i, icon, ShellIDList.GetShortName(shellIDlist[i]), shellIDlist[i]));
					else
						comboItemList.Add(new ShellComboBoxItem(baseLevel + 1, icon, ShellIDList.GetShortName(shellIDlist[i]), shellIDlist[i]));
				}
			}
			return comboItemList;
		}

		private void ClearFolderList()
		{
			foreach (ShellComboBoxItem comboBox in this)
			{
				var idl = comboBox.Tag as ShellIDList;
				if (idl != null)
					idl.Dispose();
			}
			mList.Clear();
		}

		/// <summary>
		/// Returns the index of the first equal entry, or -1, rather than a bool.
		/// </summary>
		public int Contains(List<ShellIDList> list, ShellIDList idList)
		{
			int index = -1;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].Equals(idList))
				{
					index = i;
					break;
				}
			}
			return index;
		}
	}

	//Reason to inherit : there maybe additional staffs needs to disposed
	public class ShellComboBoxItem : TreeComboBoxItem
	{
		public ShellComboBoxItem(string text, object tag)
			: base(text, tag)
		{
		}

		public ShellComboBoxItem(int level, Image image, string text, object tag)
			: base(level, image, text, tag)
		{
		}

		/// <summary>
		/// The cast throws if Tag holds something other than a ShellIDList.
		/// </summary>
		public ShellIDList IDList { get { return (ShellIDList)base.Tag; } set { base.Tag = value; } }

		public override void Dispose()
		{
			base.Dispose();
			ShellIDList folder = Tag as ShellIDList;
			if (folder != null)
			{
				folder.Dispose();
				folder = null;
			}
		}
	}
}

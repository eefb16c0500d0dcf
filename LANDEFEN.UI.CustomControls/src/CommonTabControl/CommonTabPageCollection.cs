/*
 * Presents the owner control's children as an ordered list of CommonTabPage objects. The owner's
 * Controls collection is the only storage, so indexes and Count are its own. Mutating methods size
 * pages to the owner's client area, then call UpdateCommonTabHeader. That method hands the
 * TabPages of the owner's parent to the header, so the parent must be an OldCommonTabControl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
	public class CommonTabPageCollection
	{
		private Control mOwner;
		private CommonTabHeader mTabHeader;

		public CommonTabPageCollection(Control owner, CommonTabHeader tabHeader)
		{
			// A null tabHeader is also reported under the name "owner".
			if (owner == null || tabHeader == null)
				throw new ArgumentNullException("owner");
			mOwner = owner;
			mTabHeader = tabHeader;
		}

		public void Add(CommonTabPage value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			value.Size = mOwner.ClientSize;
			mOwner.Controls.Add(value);

			UpdateCommonTabHeader();
		}

		public void AddRange(CommonTabPage[] pages)
		{
			if (pages == null)
				throw new ArgumentNullException("pages");
			foreach (CommonTabPage page in pages)
				page.Size = mOwner.ClientSize;
			mOwner.Controls.AddRange(pages);
			
			UpdateCommonTabHeader();
		}
		
		public void Add(string name)
		{
			CommonTabPage page = new CommonTabPage(name);
			page.Size = mOwner.ClientSize;
			Add(page);
		}



		public void Insert(int index, CommonTabPage tabPage)
		{
			if (tabPage == null)
				throw new ArgumentNullException("tabPage");
			tabPage.Size = mOwner.ClientSize;
			mOwner.Controls.Add(tabPage);
			// The page is appended first and then moved to index, shifting later pages one place
			// back.
			mOwner.Controls.SetChildIndex(tabPage, index);
			UpdateCommonTabHeader();
		}

		public void InsertRange(int index, CommonTabPage[] tabPages)
		{
			if (tabPages == null)
				throw new ArgumentNullException("tabPages");
			foreach (CommonTabPage page in tabPages)
				page.Size = mOwner.ClientSize;
			mOwner.Controls.AddRange(tabPages);
			// Each page is moved in turn to keep the array's order. Inserting [P,Q] at 1 into
			// [A,B] gives [A,B,P,Q], then [A,P,B,Q], then [A,P,Q,B].
			for (int i = 0; i < tabPages.Length; i++)
				mOwner.Controls.SetChildIndex(tabPages[i], index + i);
			UpdateCommonTabHeader();
		}




		public void Remove(CommonTabPage value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			mOwner.Controls.Remove(value);
			UpdateCommonTabHeader();
		}


		public void RemoveAt(int index)
		{
			mOwner.Controls.RemoveAt(index);
			UpdateCommonTabHeader();
		}


		public int IndexOf(CommonTabPage page)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			for (int i = 0; i < Count; i++)
				if (this[i] == page)
					return i;
			return -1;
		}

		public int IndexOf(string pageName)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Text == pageName)
					return i;
			return -1;
		}


		public CommonTabPage this[int index]
		{
			get
			{
				// An index at or past Count returns the last page. With no pages, the lookup is at
				// -1.
				if (index < mOwner.Controls.Count)
					return (CommonTabPage)mOwner.Controls[index];
				else
					return (CommonTabPage)mOwner.Controls[mOwner.Controls.Count - 1];
			}
			set
			{
				if (value != null)
					SetTabPage(mOwner.Controls, index, value);
			}
		}

		public int Count 
		{
			get
			{
				return mOwner.Controls.Count;
			}
		}


		public void Move(int from, int to)
		{
			// The target index counts after the removal: Move(0,2) on [A,B,C] gives [B,C], then
			// [B,C,A].
			CommonTabPage buffer = this[from];
			RemoveAt(from);
			Insert(to, buffer);
			UpdateCommonTabHeader();
		}

		private void SetTabPage(Control.ControlCollection childControls, int index, Object value)
		{
			ArrayList tempChilds = new ArrayList();
			CommonTabPage temp = null;
			//Add the parent controls in the same order
			for (int i = 0; i < mOwner.Controls.Count; i++)
			{
				temp = (CommonTabPage)mOwner.Controls[i];
				tempChilds.Add(temp);
			}
			// An index out of range throws here, before Clear, so the owner's pages are left
			// unchanged. The replaced page ends up removed from the owner.
			tempChilds[index] = (CommonTabPage)value;

			mOwner.Controls.Clear();

			//Add the parent tempChilds
			for (int i = 0; i < tempChilds.Count; i++)
			{
				temp = (CommonTabPage)tempChilds[i];
				mOwner.Controls.Add(temp);
			}
			UpdateCommonTabHeader();
		}

		private void UpdateCommonTabHeader()
		{
            OldCommonTabControl owner = mOwner.Parent as OldCommonTabControl;
			mTabHeader.TabPageCollection = owner.TabPages;
		}

		public void Clear()
		{
			mOwner.Controls.Clear();
			UpdateCommonTabHeader();
		}
	}

} // namespace

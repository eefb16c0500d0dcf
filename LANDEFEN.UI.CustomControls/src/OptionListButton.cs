/*
 * A drop-down style control that paints the selected item's text centred between two coloured edge
 * strips and, on mouse-down, opens a borderless topmost form under itself hosting a private list
 * box. The button is also its own item collection: Items returns this, and the IList members
 * forward to an ArrayList. A click on an entry in the popup calls SelectItem, which sets the
 * selection and Text, repaints and raises OptionChanged. The popup form is then disposed, and the
 * list box's Dispose clears mListForm so the next mouse-down opens a new popup. mListForm is the
 * state shared between the button and the nested list box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;


namespace LANDEFEN.UI.CustomControls {

	public class OptionListButton : V12Control, IOptionListCollection, IList, ICollection, IEnumerable {
		public OptionListButton() {
			// This value is replaced at the end of the constructor by the OptionListEdges colour.
			mEdgeColor = UIColorManager.GetColor ("UncheckedColor");

			InitializeComponent();
			// The text is centred and the edge strips are placed from Width and Height, so a
			// resize must repaint the whole control.
			SetStyle (ControlStyles.ResizeRedraw, true);
			BackColor = UIColorManager.GetColor ("OptionListBackground");

			EdgeColor = UIColorManager.GetColor ("OptionListEdges");
			GradientBackground = true;
		}

		public Color EdgeColor {
			get {
				return mEdgeColor;
			}
			set {
				mEdgeColor = value;
			}
		}

		public bool NoBorder {
			get {
				return mNoBorder;
			}
			set {
				mNoBorder = value;
			}
		}

		protected override void OnMouseEnter (EventArgs ea) {
			base.OnMouseEnter (ea);
			Cursor = Cursors.Default;
		}

		protected override void OnPaint (PaintEventArgs pea) {
			ButtonState buttonState;

			if (UIColorManager.UseWindowsColors) {
				ControlPaint.DrawBorder3D (pea.Graphics, 0, 0, Width - 15, Height);
				buttonState = ButtonState.Normal;
				ControlPaint.DrawComboButton(pea.Graphics, Width - 15, 0, 15, Height, buttonState);
			}

			pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
			Brush brush = new SolidBrush (ForeColor);
			// Space the text may use: for example, Width 100 without Windows colours gives 100 - 2
			// - 10 = 88 pixels; Windows colours take 17 more for the combo button.
			SizeF stringRect = new SizeF (Width - 2 * msBorderWidth - 2 * msCheckBoxSize - (UIColorManager.UseWindowsColors ? 17 : 0), Height - 2 * msBorderWidth);
			StringFormat stringFormat = new StringFormat (StringFormatFlags.NoWrap);
			SizeF textSize = pea.Graphics.MeasureString (Text, Font, stringRect, stringFormat);
			// Horizontal centring: for Width 100, text 40 wide, custom colours and not pressed,
			// this is (100 - 5 - 1) / 2 - 20 + 0 + 5 = 32. While pressed, the text moves one pixel
			// right and one pixel down.
			RectangleF stringBounds = new RectangleF ((Width - msCheckBoxSize - msBorderWidth) / 2 - (textSize.Width + (UIColorManager.UseWindowsColors ? 17 : 0)) / 2 + (mPressed ? 1 : 0) + msCheckBoxSize,
			                                           Height / 2 - textSize.Height / 2 + (mPressed ? 1 : 0), 
			                                           textSize.Width, textSize.Height);
			pea.Graphics.DrawString (Text, Font, brush, stringBounds, stringFormat);

			if (!UIColorManager.UseWindowsColors) {
				Pen darkEdge;
				Pen mediumEdge;
				Pen lightEdge;

				if (!mNoBorder) {
					darkEdge = UIColorManager.GetPen("DarkBorderColor");
					mediumEdge = UIColorManager.GetPen("MediumBorderColor");
					lightEdge = UIColorManager.GetPen("LightBorderColor");

                    pea.Graphics.DrawLine(darkEdge, 1, 0, Width - 2, 0);

                    pea.Graphics.DrawLine(mediumEdge, 0, 1, 0, Height - 1);                       // Left side
                    pea.Graphics.DrawLine(mediumEdge, 0, Height - 1, Width - 1, Height - 1);     // Bottom
                    pea.Graphics.DrawLine(mediumEdge, Width - 1, 1, Width - 1, Height - 1);               // Right Side

                    pea.Graphics.DrawLine(lightEdge, 1, 1, Width - 2, 1);							// Top
                    pea.Graphics.DrawLine(lightEdge, Width - 2, 1, Width - 2, Height - 2); // Right
                    pea.Graphics.DrawLine(lightEdge, 1, 1, 1, Height - 2);
				}

				Brush bound = new SolidBrush (mEdgeColor);
				// Two strips msCheckBoxSize - 1 pixels wide fill the area inside the border. For
				// Width 100, the right strip starts at x = 94 and the left one at x = 2, both from
				// y = 2.
				pea.Graphics.FillRectangle (bound, Width - 1- msCheckBoxSize, 2, msCheckBoxSize - 1, Height - 3);
				pea.Graphics.FillRectangle (bound, 2, 2, msCheckBoxSize - 1, Height - 3);
			}

			base.OnPaint(pea);
		}

		protected override void OnMouseDown(MouseEventArgs mea) {
			base.OnMouseDown (mea);
			mPressed = true;
			// Invalidate followed by Update repaints the pressed offset immediately, before the
			// popup is built.
			Invalidate();
			Update();

			if (mListForm == null) {
				DisplayOptionList ();
			}
			else {
				// A popup is already open, so focus returns to its list box, the only control
				// added to that form.
				mListForm.Controls[0].Focus();
			}
		}

		private void DisplayOptionList() {
			// Create the OptionListBox object set the selected item to the item
			// whose text is currently displayed on the button.
			OptionListBox optionListBox = new OptionListBox (this);
			Object[] objs = new object[mItems.Count];
			mItems.CopyTo (objs, 0);
			optionListBox.Items.AddRange (objs);
			// Preselects the entry equal to the current Text.
			optionListBox.SelectedItem = Text;

			// Create the window that will host the OptionListBox control.  Make the window small enough
			// and position it so its top left corner is right below the OptionListButton.
			Form listBoxForm = new Form ();
			listBoxForm.StartPosition = FormStartPosition.Manual;
			// The cast requires the button's top-level control to be a Form; anything else throws.
			listBoxForm.Owner = (Form)TopLevelControl;
			listBoxForm.MinimumSize = new Size(0, 0);

			listBoxForm.FormBorderStyle = FormBorderStyle.None;
			optionListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			int itemHeight = optionListBox.ItemHeight;
			// Sizes the popup to fit every item. For example, 5 items 13 pixels high give 69; an
			// empty list gives 4.
			int height = itemHeight * mItems.Count + 4;
			listBoxForm.Size = new Size(Width, height);
			optionListBox.Size = listBoxForm.ClientSize;
			optionListBox.Location = new Point (0, 0);

			Point loc = PointToScreen (new Point (0, 0));
			loc.Y += Height;
			int monitorHeight = SystemInformation.VirtualScreen.Height;
			// If the popup would extend below the virtual screen height, it is moved up so its
			// bottom edge sits at that height.
			if (loc.Y + height > monitorHeight) {
				loc.Y = monitorHeight - height;
			}

			// Show the form.  Set it to be a topmost window.
			listBoxForm.ShowInTaskbar = false;
			listBoxForm.TopMost = true;
			listBoxForm.Controls.Add (optionListBox);
			listBoxForm.Location = loc;
			listBoxForm.Show ();
			optionListBox.Focus ();

			// Assign the local Form to the member variable mListForm
			mListForm = listBoxForm;
		}

		protected override void OnMouseUp(MouseEventArgs mea) {
			base.OnMouseUp (mea);
			mPressed = false;
			Invalidate();
			Update();
		}

		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose (disposing);
		}

		public object SelectedItem {
			get {
				return mSelectedItem;
			}
			set {
				SelectItem (value);
			}
		}

		public int SelectedIndex {
			get {
				return FindSelectedIndex ();
			}
			set {
				SetSelectIndex (value);
			}
		}

		/// <summary>
		/// Compares with == on object, so this is reference equality: an equal but separate string
		/// or boxed value returns -1, as does no selection.
		/// </summary>
		private int FindSelectedIndex () {
			for (int i = 0; i < mItems.Count; i++) {
				if (mItems [i] == mSelectedItem) {
					return i;
				}
			}
			return -1;
		}

		private void SetSelectIndex(int index) {
			// -1 clears the selection. Any other value outside 0..Count-1 throws.
			if (index == -1) {
				SelectedItem = null;
				return;
			}
			if (index >= mItems.Count || index < 0) {
				throw new IndexOutOfRangeException ("OptionListBox.SelectedIndex out of range");
			}
			SelectedItem = mItems [index];
		}
		/// <summary>
		/// Does not check that obj is in the list, and raises OptionChanged on every call, even
		/// when the same item is selected again.
		/// </summary>
		private void SelectItem (object obj) {
			mSelectedItem = obj;
			if (obj != null) {
				Text = obj.ToString ();
			}
			else {
				Text = "";
			}
			Invalidate ();
			OnOptionChanged (new EventArgs ());
		}
		/// <summary>
		/// Handlers are kept in the component's Events list under the OptionChangedEvent key.
		/// </summary>
		public event EventHandler OptionChanged {
			add {
				Events.AddHandler (OptionChangedEvent, value);
			}
			remove {
				Events.RemoveHandler (OptionChangedEvent, value);
			}
		}

		protected virtual void OnOptionChanged (EventArgs e) {
			EventHandler handler = (EventHandler)Events [OptionChangedEvent];
			if (handler != null) {
				handler (this, e);
			}
		}

		public bool Sorted {
			get {
				return mSorted;
			}
			set {
				mSorted = value;
				// Setting true sorts once. Later Add and AddRange calls sort again, but Insert and
				// the indexer setter do not. ArrayList.Sort throws if the items cannot be compared
				// with one another.
				if (mSorted) { 
					mItems.Sort ();
				}
			}
		}

		public IOptionListCollection Items {
			get {
				return this;
			}
		}

		int ICollection.Count {
			get {
				return mItems.Count;
			}
		}

		Object ICollection.SyncRoot {
			get {
				return mItems.SyncRoot;
			}
		}

		Boolean ICollection.IsSynchronized {
			get {
				return mItems.IsSynchronized;
			}
		}

		Boolean IList.IsFixedSize {
			get {
				return mItems.IsFixedSize;
			}
		}

		Boolean IList.IsReadOnly {
			get {
				return mItems.IsReadOnly;
			}
		}

		Object IList.this[int index] {
			get {
				return mItems [index];
			}
			set {
				mItems [index] = value;
			}
		}

		/// <summary>
		/// Returns the index at which the item was appended; after sorting, the item may sit at
		/// another index.
		/// </summary>
		int IList.Add (Object obj) {
			int val = mItems.Add (obj);
			if (mSorted) {
				mItems.Sort ();
			}
			return val;
		}

		void IOptionListCollection.AddRange (Object[] objs) {
			mItems.AddRange (objs);
			if (mSorted) {
				mItems.Sort ();
			}
		}

		/// <summary>
		/// Clears the selection and text as well, without raising OptionChanged. Remove and
		/// RemoveAt leave both unchanged.
		/// </summary>
		void IList.Clear() {
			mItems.Clear();
			mSelectedItem = null;
			Text = "";
			Invalidate ();
		}

		Boolean IList.Contains (Object obj) {
			return mItems.Contains (obj);
		}

		void ICollection.CopyTo (Array dest, int arrayIndex) {
			mItems.CopyTo (dest, arrayIndex);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return mItems.GetEnumerator();
		}

		int IList.IndexOf(Object obj) {
			return mItems.IndexOf (obj);
		}

		void IList.Insert(Int32 index, Object obj) {
			mItems.Insert (index, obj);
		}

		void IList.Remove(Object obj) {
			mItems.Remove (obj);
		}	

		void IList.RemoveAt(Int32 index) {
			mItems.RemoveAt (index);
		}

		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		// Checkbox custom graphics size
		static int msCheckBoxSize = 5;
		static int msBorderWidth = 1;

		/// <summary>
		/// The popup list: the entry under the pointer is highlighted while it moves, a click
		/// commits it to the button, and losing focus closes the popup.
		/// </summary>
		private class OptionListBox : V12ListBox {
			public OptionListBox (OptionListButton but) : base () {
				mButton = but;

				MarginTop = 2;
				MarginBottom = 2;
				MarginRight = 2;
				MarginLeft = 2;
			}

			/// <summary>
			/// Clicking elsewhere takes focus from the list, which disposes the popup form.
			/// </summary>
			protected override void OnLostFocus (EventArgs e) {
				base.OnLostFocus (e);
				// Mono raises this while the form is being disposed; disposing it again would
				// recurse without end.
				if (mButton.mListForm != null && !mButton.mListForm.Disposing) {
					mButton.mListForm.Dispose ();
				}
			}

			protected override void OnMouseMove (MouseEventArgs mea) {
				base.OnMouseMove (mea);

				// Hovering moves only the list's own selection; the button is not updated until a
				// click.
				int index = IndexFromPoint (mea.X, mea.Y);
				if (index == -1 || index == SelectedIndex) {
					return;
				}
				SelectedIndex = index;
			}
			protected override void OnMouseDown (MouseEventArgs mea) {
				base.OnMouseDown (mea);
				int index = IndexFromPoint (mea.X, mea.Y);
				// A click outside any entry closes the popup and leaves the selection unchanged.
				if (index == -1) {
					if (mButton.mListForm != null) {
						mButton.mListForm.Dispose ();
					}
					return;
				}
				SelectedIndex = index;
				mButton.SelectItem (SelectedItem);
				if (mButton.mListForm != null) {
					mButton.mListForm.Dispose ();
				}
			}

			protected override void Dispose (bool disposing) {
				if (disposing) {
					// Clears the owner's reference, so the next mouse-down on the button opens a
					// new popup instead of focusing a disposed one.
					mButton.mListForm = null;
				}
				base.Dispose (disposing);
			}

			OptionListButton mButton;
		}

		System.ComponentModel.Container components;
		ArrayList		mItems = new ArrayList();
		bool			mPressed;
		bool			mNoBorder; // Set this to true for toolbar buttons, or any other time where there is an external border
		bool			mSorted;
		Form			mListForm;
		object			mSelectedItem;
		Color			mEdgeColor;

		/// <summary>
		/// A private key object for the OptionChanged handlers in Events.
		/// </summary>
		static readonly object OptionChangedEvent = new object ();
	}
}

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{

    /// <summary>
    /// ListSelector is a simple UI to select items from a List.
    /// Widely used for selecting objects from the 2d palette views.
    /// </summary>
    public class ListSelector : LANDEFEN.UI.CustomControls.SmartForm
    {
        /// <summary>
        /// Clears all the items from List.
        /// </summary>
        public void Clear() {
            listBox.Items.Clear();
        }


        /// <summary>
        /// Add an item to the List, and optionally checks it.
        /// </summary>
        public void Add(object ob, bool selected) {
            listBox.Items.Add(ob);
            if (selected) {
                // This stores the index of the new item, Count-1, not the item. The selection is
                // applied only when the dialog loads.
                marked.Add(listBox.Items.Count-1);
            }
        }
        
        /// <summary>
        /// Add an array of items to the List
        /// </summary>
        public void Add(System.Object[] ob) => listBox.Items.AddRange(ob);

        /// <summary>
        /// Get the item at Index
        /// </summary>
        public object GetItem(int index) => listBox.Items[index];


        /// <summary>
        /// Return all the items in the list that are checked.
        /// </summary>
        public ArrayList GetSelected() {
            ArrayList list = new ArrayList();
            for (int i = 0, c = Count; i < c; ++i) {    
                    if (this[i]) {
                        list.Add(listBox.Items[i]);
                    }                        
            }
            return list;
        }

        /// <summary>
        /// Provides an alternate way to show this dialog with OK and cancel buttons.
        /// </summary>
        public bool RunModal() {
            // Closing the window by any way other than OK, including Cancel, gives false.
            return DialogResult.OK == ShowDialog();
        }

        /// <summary>
        /// Counts the number of items explicitly selected
        /// </summary>
        public int CountSelected() {
            int count = 0;
            for (int i = Count-1; i >= 0; --i) {
                if (this[i]) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// How many Items are in the list
        /// </summary>
        public int Count => listBox.Items.Count;

        /// <summary>
        /// Provides semantic access to the List to see if an item at Index is checked.
        /// </summary>
        public bool this[int index] {
            // "Checked" here means selected in the list box. An index out of range throws.
            get => listBox.GetSelected(index);
            set => listBox.SetSelected(index, value);
        }

        /// <summary>
        /// Determines whether multiple items may be checked at once
        /// </summary>
        public bool Multiple {
            get 
            {
                switch(listBox.SelectionMode)
                {
                    case System.Windows.Forms.SelectionMode.MultiSimple: 
                    case System.Windows.Forms.SelectionMode.MultiExtended: return true;                        
                    default: return false;
                }
            }     
            // false maps to One, not None, so selecting one item stays possible. true always gives
            // MultiExtended.
            set => listBox.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; 
        }

        /// <summary>
        /// Get and set information that is in the text box.
        /// </summary>
        public string InfoText {
            get => textBox.Text;    
            set => textBox.Text = value;
        }


        /// <summary>
        /// Get and set the information inside the OK button.
        /// </summary>
        public string ButtonText {
            get => buttonOK.Text;
            set => buttonOK.Text = value;
        }

        /// <summary>
        /// Get and Set whether or not the textBox will be displayed
        /// </summary>
        public bool ShowTextBox {
            get => textBox.Visible;    
            set {
                textBox.Visible = value;
                // The designer lays the dialog out with the text box shown, and the list and
                // buttons move by textBox.Height only when the value changes.
                if (value == textBoxShown) {
                    return;
                }
                textBoxShown = value;
                if (!value) {
                    listBox.Height += textBox.Height;
                    buttonOK.Location = new System.Drawing.Point(buttonOK.Location.X, buttonOK.Location.Y+textBox.Height);
                    buttonCancel.Location = new System.Drawing.Point(buttonCancel.Location.X, buttonCancel.Location.Y+textBox.Height);
                }
                else {
                    listBox.Height -= textBox.Height;
                }
            }
        }


        #region Windows Generated
        private CustomControls.V12ListBox listBox;
        private Container components;
        private ArrayList marked = new ArrayList();
        private bool textBoxShown = true;
        private CustomControls.PushButton buttonOK;
        private CustomControls.PushButton buttonCancel;
        private CustomControls.PushButton buttonAll;
        private CustomControls.PushButton buttonNone;
        private CustomControls.PushButton buttonInvert;
        private System.Windows.Forms.TextBox textBox;

        /// <summary>
        /// This is a modal dialog
        /// </summary>
        public ListSelector() {
            InitializeComponent();
            textBox.Text = string.Empty;
            // A double-click accepts the dialog exactly as OK does.
            listBox.DoubleClick += new EventHandler(buttonOK_Click);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.listBox = new LANDEFEN.UI.CustomControls.V12ListBox();
            this.buttonOK = new LANDEFEN.UI.CustomControls.PushButton();
            this.buttonCancel = new LANDEFEN.UI.CustomControls.PushButton();
            this.buttonAll = new LANDEFEN.UI.CustomControls.PushButton();
            this.buttonNone = new LANDEFEN.UI.CustomControls.PushButton();
            this.buttonInvert = new LANDEFEN.UI.CustomControls.PushButton();
            this.textBox = new LANDEFEN.UI.CustomControls.V12TextBox();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox.Location = new System.Drawing.Point(5, 8);
            this.listBox.Name = "listBox";
            this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox.Size = new System.Drawing.Size(268, 225);
            this.listBox.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(280, 182);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(67, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = StringTable.GetString("ListSelectorOKButtonText");
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(280, 210);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(67, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = StringTable.GetString("ListSelectorCancelButtonText");
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAll
            // 
            this.buttonAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAll.Location = new System.Drawing.Point(280, 8);
            this.buttonAll.Name = "buttonAll";
            this.buttonAll.Size = new System.Drawing.Size(67, 23);
            this.buttonAll.TabIndex = 3;
            this.buttonAll.Text = StringTable.GetString("ListSelectorAllButtonText");
            this.buttonAll.Click += new System.EventHandler(this.buttonAll_Click);
            // 
            // buttonNone
            // 
            this.buttonNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNone.Location = new System.Drawing.Point(280, 36);
            this.buttonNone.Name = "buttonNone";
            this.buttonNone.Size = new System.Drawing.Size(67, 23);
            this.buttonNone.TabIndex = 4;
            this.buttonNone.Text = StringTable.GetString("ListSelectorNoneButtonText");
            this.buttonNone.Click += new System.EventHandler(this.buttonNone_Click);
            // 
            // buttonInvert
            // 
            this.buttonInvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInvert.Location = new System.Drawing.Point(280, 64);
            this.buttonInvert.Name = "buttonInvert";
            this.buttonInvert.Size = new System.Drawing.Size(67, 23);
            this.buttonInvert.TabIndex = 5;
            this.buttonInvert.Text = StringTable.GetString("ListSelectorInvertButtonText");
            this.buttonInvert.Click += new System.EventHandler(this.buttonInvert_Click);
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.CausesValidation = false;
            this.textBox.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textBox.Location = new System.Drawing.Point(5, 240);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox.Size = new System.Drawing.Size(342, 93);
            this.textBox.TabIndex = 6;
            this.textBox.WordWrap = false;
            // 
            // ListSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
            this.ClientSize = new System.Drawing.Size(352, 338);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.buttonInvert);
            this.Controls.Add(this.buttonNone);
            this.Controls.Add(this.buttonAll);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.listBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.ListSelector_Load);
            this.Closed += new System.EventHandler(this.onClose);
            this.ResumeLayout(false);

        }
        #endregion

        private void onClose(object sender, EventArgs e) {
            // A form shown with ShowDialog is not disposed by Close, so it is disposed here when
            // it closes.
            Dispose();
        }

        private void ListSelector_Load(object sender, System.EventArgs e) {
            bool multi = Multiple;
            buttonAll.Enabled = multi;
            // None stays enabled because a single selection can be cleared too. All and Invert
            // need multi-selection.
            buttonNone.Enabled = true;
            buttonInvert.Enabled = multi;
            // Pre-selections recorded by Add are applied here, once the list is loaded.
            foreach (int i in marked) {
                // Indexes recorded before Clear can exceed the current count, and those are
                // skipped.
                if (i < listBox.Items.Count)
                    listBox.SetSelected(i, true);
            }
        }

        void SelectAll(bool on) {
            // Only items whose state differs are changed, so no redundant SetSelected calls are
            // made, since each one raises selection events.
            for (int Index = listBox.Items.Count-1; Index >= 0; Index--)
                if (listBox.GetSelected(Index) != on) listBox.SetSelected(Index, on);
        }
        
        private void buttonOK_Click(object sender, System.EventArgs e) {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonAll_Click(object sender, System.EventArgs e) {
            SelectAll(true);
        }

        private void buttonNone_Click(object sender, System.EventArgs e) {
            SelectAll(false);
        }

        private void buttonInvert_Click(object sender, System.EventArgs e) {
            for (int Index = listBox.Items.Count-1; Index >= 0; Index--) {
                listBox.SetSelected(Index, !listBox.GetSelected(Index));
            }
        }
        #endregion
    }

    /// <summary>
    /// NodePicker is an exteded ListSelector which allows Pooints and optionally hilights a filtered list.
    /// </summary>
    public class NodePicker : ListSelector
    {
        /// <summary>
        /// A NodeFilter provides a function to check if Node is in a named set.
        /// </summary>
        public delegate bool NodeFilter(Object node);

        /// <summary>
        /// This is write-only and takes effect only if set before Pick.
        /// </summary>
        public NodeFilter Filter 
        {
            set => filter = value;
        }
        private NodeFilter filter;

        /// <summary>
        /// A NodeHighlight provides a function to check if Node is in a named set on initial selection
        /// </summary>
        public delegate bool NodeHighlight(Object node);

        public NodeHighlight Highlight 
        {
            set => highlight = value;
        }

        private NodeHighlight highlight;

        /// <summary>
        /// Provides the standard constructor for the filter NodePicker
        /// </summary>
        public NodePicker() {
        }


        /// <summary>
        /// Gathers all the objects from the enumerator into a NodePicker List
        /// </summary>
        public ArrayList Pick(IEnumerator from)  
        {
            // Reset restarts from the first element. Enumerators from iterator methods throw
            // NotSupportedException here.
            from.Reset();
            while (from.MoveNext()) {
                Object Node = from.Current;
                // A null filter accepts every node, and a null highlight pre-selects none.
                if (filter == null || filter(Node)) {
                    Add(Node, highlight != null && highlight(Node));
                }
            }
            ArrayList result = new ArrayList();
            // Cancel gives an empty list, never null.
            if (!RunModal()) {
                return result;
            }
            return result = GetSelected();
        }

    }
}

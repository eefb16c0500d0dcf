using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	/// <summary>
	/// Small dialog that asks for a new name of a text colour. OK is refused while the name is
	/// blank or is already shown by another item of the owning combo box.
	/// </summary>
	public class RenameTextColorDialog : SmartForm
	{
		private const int kMargin = 8;
		private const int kButtonWidth = 75;
		private const int kTextBoxWidth = 220;

		private string mOriginalName;
		private string mTextColorName;
		private Control mOwnerControl;

		private Label mNameLabel;
		private TextBox mNameTextBox;
		private Button mOKButton;
		private Button mCancelButton;

		public RenameTextColorDialog(string name, Control owner)
		{
			mOriginalName = name;
			mTextColorName = name;
			mOwnerControl = owner;

			InitializeComponent();
			mNameTextBox.Text = name;

			if (owner != null && owner.FindForm() != null)
			{
				Owner = owner.FindForm();
				StartPosition = FormStartPosition.CenterParent;
			}
		}

		/// <summary>
		/// The accepted name; it stays the original name unless OK was accepted.
		/// </summary>
		public string TextColorName
		{
			get { return mTextColorName; }
		}

		private void InitializeComponent()
		{
			mNameLabel = new Label();
			mNameTextBox = new TextBox();
			mOKButton = new Button();
			mCancelButton = new Button();
			SuspendLayout();

			mNameLabel.AutoSize = true;
			mNameLabel.Text = StringTable.NameLabel;
			mNameLabel.Location = new Point(kMargin, kMargin + 3);

			mNameTextBox.Location = new Point(kMargin, kMargin + 22);
			mNameTextBox.Width = kTextBoxWidth;

			mOKButton.Text = StringTable.OkButton;
			mOKButton.Size = new Size(kButtonWidth, 23);
			mOKButton.Location = new Point(kMargin + kTextBoxWidth - 2 * kButtonWidth - kMargin, mNameTextBox.Bottom + kMargin);
			mOKButton.Click += new EventHandler(OKButtonClick);

			mCancelButton.Text = StringTable.CancelButton;
			mCancelButton.Size = new Size(kButtonWidth, 23);
			mCancelButton.Location = new Point(kMargin + kTextBoxWidth - kButtonWidth, mNameTextBox.Bottom + kMargin);
			mCancelButton.DialogResult = DialogResult.Cancel;

			Text = StringTable.RenameTextColorDialogTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			AcceptButton = mOKButton;
			CancelButton = mCancelButton;
			ClientSize = new Size(kTextBoxWidth + 2 * kMargin, mOKButton.Bottom + kMargin);
			Controls.Add(mNameLabel);
			Controls.Add(mNameTextBox);
			Controls.Add(mOKButton);
			Controls.Add(mCancelButton);
			ResumeLayout(false);
			PerformLayout();
		}

		private void OKButtonClick(object sender, EventArgs e)
		{
			string name = mNameTextBox.Text;
			if (name.Trim() == string.Empty)
			{
				V12MessageBox.Show(StringTable.BlankTextColorNameWarning, Text);
				return;
			}

			// The colour's own name is not a duplicate, so OK on an unchanged name passes.
			IComboBoxIndexer items = mOwnerControl as IComboBoxIndexer;
			if (items != null && name != mOriginalName)
			{
				foreach (IComboBoxItem item in items)
				{
					if (item.Text == name)
					{
						V12MessageBox.Show(string.Format(StringTable.DuplicateColorNameWarning, name), Text);
						return;
					}
				}
			}

			mTextColorName = name;
			DialogResult = DialogResult.OK;
		}
	}
}

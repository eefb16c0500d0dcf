using System;
using System.Windows.Forms;
using System.Xml;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	/// <summary>
	/// Combo box placed on a toolbar from its XML description. The control node's "Name"
	/// attribute names the box; the string table node's child element of that name holds the text
	/// shown before a choice is made. Derived classes fill the list in PopulateItems, and a choice
	/// made by the user is reported through SelectedIndexChanged.
	/// </summary>
	public abstract class ToolBarComboBox
	{
		#region Protected member variables

		protected ComboBox mComboBox;

		#endregion //Protected member variables

		#region Events

		public event EventHandler SelectedIndexChanged;

		#endregion //Events

		#region Constructors

		protected ToolBarComboBox(System.Windows.Forms.ToolBar parent, XmlNode controlNode, XmlNode stringTableNode)
		{
			mComboBox = new ComboBox();

			XmlAttribute nameAttribute = controlNode.Attributes["Name"];
			if (nameAttribute != null)
			{
				mComboBox.Name = nameAttribute.Value;
				XmlNode textNode = stringTableNode.SelectSingleNode(nameAttribute.Value);
				if (textNode != null)
				{
					mComboBox.Text = textNode.InnerText;
				}
			}

			parent.Controls.Add(mComboBox);

			PopulateItems();
			mComboBox.SelectedIndexChanged += new EventHandler(this.BoxSelectedIndexChangedHandler);
		}

		#endregion //Constructors

		/// <summary>
		/// Called once from the constructor, after the text is set and before the box reports
		/// choices.
		/// </summary>
		protected abstract void PopulateItems();

		protected void BoxSelectedIndexChangedHandler(object sender, EventArgs e)
		{
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}
		}
	}
}

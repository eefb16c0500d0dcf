/*
 * A toolbar combo box that lists the nine TextAlign values, from bottom-left to top-right.
 * PopulateItems first sizes the box from its current text and then adds the items. The
 * CurrentTextAlign setter relies on those items being present, and it moves the selection to match
 * the stored alignment without running the box's own selection-changed handler.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LANDEFEN.GeomTypes.Text;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	internal class TextAlignToolBarComboBox : ToolBarComboBox
	{
		#region Private member variables

		private TextAlign mCurrentTextAlign;

		#endregion //Private member variables

		#region Constructors

		public TextAlignToolBarComboBox(System.Windows.Forms.ToolBar parent, XmlNode controlNode, XmlNode stringTableNode)
			: base(parent, controlNode, stringTableNode)
		{
		}

		#endregion //Constructors

		protected override void PopulateItems()
		{
			//restrict the width based on the default combox text width
			Graphics graphics = this.mComboBox.CreateGraphics();
			// The width is the pixel width of the text the box shows before any items are added,
			// truncated to int.
			float width = graphics.MeasureString(this.mComboBox.Text, this.mComboBox.Font).Width;
			graphics.Dispose();
			this.mComboBox.Width = (int)width;

			this.mComboBox.BeginUpdate();
			this.mComboBox.Items.Add(TextAlign.BottomLeft);
			this.mComboBox.Items.Add(TextAlign.BottomCenter);
			this.mComboBox.Items.Add(TextAlign.BottomRight);
			this.mComboBox.Items.Add(TextAlign.MiddleLeft);
			this.mComboBox.Items.Add(TextAlign.MiddleCenter);
			this.mComboBox.Items.Add(TextAlign.MiddleRight);
			this.mComboBox.Items.Add(TextAlign.TopLeft);
			this.mComboBox.Items.Add(TextAlign.TopCenter);
			this.mComboBox.Items.Add(TextAlign.TopRight);
			this.mComboBox.EndUpdate();
		}

		public TextAlign CurrentTextAlign
		{
			get
			{
				return mCurrentTextAlign;
			}
			set
			{
				// Assigning the value already stored does nothing, so the handler is not detached
				// and reattached for no change. If no item equals the new value, the stored
				// alignment still changes but the selection stays where it was.
				if (mCurrentTextAlign != value)
				{
					this.mCurrentTextAlign = value;
					// The handler is detached while the selection is moved in code, so setting the
					// property is not treated as a user choice; it is attached again after the
					// loop.
					this.mComboBox.SelectedIndexChanged -= BoxSelectedIndexChangedHandler;

					foreach (object o in this.mComboBox.Items)
					{
						if (o is TextAlign)
						{
							TextAlign element = (TextAlign)o;

							if (element == mCurrentTextAlign)
							{
								this.mComboBox.SelectedItem = element;
								break;
							}
						}
					}

					this.mComboBox.SelectedIndexChanged += new System.EventHandler(this.BoxSelectedIndexChangedHandler);
				}
			}
		}
	}
}

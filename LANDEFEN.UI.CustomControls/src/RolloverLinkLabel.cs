/*
 * A link label that swaps its link color for a rollover color while the pointer is over it.
 */
namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	public class RolloverLinkLabel : LinkLabel
	{
		Color mRolloverColor;
		Color mOldLinkColor;

		public RolloverLinkLabel()
		{
			mRolloverColor = ActiveLinkColor;
		}


		[Category("Appearance")]
		public Color RolloverColor
		{
			get 
			{ 
				return mRolloverColor; 
			}
			set 
			{ 
				mRolloverColor = value; 
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			// Saves the current color on each enter so that leave restores it. The rollover color
			// starts as ActiveLinkColor at construction.
			mOldLinkColor = this.LinkColor;
			this.LinkColor = mRolloverColor;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			this.LinkColor = mOldLinkColor;
		}

	}
}

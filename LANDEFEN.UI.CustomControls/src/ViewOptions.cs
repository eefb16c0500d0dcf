/*
 * Holds a list view's selectable icon sizes and view modes, along with the chosen index into each.
 * It steps through every combination, with the icon size as the inner counter. Only the two
 * indices and ApplyTo are saved and loaded; the lists are not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.CustomControls
{
	using LANDEFEN.Kernel.V12Interfaces;

	public class ViewOptions2 : ICloneable, IOSupport
	{
		ApplyTo mApplyTo;

		IList<System.Drawing.Size> mIconSizes;
		IList<AViewModeDesc> mViewModeDescs;
		int mIconSizeIndex;
		int mViewModeDescIndex;
		Image mSwatch;

		public ViewOptions2()
		{
			mViewModeDescs = new List<AViewModeDesc>();
			mIconSizes = new List<System.Drawing.Size>();
		}

		

		public Image Swatch
		{
			get { return mSwatch; }
			set { mSwatch = value; }
		}

		public IList<AViewModeDesc> ViewModeDescs
		{
			get { return mViewModeDescs; }
			set 
			{ 
				// Null is ignored, so the lists are never null.
				if (value != mViewModeDescs && value != null)
					mViewModeDescs = value;
			}
		}

		public IList<Size> IconSizes
		{
			get { return mIconSizes; }
			set 
			{ 
				if (value != mIconSizes && value != null)
					mIconSizes = value;
			}
		}

		public ApplyTo ApplyTo
		{
			get { return mApplyTo; }
			set { mApplyTo = value; }
		}

		public int IconsizeSelectedIndex
		{
			get { return mIconSizeIndex; }
			set 
			{ 
				// Negative values are clamped to 0; values past the end of the list are not
				// checked.
				if (value >= 0)
					mIconSizeIndex = value; 
				else
					mIconSizeIndex = 0;
			}
		}

		public int ViewModeDescSelectedIndex
		{
			get { return mViewModeDescIndex; }
			set 
			{ 
				if (value >= 0)
					mViewModeDescIndex = value;
				else
					mViewModeDescIndex = 0;
			}
		}

		/// <summary>
		/// Advances like an odometer. Example with 3 sizes and 2 modes: (size 2, mode 0) becomes
		/// (size 0, mode 1), and (size 2, mode 1) wraps to (0, 0).
		/// </summary>
		public virtual void TurnNextState()
		{
			if (IconsizeSelectedIndex == this.IconSizes.Count - 1)
			{
				if (ViewModeDescSelectedIndex == this.ViewModeDescs.Count - 1)
					ViewModeDescSelectedIndex = 0;
				else
					ViewModeDescSelectedIndex += 1;
				IconsizeSelectedIndex = 0;
			}
			else
			{
				IconsizeSelectedIndex += 1;
			}
		}

		/// <summary>
		/// Reverse of TurnNextState: with 3 sizes and 2 modes, (size 0, mode 0) becomes (size 2,
		/// mode 1). With an empty list the index would go to -1 and is clamped to 0.
		/// </summary>
		public virtual void TurnPreviousState()
		{
			if (IconsizeSelectedIndex == 0)
			{
				if (ViewModeDescSelectedIndex == 0)
					ViewModeDescSelectedIndex = this.ViewModeDescs.Count -1;
				else
					ViewModeDescSelectedIndex -= 1;
				IconsizeSelectedIndex = this.IconSizes.Count - 1;
			}
			else
			{
				IconsizeSelectedIndex -= 1;
			}
		}

		#region ICloneable Members

		/// <summary>
		/// Copies into new lists, so changing one object's lists does not affect the other. The
		/// view mode descriptors and the swatch image themselves are shared.
		/// </summary>
		public object Clone()
		{
			ViewOptions2 o = new ViewOptions2();
			foreach (System.Drawing.Size s in mIconSizes)
			{
				o.mIconSizes.Add(s);
			}
			o.mIconSizeIndex = mIconSizeIndex;
			foreach (AViewModeDesc d in mViewModeDescs)
			{
				o.mViewModeDescs.Add(d);
			}
			o.mViewModeDescIndex = mViewModeDescIndex;
			o.mApplyTo = mApplyTo;
			o.mSwatch = mSwatch;
			return o;
		}

		#endregion

		#region IOSupport Members

		/// <summary>
		/// Writes the fields directly, so loaded indices skip the setters' clamping. They assume
		/// the lists hold the same entries in the same order as when saved.
		/// </summary>
		public void LoadObjectData(IOProvider info)
		{
			//Load only the state part.
			this.mIconSizeIndex = info.GetInt32("IconSizeIndex");
			this.mViewModeDescIndex = info.GetInt32("ViewModeDescIndex");
			this.mApplyTo = (ApplyTo)info.GetInt32("ApplyTo");
		}

		public void SaveObjectData(IOProvider info)
		{
			info.AddInt32("IconSizeIndex", mIconSizeIndex);
			info.AddInt32("ViewModeDescIndex", mViewModeDescIndex);
			info.AddInt32("ApplyTo", (int)mApplyTo);
		}

		#endregion
	}

	public class IconSizes
	{
		static List<System.Drawing.Size> msIconSizes = new List<Size>(new Size[]{
			new Size(16, 16), 
			new Size(24, 24),
			new Size(32, 32), 
			new Size(40, 40),
			new Size(48, 48),

			new Size(60, 60)
			});

		/// <summary>
		/// Selects the 48x48 entry of the table as the default.
		/// </summary>
		private const int kDefaultIndex = 4;

		public static System.Collections.ObjectModel.ReadOnlyCollection<Size> Sizes
		{
			get { return msIconSizes.AsReadOnly(); }
		}

		public static int Count
		{
			get { return msIconSizes.Count;  }
		}

		public static Size DefaultSize
		{
			get { return msIconSizes[kDefaultIndex]; }
		}

		public static int DefaultSizeIndex
		{
			get { return kDefaultIndex; }
		}
	}

	public class ViewModeDescs
	{
		static private AViewModeDesc mIconOnly;
		static private AViewModeDesc mIconText;
		static private AViewModeDesc mListView;
		static private AViewModeDesc mCompact;

		public static AViewModeDesc IconOnly
		{
			get{ return mIconOnly;}
		}
		public static AViewModeDesc IconText
		{
			get{ return mIconText;}
		}
		public static AViewModeDesc ListView
		{
			get{ return mListView;}
		}
		public static AViewModeDesc Compact
		{
			get{ return mCompact;}
		}
	}
}

/*
 * Pairs a DockPalette with a proportion clamped to 0..1, copies later proportion changes onto the
 * palette, and reports whether its height can change. NeedUpdateSize starts true and only changes
 * when a caller sets it.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
	public class DockedPaletteItem
	{
		private DockPalette mPalette;
		private float mProportion;
		private bool mNeedUpdateSize;

		public DockedPaletteItem(DockPalette palette, float proportion)
		{
			mPalette = palette;
			// Clamps to 0..1, so 1.4 becomes 1 and -0.2 becomes 0; unlike the setter, this does
			// not copy the value to the palette.
			mProportion = Math.Max(0f,Math.Min(proportion,1f));
			mNeedUpdateSize = true;
		}

		public bool NeedUpdateSize
		{
			get
			{
				return mNeedUpdateSize;
			}
			set
			{
				mNeedUpdateSize = value;
			}
		}

		public DockPalette Palette
		{
			get
			{
				return mPalette;
			}
		}

		public float Proportion
		{
			get
			{
				return mProportion;
			}
			set
			{
				mProportion = Math.Max(0f,Math.Min(value,1f));
				if(mPalette != null)
				{
					mPalette.Proportion = mProportion;
				}
			}
		}

		public bool IsHeightFixed
		{
			get
			{
				// Requires a non-null palette. Height counts as fixed while the palette is
				// compact, or when its minimum height equals its maximum height.
				return (mPalette.InCompactState || (mPalette.MaximumHeight == mPalette.MinimumHeight));
			}
		}

		public bool IsHeightFixedInNormalState
		{
			get
			{
				return (mPalette.MaximumHeight == mPalette.MinimumHeight);
			}
		}

		public bool ChangeHeightOnlyInResizing
		{
			get
			{
				return (mPalette.Contents != null && mPalette.Contents.ChangeHeightOnlyInResizing);
			}
		}
	}
}

/*
 * Flag enums describe which edges a palette may dock on, split into inner and outer sides, and
 * which edge-to-edge docking took place. An anchoring provider exposes its bounds and docking
 * capability and, given a palette controller, a dock distance and a resize direction, returns the
 * dock type found along with the proposed target bounds.
 */
using System;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	[Flags]
	public enum DockCapability
	{
		None = 0,
		InnerTop = 0x1,
		InnerBottom = 0x2,
		InnerLeft = 0x4,
		InnerRight = 0x8,
		InnerAll = InnerTop | InnerBottom | InnerLeft | InnerRight,
		OuterTop = 0x10,
		OuterBottom = 0x20,
		OuterLeft = 0x40,
		OuterRight = 0x80,
		OuterAll = OuterTop | OuterBottom | OuterLeft | OuterRight,
		/// <summary>
		/// Side-only values combine the inner and the outer bit, e.g. Top = 0x1 | 0x10 = 0x11.
		/// </summary>
		Top = InnerTop | OuterTop,
		Bottom = InnerBottom | OuterBottom,
		Left = InnerLeft | OuterLeft,
		Right = InnerRight | OuterRight,
		All = InnerAll | OuterAll,
	}

	[Flags]
	public enum DockType
	{
		None = 0,
		TopToTop = 0x1,
		TopToBottom = 0x2,
		BottomToTop = 0x4,
		BottomToBottom = 0x8,
		LeftToRight = 0x10,
		LeftToLeft = 0x20,
		RightToLeft = 0x80,
		RightToRight = 0x40,
	}

	public interface IAnchoringProvider
	{
		Rectangle Bounds { get; }

		DockCapability DockCapability { get; set; }

		DockType ProcessAnchoring(PaletteController controller, int dockDistance, ResizeDirection direction, out Rectangle targetBounds);
	}
}

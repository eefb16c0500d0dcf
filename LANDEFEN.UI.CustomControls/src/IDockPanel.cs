/*
 * Services a docking area offers to palettes and frames. These are the shared DragHandler and
 * palette container extender, opening and closing palette contents singly or in groups, hiding the
 * palettes, and generating frame IDs per dock state. It also finds the pane for a dock state,
 * suspends and resumes palette visibility changes, and locates and shows the master group.
 */
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public interface IDockPanel
    {
        DragHandler DragHandler { get; }
        PaletteContainerExtender PaletteContainerExtender { get; }

        void OpenPalette(PaletteContentBase paletteContent);
        void OpenPalettes(IEnumerable<PaletteContentBase> paletteContents);
        void ClosePalettes(IEnumerable<PaletteContentBase> paletteContents);
        void ClosePalette(PaletteContentBase paletteContent);

        /// <summary>
		/// Hides all palette windows. To be called when main window is being deactivated.
		/// </summary>
		void CleanScreen(bool hide);

        int GenerateDockedFrameID(DockState state);

        DockPane GetDockPane(DockState state);

        void SuspendPaletteVisibilityChange();
        void ResumePaletteVisibilityChange();
        bool PaletteVisibilityChangeSuspended { get; }

        bool Hidden { get; } 

        DockState GetMasterGroupDockState();
        void ShowMasterGroup();
    }
}

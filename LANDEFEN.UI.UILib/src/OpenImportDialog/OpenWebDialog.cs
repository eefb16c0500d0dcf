/*
 * Describes a multi-layout document for an import preview. The document exposes its layouts, its
 * plot style type and its import options, and can supply a custom preview box. Each layout is a
 * named, previewable item with a page size, units and its own viewports, and each viewport is
 * previewable too; both layouts and viewports carry a UseHLR flag.
 */
using System.Drawing;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    public interface IMultiLayoutDoc
    {
        PreviewInfoCollection<ILayoutInfo> Layouts { get; }

        bool UseCustomPreviewBox { get; }

        PlotStyleType PlotStyleType { get; }

        bool SupportBlockSubstitution { get; }

        bool Allow3DImport { get; }

        int NumberOfIsoLines { get; }

        APreviewBox GetCustomPreviewBox();
    }

    /// <summary>
    /// Plot style type
    /// </summary>
    public enum PlotStyleType
    {
        /// <summary>
        /// [None] Unknown or Erroneous
        /// </summary>
        None,

        /// <summary>
        /// [CTB] Color dependent
        /// </summary>
        ColorDependent,

        /// <summary>
        /// [STB] Named
        /// </summary>
        Named,
    }

    /// <summary>
    /// Shared base of layouts and viewports: a display name and a preview image.
    /// </summary>
    public interface IPreviewable
    {
        string Name { get; }

        Image Preview { get; }

    }

    public interface ILayoutInfo : IPreviewable
    {
        SizeF PageSize { get; }

        PageSizeUnits PageSizeUnit {get;}

        bool IsModelSpace { get; }

        AUnitsConverter LengthUnitConverter { get; }

        string StyleSheet { get; }

        PreviewInfoCollection<IViewportInfo> Viewports { get; }

        bool Expandable { get; }

        bool SetPageSize { get; }

        bool UseHLR { get; }

        bool HasOneLayer { get; }
    }

    public interface IViewportInfo : IPreviewable
    {
        bool UseHLR { get; }
    }
}

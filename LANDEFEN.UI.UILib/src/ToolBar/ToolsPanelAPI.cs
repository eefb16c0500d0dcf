/*
 * Tool panel contracts: one hides a panel's options UI, the other reads stroke pipelines from a
 * style or replaces strokes in a document's styles.
 */
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib.ToolBar
{
    public interface IToolsPanel
    {
        void HideOptionsUI();
    }

    public interface IReplaceStrokes
    {
        List<IPipeline> GetStrokesFromStyle(IAppearanceStyle style);
        void ReplaceStrokesInAllStyles(IPipeline newPipeline, float scale, Document doc);
    }
}

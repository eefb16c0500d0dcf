/*
 * Receives an IPipeline paired with an IAppearanceStyle through one setter method.
 */
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.UI.UILib
{
    public interface INeedPipelineStyle
    {
        void SetPipelineStyle(IPipeline pipe, IAppearanceStyle style);
    }
}

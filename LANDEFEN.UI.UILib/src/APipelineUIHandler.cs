using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Abstract handler class for creating UI object for pipeline.
    /// </summary>
    public abstract class APipelineUIHandler
    {
        /// <summary>
        /// The pipeline object type to which this UI handler in used.
        /// </summary>
        public abstract string HandlerFor { get; }
        /// <summary>
        /// Implement to create UI object for the pipeline node.
        /// </summary>
        /// <param name="node">The object for which UI should be generated.</param>
        /// <returns>The UI object</returns>
        public abstract Control GenerateUI(IPipeline node);
    }
}

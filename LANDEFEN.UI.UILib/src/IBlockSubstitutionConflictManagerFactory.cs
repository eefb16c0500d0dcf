using static LANDEFEN.CoreApi.SceneGraph.Document;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// This dialog appears whenever an applied block has the same ID, while not being
    /// the same block displayed in the document.
    /// Dialog manger to be implemented by .Net UI for v10. 
    /// </summary>
    public abstract class IBlockSubstitutionConflictManagerFactory
    {
        /// <summary>
        /// Each implementation decides which conflict object to return; this base class holds no
        /// state.
        /// </summary>
        public abstract BlockSubstutitionConflict CreateBlockSubstitutionConflictDialog();
    }
}

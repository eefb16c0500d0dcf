/*
 * Gives align commands a shared execution path. ExecuteCommand wraps the overridable DoAlign in
 * one undo block labelled "Align Command" and ignores the spacing argument. By default DoAlign
 * does nothing and CalculateRefPoint returns the origin.
 */
using System.Collections.Generic;
using System.Collections;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    #region Abstract partial class AAlignCommand

    ///<summary>
    /// Abstract base class which defines all align specific variables
    ///</summary>
    public abstract class AAlignCommand : ALayoutCommand
    {
        public override LayoutType Category
        {
            get { return LayoutType.Align; }
        }

        /// <summary>
        /// Begin and Accept bracket the alignment, so all moves made inside DoAlign form one
        /// undoable step.
        /// </summary>
        public override void ExecuteCommand(bool useExtents, AEntityNode key, float spacing)
        {
            Core.UndoManager.Begin();
            DoAlign(useExtents, key);
            Core.UndoManager.Accept("Align Command");
        }

        protected virtual void DoAlign(bool useVisualExtents, AEntityNode key)
        {
        }

        protected virtual Point3 CalculateRefPoint(ArrayList entites, AEntityNode key, List<Box3> boxes)
        {
            return Point3.Zero;
        }
    }
    #endregion
}

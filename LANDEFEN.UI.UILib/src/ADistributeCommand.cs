using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    #region Abstract partial class ADistributeCommand

    /// <summary>
    /// Base abstract class containing distribute specific properties and methods.
    /// </summary>
    public abstract class ADistributeCommand : ALayoutCommand
    {
        #region Instance properties, methods and event

        //This is the actual comparer object for entites, so this is subjectd to change if we want
        //to sort elements differently.
        protected abstract Comparer<AEntityNode> EntityComparer { get; }

        public override LayoutType Category
        {
            get { return LayoutType.Distribute; }
        }

        public override float Spacing
        {
            get { return mSpacing; }
            set { mSpacing = value; }
        }

        public override void ExecuteCommand(bool useExtents, AEntityNode key, float spacing)
        {
            // All moves made by one distribution are grouped into a single undo step.
            Core.UndoManager.Begin();
            DoDistribute(useExtents, key, spacing);
            Core.UndoManager.Accept("Distribute Command");
        }
        #endregion

        #region Properties that are accessible to the derived class.

        protected Dictionary<AEntityNode, Box3> EntityBoundingBoxDict
        {
            get { return mEntityBoundingBoxDict; }
        }

        protected List<Box3> BoundingBoxes
        {
            get { return mBoundingBoxes; }
        }
        #endregion

        #region Methods for derived class

        protected virtual int MinimumOperand()
        {
            // By default at least three objects are needed, since with two there is nothing
            // between them to space out.
            return 3;
        }

        protected virtual void DoDistribute(bool useVisualExtents, AEntityNode key, float spacing)
        {
            mUseVisualExtents = useVisualExtents;
            List<AEntityNode> entities = GetEntityList(Core.ActiveUIContext.SelectionSet, key, EntityComparer);
            
            // With too few objects the command does nothing, but the undo group is still begun and
            // accepted.
            if (entities.Count < MinimumOperand())
                return;

            // Bounding boxes are computed after sorting, so BoundingBoxes stays in the same order
            // as the entity list.
            GetBoundingBoxes(entities);
            // The key is chosen after sorting because, when none was picked, it defaults to the
            // first sorted entity.
            key = GetAlignKey(entities, key);
            float space = GetSpace(spacing);//this calculates en-space
            DoMove(entities, key, space);
        }

        #endregion

        #region Methods for alignment.

        /// <summary>
        /// This method returns the sorted enitiy list after adding the align key that is either picked by the user or
        /// not picked by the user.
        /// </summary>
        /// <param name="selectionSet">The selectionset</param>
        /// <param name="key">Align key, null in case if it is not picked by the user </param>
        /// <param name="comparer">Comparer to sort entites in total or align context.</param>
        /// <returns>Returns the sorted the entites</returns>
        protected List<AEntityNode> GetEntityList(ISelectionSet selectionSet, AEntityNode key, Comparer<AEntityNode> comparer)
        {
            List<AEntityNode> entities = new List<AEntityNode>();

            foreach (AEntityNode n in selectionSet.DrawOrderAccess)
            {
                entities.Add(n);
            }

            // A key picked outside the selection is added so it takes part in sorting; a key
            // already in the selection is not added twice.
            if (key != null && !entities.Contains(key))
            {
                entities.Add(key);
            }

            //sorting based on spatial information.
            entities.Sort(comparer);
            return entities;
        }

        /// <summary>
        /// Gets the bounding for a given entity.
        /// </summary>
        /// <param name="entity">The entity</param>
        /// <param name="addtoDict">Specifies whether to consider the boundingbox for caching to avoid recalculation.</param>
        /// <returns>Returns the boundingbox of an entity.</returns>
        protected Box3 GetBoundingBox(AEntityNode entity, bool addtoDict)
        {
            // A cached box is returned even when addtoDict is false, so the cache must be cleared
            // between runs.
            if (mEntityBoundingBoxDict.ContainsKey(entity))
            {
                return mEntityBoundingBoxDict[entity];
            }

            Box3 bbox = AlignDistributeHelper.GetBoundingBox(entity, mUseVisualExtents);
            if (addtoDict)
                mEntityBoundingBoxDict.Add(entity, bbox);

            return bbox;
        }
        
        /// <summary>
        /// Computes and get a list of boundingboxes for all the entities.
        /// </summary>
        /// <param name="entities">Entites for which boundingbox is should be calculated</param>
        /// <returns>Boundingbox for all the entities in the order specified in the entities list.</returns>
        protected List<Box3> GetBoundingBoxes(List<AEntityNode> entities)
        {
            Box3 box = new Box3();
            mBoundingBoxes.Clear();
            foreach (AEntityNode n in entities)
            {
                box = GetBoundingBox(n, true);
                mBoundingBoxes.Add(box);
            }
            return mBoundingBoxes;
        }
        
        /// <summary>
        /// This method gets the key for distribution, basically if the key selected by the user
        /// will not be available in the sorted entitylist. Otherwise we can say that the user has not
        /// selected any key and in that case first entity in the sorted list is hte key, here we pich
        /// left-bottom-end entity as the key.
        /// </summary>
        /// <param name="entities">The sorted entity list</param>
        /// <param name="key">The user selctedkey or null, in case if the user haven't selected any key</param>
        /// <returns>key</returns>
        protected virtual AEntityNode GetAlignKey(List<AEntityNode> entities, AEntityNode key)
        {
            if (key == null)
            {
                key = entities[0];
            }
            return key;
        }

        /// <summary>
        /// Calculate and cache the space, Note: below is left empty because.
        /// no space is required for absolute distributions.
        /// </summary>
        protected virtual float GetSpace(float spacing)
        {
            return spacing;
        }

        protected virtual void DoMove(List<AEntityNode> entities, AEntityNode key, float space)
        {
            // The cache is cleared after each move, since the moved entities' boxes are no longer
            // valid.
            mEntityBoundingBoxDict.Clear();
        }

        /// <summary>
        /// This method gets the AlignKey position in the entity list.
        /// </summary>
        /// <param name="keyBox">The align key boundingbox</param>
        /// <returns>Returns the position of the key in the list.</returns>
        protected int GetAlignKeyPosition(Box3 keyBox)
        {
            int pos = 0;
            foreach (Box3 bbox in BoundingBoxes)
            {
                // The position is the index of the first box that is not below the key in the
                // subclass's order; it equals the count if every box is below.
                if (Compare(keyBox, bbox) <= 0)
                    break;
                pos++;
            }
            return pos;
        }

        /// <summary>
        /// Compare method that compares the based on x,y or z coordinates.
        /// </summary>
        /// <param name="keyBox">Key boundingbox</param>
        /// <param name="entityBoundingBox">One of the entities boundingbox</param>
        protected virtual int Compare(Box3 keyBox, Box3 entityBoundingBox)
        {
            return 0;
        }
        #endregion

        #region Data members

        //Below two members are cached to avoid calculating boundingboxes across them.
        private List<Box3> mBoundingBoxes = new List<Box3>();
        private Dictionary<AEntityNode, Box3> mEntityBoundingBoxDict = new Dictionary<AEntityNode, Box3>();
        /// <summary>
        /// A spacing of -1 is left in place until a caller sets a value.
        /// </summary>
        private float mSpacing = -1;
        private bool mUseVisualExtents;
        #endregion
    }
    #endregion
}

/*
 * Provides static commands, described by id, name and category in their ActionDesc attributes, for
 * deleting the selected nodes, selecting all or inverting the selection over the visible, unlocked
 * scene, clearing the selection, flushing caches, requesting viewport redraws and restoring a
 * selection from a text file of handle ids. The select-all and invert commands walk the scene
 * graph from Core.ActiveUIContext.RootNode with ForwardTraverser and a SelectVisitor, which edits
 * Core.ActiveUIContext.SelectionSet as it goes. The selection commands end with
 * SelectionChangesFinished after their edits, and the longer ones show a wait cursor in the active
 * viewport and put the old cursor back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.AppApi;

using RedrawModeType = LANDEFEN.Display.ADisplayManager.RedrawModeType;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    ///  Fixed Actions needed by the core
    /// </summary>
    public sealed class CoreActions
    {
        #region Variables

        /// <summary>
        /// Scene-graph visitor that selects each entity and block reference it reaches, or toggles
        /// them when invert is set, while pruning locked or hidden containers.
        /// </summary>
        private class SelectVisitor : SceneGraphVisitor
        {
            private bool mInvert = false;

            public SelectVisitor(bool invert)
            {
                mInvert = invert;
            }

            /// <summary>
            /// Skip is returned for a locked or hidden figure, so nothing inside it has its
            /// selection changed.
            /// </summary>
            public override TraversalAction PreVisitFigure(Figure figure)
            {
                if (LockedOrHidden(figure))
                {
                    return TraversalAction.Skip;
                }

                return TraversalAction.Continue;
            }

            /// <summary>
            /// Same rule for layer groups.
            /// </summary>
            public override TraversalAction PreVisitLayerGroup(LayerGroup layerGroup)
            {
                if (LockedOrHidden(layerGroup))
                {
                    return TraversalAction.Skip;
                }

                return TraversalAction.Continue;
            }

            /// <summary>
            /// Same rule for layers.
            /// </summary>
            public override TraversalAction PreVisitLayer(Layer layer)
            {
                if (LockedOrHidden(layer))
                {
                    return TraversalAction.Skip;
                }

                return TraversalAction.Continue;
            }

            /// <summary>
            /// A block reference is selected as one unit and then skipped, so the entities inside
            /// the block are not selected separately.
            /// </summary>
            public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
            {
                SetSelection(blockRef);
                return TraversalAction.Skip;
            }

            public override TraversalAction VisitEntity(Entity entity)
            {
                SetSelection(entity);
                return TraversalAction.Skip;
            }

            private void SetSelection(AEntityNode entity)
            {
                // With invert, a selected entity is removed and an unselected one added; e.g. with
                // visible entities A (selected) and B, only B ends up selected.
                if (mInvert)
                {
                    if (entity.Selected)
                    {
                        Core.ActiveUIContext.SelectionSet.RemoveEntity(entity);
                    }
                    else
                    {
                        Core.ActiveUIContext.SelectionSet.AddEntity(entity);
                    }
                }
                else
                {
                    Core.ActiveUIContext.SelectionSet.AddEntity(entity);
                }
            }

            /// <summary>
            /// Only an AttributedNodeContainer can count as locked or hidden; any other node type
            /// is always traversed.
            /// </summary>
            private static bool LockedOrHidden(INode node)
            {
                AttributedNodeContainer anode = node as AttributedNodeContainer;
                return anode != null && (anode.Locked || !anode.Visibility);
            }
       }

        #endregion Variables

        #region Actions

        /// <summary>
        /// Deletes the selected entities.
        /// </summary>
        [ActionDesc(ID = "Action.Scene.DeleteNodesSelected",
            UIName = "Delete Nodes selected",
            Description = "Delete selected nodes",
            CategoryID = "Category.Actions.Programming",
            AutoBeginAccept = true)]
        public static void DeleteSelectedNode()
        {
            //
            // Change the cursor for the viewport.
            //
            Cursor oldCursor = AppApi.App.ActiveViewport.Cursor;
            AppApi.App.ActiveViewport.Cursor = Cursors.WaitCursor;

            //Get the node list of entities that must be deleted.
            List<INode> nodeList = new List<INode>(Core.ActiveUIContext.SelectionSet.Count);
            // Builds the delete list before touching the scene, so the loop over the selection set
            // ends before any delete runs; the cast requires every selected node to implement
            // IHandleProvider.
            foreach (INode node in Core.ActiveUIContext.SelectionSet)
            {
                // A node whose handle is no longer initialized has already been deleted; it is
                // reported as a warning and left out.
                if (((IHandleProvider)node).Handle.IsInitialized == false)
                {
                    string message = "Object " + node.GetType().ToString() + " has already been deleted!";
                    Core.StatusManager.WriteWarning(message, Guid.Empty);
                }
                else
                {
                    nodeList.Add(node);
                }                
            }

            // Scene updates stay suspended until every delete below has run.
            Core.SuspendUpdate();

            // The debug flag chooses one batch DeleteObjects call over deleting each node in turn.
            if (Core.CorePreferencesManager.DebugFlag["Enable Fast Delete"] == true)
            {
                Core.Scene.Document.DeleteObjects(nodeList.ToArray());

            }
            else
            {
                foreach (INode node in nodeList)
                {
                    Core.Scene.Document.DeleteObject(node);
                }
            }

            Core.ResumeUpdate();

            AppApi.App.ActiveViewport.Cursor = oldCursor;

            // The deletes are expected to leave the selection empty; any leftover entries are
            // reported.
            if (Core.ActiveUIContext.SelectionSet.Count > 0)
            {
                string message = "SelectionSet is not empty after delete selected objects!";
                Core.StatusManager.WriteWarning(message, Guid.Empty);

                // 
                // So don't try to do this again later.
                //
                Core.ActiveUIContext.SelectionSet.Clear();
                Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
            }
        }

        /// <summary>
        /// Flush caches
        /// </summary>
        [ActionDesc(ID = "Action.DataManager.FlushCaches",
            UIName = "Flush Caches",
            Description = "Flush caches and collect garbage",
            CategoryID = "Category.Actions.Debug")]
        public static void FlushCaches()
        {
            // Snapshots the load count and memory load before flushing so that the differences can
            // be reported.
            IDataManager dataManager = Core.Scene.Document.DataManager;
            int oldCount = dataManager.LoadCount;
            int oldLoad = Core.MemoryManager.CurrentMemoryLoad;
            Core.MemoryManager.ForceFlush(Core.MemoryManager.CurrentMemoryLoad);
            int newLoad = Core.MemoryManager.CurrentMemoryLoad;
            // Reports the new load and the drop, e.g. 80 before and 55 after gives "Current Memory
            // Load: 55, Flushed: 25".
            Core.StatusManager.WriteComment("Current Memory Load: " + newLoad + ", Flushed: " + (oldLoad - newLoad), Guid.Empty);
            int unloaded = oldCount - dataManager.LoadCount;
            // The unloaded-node message appears only when the load count fell.
            if (unloaded > 0)
            {
                Core.StatusManager.WriteComment("Unloaded: " + unloaded + " nodes", Guid.Empty);
            }
            // call GC.Collect a few times to make sure everything is clean
            GC.Collect();
            GC.Collect();
            GC.Collect();
        }

        /// <summary>
        /// Free Memory
        /// </summary>
        [ActionDesc(ID = "Action.DataManager.FreeMemory",
            UIName = "Free Memory",
            Description = "Flush caches, DX memory and collect carbare",
            CategoryID = "Category.Actions.Debug")]
        public static void FreeMemory()
        {
            // Does only what FlushCaches does.
            FlushCaches();
        }

        #endregion

        #region Actions


        /// <summary>
        /// Select all entities in the drawing
        /// </summary>
        [ActionDesc(
             ID = "Action.Viewport.SelectAll",
             AutoBeginAccept = true,
             UIName = "Resource.UI.UILib.SelectAll",
             MenuItemName = "Resource.UI.UILib.SelectAllMenuString",
             Description = "Resource.UI.UILib.SelectAllDesc",
             CategoryID = "Category.Actions.Selection")]
        public static void SelectAll()
        {
            // Display the wait cursor
            Cursor oldcursor = AppApi.App.ActiveViewport.Cursor;
            AppApi.App.ActiveViewport.Cursor = Cursors.WaitCursor;

            // Clearing first makes the result exactly the entities the visitor reaches, not a
            // union with the old selection.
            Core.ActiveUIContext.SelectionSet.Clear();
            // Select each entity in the drawing
            SelectVisitor visitor = new SelectVisitor(false);
            ForwardTraverser.Traverse(Core.ActiveUIContext.RootNode, visitor);
            // Signalled once, after the whole traversal.
            Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();

            // Put back the old cursor
            AppApi.App.ActiveViewport.Cursor = oldcursor;

        }

        /// <summary>
        /// Invert the selection
        /// </summary>
        [ActionDesc(
             ID = "Action.Viewport.InvertSelection",
             AutoBeginAccept = true,
             UIName = "Resource.UI.UILib.InvertSelection",
             MenuItemName = "Resource.UI.UILib.InvertSelectionMenuString",
             Description = "Resource.UI.UILib.InvertSelectionDesc",
             CategoryID = "Category.Actions.Selection")]
        public static void InvertSelection()
        {
            // Display the wait cursor
            Cursor oldcursor = AppApi.App.ActiveViewport.Cursor;
            AppApi.App.ActiveViewport.Cursor = Cursors.WaitCursor;

            // Select each entity in the drawing
            SelectVisitor visitor = new SelectVisitor(true);
            // Nothing is cleared here: each reached entity is toggled against its current state,
            // and entities under locked or hidden containers keep theirs.
            ForwardTraverser.Traverse(Core.ActiveUIContext.RootNode, visitor);
            Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();

            // Put back the old cursor
            AppApi.App.ActiveViewport.Cursor = oldcursor;

        }

        /// <summary>
        /// Deselect all entities
        /// </summary>
        [ActionDesc(
             ID = "Action.Scene.ClearSelectionUpdate",
             UIName = "Resource.Kernel.CoreImp.ClearLabel",
             CategoryID = "Category.Actions.Selection",
             Description = "Resource.Kernel.CoreImp.ClearSelectionUpdate"
             )]
        public static void ClearSelection()
        {
            Core.ActiveUIContext.SelectionSet.Clear();
            Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
        }

        #endregion Actions

        #region DebugActions

        /// <summary>
        /// Debug action to redraw the app viewport(s).
        /// </summary>
        [ActionDesc(ID = "Action.Viewport.ForceRedraw", Description = "Force a redraw of the viewports", CategoryID = "Category.Actions.Programming")]
        public static void RedrawViews()
        {
            // Debug action to redraw the app viewport(s).
            AppApi.App.DisplayManager.RequestRedrawViews(RedrawModeType.Render);
        }

        /// <summary>
        /// Debug action to request redraws of the app viewport(s).
        /// </summary>
        [ActionDesc(ID = "Action.Viewport.RequestRedraw", Description = "Request redraw of the viewports", CategoryID = "Category.Actions.Programming")]
        public static void RequestRedraw()
        {
            // Debug action to redraw the app viewport(s).
            AppApi.App.DisplayManager.RequestRedrawViews(RedrawModeType.Invalidate);
        }

        /// <summary>
        /// read a file and put the ids in the iemset into the 
        /// selectiond set
        /// </summary>
        [ActionDesc(ID = "Action.RegionFill.RestoreSelection",
            UIName = "Restore Selection Set",
            Description = "Restore the selection set from a .txt file",
            CategoryID = "Category.Actions.Debug")]
        public static void RestoreSelSet()
        {
            // Lets the user pick a .txt file, starting in the application base directory.
            OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                openFileDialog.Filter = "Test Files (*.txt)|*.txt";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    //get a reader to the file
                    using (StreamReader stInput = new StreamReader(openFileDialog.FileName))
                    {
                        String line;
                        // The old selection is cleared before reading, so the file replaces it
                        // rather than adding to it.
                        Core.ActiveUIContext.SelectionSet.Clear();
                        while ((line = stInput.ReadLine()) != null)
                        {
                            // Each line must hold one 64-bit integer handle id; Convert.ToInt64
                            // throws FormatException on any other line, including a blank one.
                            long id = Convert.ToInt64(line);
                            Handle handle = new Handle();
                            // Builds a Handle for that id, e.g. the line "1234" looks up the
                            // object with id 1234.
                            HandleSetter.SetHandle(ref handle, id);
                            IHandleProvider obj = Core.Scene.Document.ObjectManager.FindObject(handle);
                            // Ids with no object, or whose object is not an AEntityNode, are
                            // skipped without a message.
                            if (obj != null)
                            {
                                AEntityNode entity = obj as AEntityNode;
                                if (entity != null)
                                {
                                    Core.ActiveUIContext.SelectionSet.AddEntity(entity);
                                }
                            }
                        }
                        Core.ActiveUIContext.SelectionSet.SelectionChangesFinished();
                    }

                }
        }
        #endregion DebugActions
    }
}

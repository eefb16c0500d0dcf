/*
 * Implements a one-shot picking mode. While it is active it hit-tests the scene under the mouse
 * and shows a hand cursor over any hit node. It raises KeyChanged with that node when the same
 * node is under the pointer on both mouse down and mouse up. Every mouse up pops the base mode,
 * whether or not a node was picked. Escape pops it too, through a shortcut table added on
 * EnterMode and removed on ExitMode. The class descriptor hands out a single shared instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.DeviceManager;
using LANDEFEN.MathLib;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.CoreApi;
using LANDEFEN.Display;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
    #region public class PickKeyMode : CommandMode

    /// <summary>
    /// This class deals with picking a node.
    /// This mode can be invoked any time to pick any eligible entity.
    /// It can be used for operations like align nad distribute.
    /// </summary>
    public class PickKeyMode : CommandMode
    {
        #region EventHandler delegation with PickKeyMode.

        //Event handler delegate.
        public delegate void KeyChangedHandler(AEntityNode node);
        /// <summary>
        /// Backing delegate for KeyChanged. The Synchronized accessors lock on the instance while
        /// handlers are added or removed.
        /// </summary>
        private KeyChangedHandler mKeyChanged;

        //Event itself
        public event KeyChangedHandler KeyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mKeyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mKeyChanged -= value; }
        }
        #endregion

        #region Classdesc
        public static ClassDesc msCD = new PickKeyModeClassDesc();
        private class PickKeyModeClassDesc : ACommandModeClassDesc
        {
            private static ACommandMode msMode;

            public PickKeyModeClassDesc()
            {
                Name = StringTable.GetString("PickKeyModeName");
                ActionCategoryID = "Category.Actions.Objects.Curves";
                ActionID = "Action.Objects.PickKeyMode";
                ActionDescription = StringTable.GetString("PickKeyModeDesc");
            }

            /// <summary>
            /// Creates the mode lazily and returns that same object on every later call, so all
            /// callers share its state and its KeyChanged subscribers.
            /// </summary>
            public override ACommandMode GetCommandMode()
            {
                if (msMode == null)
                {
                    msMode = new PickKeyMode();
                }
                return msMode;
            }
        }
        #endregion

        #region Instance properties, methods and event


        public override bool Transparent
        {
            get 
            {
                return false;
            }
        }

        public override ClassDesc ClassDesc
        {
            get { return msCD; }
        }

        public override CommandModeCategory Category
        {
            get { return CommandModeCategory.Edit; }
        }

        public override Cursor StandardCursor
        {
            get
            {
                return mCurrentCursor;
            }
        }

        /// <summary>
        /// Resets the cursor and installs a fresh shortcut table bound to this mode. ExitMode
        /// removes that same table, so it relies on EnterMode having run first.
        /// </summary>
        public override void EnterMode()
        {
            mCurrentCursor = Cursors.Default;
            mTable = new PickKeyShortCutTable(this);
            LANDEFEN.UI.CustomControls.MessageFilter.AddShortcutTable(mTable);
            base.EnterMode();
        }

        public override void ExitMode()
        {
            MessageFilter.RemoveShortcutTable(mTable);
            base.ExitMode();
        }

        /// <summary>
        /// Hit-tests on every call but calls Update only when the cursor actually changes. Both
        /// branches report true.
        /// </summary>
        public override bool HitTest(LANDEFEN.Components.Viewport.ViewPanelAPI.AView3D viewport, MouseEventArgs mea, bool mouseWheel, ref float hitDist)
        {
            AEntityNode node = HitTestScene(viewport, mea.X, mea.Y);
            if (!IsEligibleNode(node))
            {
                if (mCurrentCursor != Cursors.Default)
                {
                    mCurrentCursor = Cursors.Default;
                    Update();
                }
                return true;
            }
            else if (mCurrentCursor != Cursors.Hand)
            {
                mCurrentCursor = Cursors.Hand;
                Update();
            }
            return true;
        }

        /// <summary>
        /// A press over empty space leaves any earlier mDownEntity in place rather than clearing
        /// it.
        /// </summary>
        public override void  OnMouseDown(LANDEFEN.Components.Viewport.ViewPanelAPI.AView3D viewport, MouseEventArgs mea)
        {
            AEntityNode temp = HitTestScene(viewport, mea.X, mea.Y);
            if (IsEligibleNode(temp))
            {
                mDownEntity = temp;
            }
        }

        public override void OnMouseUp(LANDEFEN.Components.Viewport.ViewPanelAPI.AView3D viewport, MouseEventArgs mea)
        {
            AEntityNode entity = HitTestScene(viewport, mea.X, mea.Y);
            // The node under the release must be the same instance that was pressed, so a drag
            // from one node to another picks nothing.
            if (IsEligibleNode(entity) && entity == mDownEntity)
            {
                // The event is raised only when at least one KeyChanged handler is attached.
                KeyChangedHandler handler = mKeyChanged;
                if (handler != null)
                {
                    handler(entity);
                }
            }
            //After picking the key pop the mode, since only key is needed.
            base.OnMouseUp(viewport, mea);
            // Runs even when nothing was picked, so any click ends the mode.
            App.CommandModeManager.PopBaseMode();
        }

        #region Utility methods to check whether given entity is eligible or not.
        private bool IsEligibleNode(AEntityNode entity)
        {
            if(entity == null)
            return false;
            return true;
        }
        #endregion


        /// <summary>
        /// Uses only the first hit. When that hit passes through block references, the first block
        /// reference is returned instead of the inner node. The result is null when there is no hit
        /// list, the first item is not a HitNode, or its Node is null.
        /// </summary>
        private AEntityNode HitTestScene(AView3D viewport, int x, int y)
        {
            AEntityNode node = null;

            mHitList = EntityHitTest(viewport, x, y);
            if (null != mHitList)
            {
                HitNode hitNode = mHitList.List[0] as HitNode;
                if (hitNode != null)
                {
                    // this is for 3D inputs, but setting up in case we want to fake geometry input in 3D
                    if (hitNode.Node != null)
                    {
                        if (hitNode.BlockReferences != null)
                        {
                            BlockRef br = hitNode.BlockReferences[0];
                            node = br;
                        }
                        else
                        {
                            node = hitNode.Node;
                        }
                    }
                }
            }
            return node;
        }

        private HitItems EntityHitTest(LANDEFEN.Components.Viewport.ViewPanelAPI.AView3D viewport, int x, int y)
        {
            Point2 p2 = new Point2(x, y);
            // The window extends 4 pixels around the pointer on each side. Example: a click at
            // (100,50) gives the values 96, 46, 104, 54.
            Box2 windowBox = new Box2(x - 4, y - 4, x + 4, y + 4);
            HitRegion hitRegion = new HitRegion(HitRegion.HitType.Standard, HitRegion.HitDirection.Standard, true, 4, p2, windowBox);
            return App.DisplayManager.HitTestSceneRegion(viewport.SceneVisualizer, 1, hitRegion, false);
        }
        #endregion

        #region Data members
        private HitItems mHitList;
        private Cursor mCurrentCursor;
        private AEntityNode mDownEntity;
        private PickKeyShortCutTable mTable;
        #endregion

        #region Shortcut table used.
        private class PickKeyShortCutTable : ShortcutTable
        {
            private ACommandMode mMode;

            public PickKeyShortCutTable(ACommandMode mode)
            {
                mMode = mode;
            }

            /// <summary>
            /// Returns true only when HandleShortcut consumed the key.
            /// </summary>
            public override bool DispatchShortcut(int virtKey, KeyState keyState)
            {
                bool retVal = false;
                retVal = HandleShortcut(virtKey, keyState);
                if (retVal) return true;
                return false;
            }

            private bool HandleShortcut(int virtKey, KeyState keyState)
            {
                // Handles keys only while this mode is the base mode and only on key down. Escape
                // pops the mode and is consumed, and every other key falls through to the base
                // table.
                if (App.CommandModeManager.BaseMode == mMode && keyState == KeyState.KeyDown)
                {
                    switch (virtKey)
                    {
                       case Win32.VK_ESCAPE:
                            App.CommandModeManager.PopBaseMode();
                            return true;
                    }
                    return base.DispatchShortcut(virtKey, keyState);
                }
                return base.DispatchShortcut(virtKey, keyState);
            }
        }
        #endregion
    }
    #endregion
}

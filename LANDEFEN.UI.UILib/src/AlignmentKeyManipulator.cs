/*
 * Draws an alignment gizmo on the page: a closed rectangle and eight solid square markers around
 * the entity's bounding box, after that box has been moved into page space. The constructor
 * registers the entity and every document node as dependency targets, so their changes reach
 * NotifyProc. GeometryContainer builds the gizmo lazily whenever mIsUpdateNeeded is set.
 * NotifyProc reacts to change messages and view transform notifications by calling
 * InvalidateGizmo, which tells dependents and drops the gizmo so the next GeometryContainer read
 * rebuilds it. If a notification arrives while a notify pass is running, the rebuild is put off
 * until that pass ends.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.CoreApi;
using LANDEFEN.GeomTypes.GizmoGraphics;
using LANDEFEN.MathLib;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Components.DeviceManager;

namespace LANDEFEN.UI.UILib
{
    public class AlignmentKeyManipulator : AManipulator         
    {
        private readonly Color kDefaultColor = Color.Red;      
        private AEntityNode mEntity = null;
        private ENNotifyPackage mGizmoENNotifyPackage = null; 
        private GizmoObject mGizmoObj = null;
        private GizmoItem mRectangleGizmoItem = null;
        /// <summary>
        /// One marker for each corner and each edge midpoint of the box, filled by MakeManipulator
        /// in the same order as its point list.
        /// </summary>
        private GizmoItem[] mPointGizmoItemList = new GizmoItem[8];
        private GizmoGraphics mGizmoGraphics = null;
        private GeometryContainer mGeometryContainer = new GeometryContainer();    
        private bool mIsUpdateNeeded = true;
        /// <summary>
        /// Holds the post-notify callback while one is pending; when it is non-null, NotifyProc
        /// does nothing.
        /// </summary>
        private System.EventHandler mNotifyHandler = null;       

        public AlignmentKeyManipulator( AEntityNode entity )
        {
            mEntity = entity;            
            MakeDependencies();
            mGeometryContainer = new GeometryContainer();
            mGizmoENNotifyPackage = new ENNotifyPackage(ENNotification.Modified, this, new ChannelIDCollection(GizmoChannelID.Gizmo), this);                               
        }

        private void MakeDependencies()
        {
            // Everything that is used to make the gizmo with.
            Targets.Count = Core.Scene.Document.Nodes.Count + 1;
            // Slot 0 is the entity and slots 1..n are the document nodes, which is why the count
            // is one more than the node count.
            Targets[0] = mEntity;
            int i = 1;

            foreach (Figure n in Core.Scene.Document.Nodes)
            {
                Targets[i++] = n;
            }
        }

        private void InitializeGizmo()
        {           
            // A rebuild replaces the previous gizmo, so its graphics are disposed first.
            if (mGizmoGraphics != null)
            {
                mGizmoGraphics.Dispose();
            }

            mGizmoObj = GizmoObject.CreateNewGizmo();            
            MakeManipulator();
            mGizmoObj.Gizmo.AddGizmoItem(mRectangleGizmoItem);
            for (int i = 0; i < 8; ++i)
            {
                mGizmoObj.Gizmo.AddGizmoItem(mPointGizmoItemList[i]);                
            }
            mGizmoGraphics = mGizmoObj.Gizmo;            
        }
        
        private void MakeManipulator()
        {
            Box3 bounds = GetEntityBoundingBox();                           
            Point3 maxPoint = bounds.Max;
            Point3 minPoint = bounds.Min;
            Point3 centerPoint = bounds.Center;
            // The outline is walked from the top-left corner down the left side, along the bottom,
            // up the right side and back along the top, with z flattened to 0. For example, min
            // (0,0) and max (10,4) give (0,4), (0,2), (0,0), (5,0), (10,0), (10,2), (10,4), (5,4).
            Point3[] pointList = new Point3[9] {
                new Point3(minPoint.X, maxPoint.Y, 0),
                new Point3(minPoint.X, (minPoint.Y+maxPoint.Y)/2, 0),
                new Point3(minPoint.X, minPoint.Y, 0),
                new Point3((minPoint.X + maxPoint.X)/2, minPoint.Y, 0),
                new Point3(maxPoint.X, minPoint.Y, 0),
                new Point3(maxPoint.X, (minPoint.Y + maxPoint.Y)/2, 0),
                new Point3(maxPoint.X, maxPoint.Y, 0),
                new Point3((minPoint.X + maxPoint.X)/2, maxPoint.Y, 0),
                new Point3(minPoint.X, maxPoint.Y, 0)
            };

            SimpleLine rectangleLine = new SimpleLine();
            for (int i = 0; i < 8; ++i)
            {                          
                rectangleLine.AddVertex(pointList[i]);
                mPointGizmoItemList[i] = new GizmoItem(EMarkerType.EMarkerSolidSquare, kDefaultColor);
                mPointGizmoItemList[i].Flags = GizmoFlags.ScreenAligned | GizmoFlags.DpiScale;
                mPointGizmoItemList[i].Transform.Translation = pointList[i].AsVector3;                  
            }
            // Adding the first vertex again closes the outline back at the top-left corner.
            rectangleLine.AddVertex(pointList[0]);                      
            mRectangleGizmoItem = new GizmoItem(rectangleLine, kDefaultColor);
            mRectangleGizmoItem.Flags = GizmoFlags.ScreenAligned | GizmoFlags.DpiScale;            
        }

        public override System.Type GeometryType
        {
            get { return typeof(GizmoObject); }
        }

        public override GeometryContainer GeometryContainer
        {
            get
            {
                if (mIsUpdateNeeded)
                {
                    if (mGizmoObj == null)
                    {
                        InitializeGizmo();
                    }
                    // The flag is cleared only after the channels are set, so later reads return
                    // the cached container until the gizmo is invalidated.
                    mGeometryContainer.SetChannels(mGizmoObj, false, false);                   
                    mIsUpdateNeeded = false;
                }
                return mGeometryContainer;
            }
        }

        /// <summary>
        /// Returns true for any mouse event and leaves hitDist unchanged.
        /// </summary>
        public override bool HitTest(AView3D viewport, MouseEventArgs mea, bool mouseWheel, ref float hitDist)
        {
            return true;
        }

        public override void ExitMode()
        {
            base.ExitMode();
           
            if (mGizmoGraphics != null)
            {
                mGizmoGraphics.Dispose();
            }
            // Removes the targets registered in MakeDependencies, so this manipulator gets no
            // further notifications.
            DeleteAllDependenciesFromMe();
        }

        protected override NotificationResult NotifyProc(ref NotificationPackage np)
        {
            if ( mNotifyHandler != null ) return NotificationResult.RemoveMe;
            
            if ((np.ID < Core.ActiveUIContext.SelectionSet.Count && np.IsChangeMessage) || 
                (np is ViewTransformNotification))                                
            {
                // During a notify pass, invalidation is queued as a post-notify callback.
                // mNotifyHandler marks that a callback is pending, so later notifications in the
                // same pass register nothing more.
                if (ADependencyNode.InNotifyProc)
                {
                    mNotifyHandler = InvalidateCallback;
                    ADependencyNode.RegisterPostNotifyCallback(mNotifyHandler);  
                }
                else
                {
                    InvalidateGizmo();
                }
            }             
            return NotificationResult.RemoveMe;
        }
        
        void InvalidateCallback(object sender, System.EventArgs e)
        {
            InvalidateGizmo();
            // Clearing the pending marker lets the next notification act again.
            mNotifyHandler = null;
        }

        private void InvalidateGizmo()
        {
            NotifyDependents(mGizmoENNotifyPackage);
            // NotifyDependents is always sent. The gizmo is dropped only if it has been built
            // since the last invalidation, and dropping it makes the next GeometryContainer read
            // call InitializeGizmo.
            if (mIsUpdateNeeded == false)
            {
              mGizmoObj = null;
              mIsUpdateNeeded = true;
            }
        }

        private Box3 GetEntityBoundingBox()
        {
            //Retrieve to view transform
            ViewTransform xform = Core.ActiveUIContext.GetViewTransform(mEntity);

            Matrix4 devi2Page = new Matrix4();
            // Starts from the entity's own transform, then appends the figure-to-page transform
            // when the view has one, so the box ends up in page coordinates.
            devi2Page.Set(mEntity.Transform);
            if (xform != null)
            {
                devi2Page.PostMultiply(xform.FigureToPage);
            }

            return mEntity.GetBoundingBox() * devi2Page;
        }

        public override Matrix3 Transform
        {
            get
            {                
                // Builds a new Matrix3 on every read, because the gizmo points were already placed
                // through the matrix in GetEntityBoundingBox.
                return new Matrix3();
            }
        }
    }
}

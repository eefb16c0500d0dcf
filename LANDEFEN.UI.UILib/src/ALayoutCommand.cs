using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    #region abstract partial class ALayoutCommand
    /// <summary>
    /// This is the most generic class contains all properties and methods common for align and distribute.
    /// </summary>
    public abstract class ALayoutCommand : IClassDescProvider
    {

        #region Static properties, methods and event

        private static List<ALayoutCommandDesc> msCommandCDs = new List<ALayoutCommandDesc>();
        private static List<string> msActionIDs = new List<string>();

        #endregion

        #region Instance properties, methods and event

        /// <summary>
        /// Icon to display on the property list box
        /// </summary>
        public abstract V12Icon Icon { get; }

        /// <summary>
        /// Display name of the command
        /// </summary>
        public abstract string UIName { get; }

        /// <summary>
        /// Align or Distribute
        /// </summary>
        public abstract LayoutType Category { get; }

        /// <summary>
        /// Associated classdesc, can be downcasted to ALayoutCommandDesc.
        /// </summary>
        public abstract ClassDesc ClassDesc { get; }

        /// <summary>
        /// Represents the selected key if any
        /// </summary>
        public AEntityNode AlignmentKey 
        { 
            get { return mAlignmentKey; }
            set { mAlignmentKey = value; }
        }

        /// <summary>
        /// Extents or points of a selected entity
        /// </summary>
        public bool UseExtents 
        { 
            get { return mUseExtents; }
            set { mUseExtents = value; }
        }

        /// <summary>
        /// UI Priority of a command, higher priority is put last
        /// </summary>
        public virtual int UIPriority
        {
            get { return 10000; }
        }


        private AEntityNode mAlignmentKey;
        private bool mUseExtents;

        public static IEnumerable<ALayoutCommandDesc> LayoutCommandDescriptors
        {
            get { return msCommandCDs; }
        }

        public static void RegisterCommand(Type t)
        {
            ClassDesc cd = Core.TypeManager.GetClassDesc(t);
            if (cd == null)
                return;

            ALayoutCommandDesc desc = cd as ALayoutCommandDesc;
            if (desc == null)
                return;

            // Only types whose class descriptor is an ALayoutCommandDesc are kept; any other type
            // is ignored without error.
            msCommandCDs.Add(desc);
        }

        public virtual void ExecuteCommand(bool useExtents, AEntityNode key, float spacing)
        { }

        public virtual float Spacing
        {
            get { return 0.0f; }
            set { }
        }

        public static void CreateActionItems()
        {
            for (int i = 0; i < msCommandCDs.Count; i++)
            {
                ALayoutCommandDesc cd = msCommandCDs[i];

                //if there is no actionID, nothing will be done at the moment.
                if (String.IsNullOrEmpty(cd.ActionID))
                    continue;

                ALayoutCommandActionItem item = new ALayoutCommandActionItem(cd);

                //create actionitem based on descriptors.
                Core.ActionManager[item.ID] = item;
                // Only IDs that were actually registered are recorded here, so ChangeItemStatus
                // touches only existing actions.
                msActionIDs.Add(item.ID);
            }
            // The handler is attached on each call, so calling this method twice would attach it
            // twice.
            Core.UIContextManager.UIContextChangedEvent += new UIContextChangedHandler(ContextChanged);
        }

        private static void ContextChanged(object source, UIContextChangedEventArgs args)
        {
            if (args.Reason == UIContextChangedReason.None ||
                          args.Reason == UIContextChangedReason.Normal)
            {
                if (args.PreviousUIContext != null)
                    args.PreviousUIContext.SelectionSet.SelectionChangedEvent -= new SelectionChangedHandler(ChangeItemStatus);

                if (args.NewUIContext != null)
                    Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += new SelectionChangedHandler(ChangeItemStatus);
            }
        }

        private static void ChangeItemStatus(AEntityNode e, SceneSelectionChangedEventArgs msg)
        {
            // Align and distribute need at least two objects, so every layout action is enabled
            // only when more than one object is selected.
            bool enable = Core.ActiveUIContext.SelectionSet.Count > 1;

            foreach (string s in msActionIDs)
            {
                Core.ActionManager[s].Enabled = enable;
            }
        }

        protected virtual Point3 GetAlignPoint(AEntityNode entity)
        {
            return Point3.Zero;
        }
        #endregion
    }
    #endregion
}

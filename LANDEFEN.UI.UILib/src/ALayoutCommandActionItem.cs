/*
 * Wraps one layout command descriptor as an action item that the action manager can store under
 * the descriptor's ActionID. Most properties forward to the descriptor. Category is instead looked
 * up in the category manager by the descriptor's category ID. Invoking runs the descriptor's
 * command with that command's own UseExtents, AlignmentKey and Spacing, so the parameters passed
 * to DoInvoke are not read.
 */
using System;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    class ALayoutCommandActionItem : AActionItem
    {
        ALayoutCommandDesc mCD;

        /// <summary>
        /// Starts from the descriptor's InitEnabled but forces the item off when NotYetImplemented
        /// is set. ALayoutCommand's selection handler can later overwrite Enabled for every
        /// registered action ID.
        /// </summary>
        public ALayoutCommandActionItem(ALayoutCommandDesc cd)
        {
            mCD = cd;
            Enabled = mCD.InitEnabled;
            if (mCD.NotYetImplemented)
            {
                Enabled = false;
            }
        }

        public override object DoInvoke(object instance, System.Type classType, System.Type returnType, params object[] iparameters)
        {
            // The key, extents flag and spacing in effect are whatever was last stored on the
            // command returned here, not values supplied at invocation.
            ALayoutCommand command = mCD.GetCommand();
            command.ExecuteCommand(command.UseExtents, command.AlignmentKey, command.Spacing);
            // Invocation yields no result to the caller.
            return null;
        }

        public override string ID
        {
            get
            {
                return mCD.ActionID;
            }
        }

        public override string UIName
        {
            get
            {
                return mCD.Name;
            }
        }

        public override string MenuItemName
        {
            get
            {
                return mCD.MenuItemName;
            }
        }

        public override string Description
        {
            get
            {
                return mCD.ActionDescription;
            }
        }

        public override bool AutoBeginAccept
        {
            get
            {
                return mCD.AutoBeginAccept;
            }
        }

        public override bool CatchInvokeErrors
        {
            get
            {
                return mCD.CatchInvokeErrors;
            }
        }

        public override bool AutoSuspendResumeUpdate
        {
            get
            {
                return mCD.AutoSuspendResumeUpdate;
            }
        }

        public override bool AutoAnimationPushPopModeSpecified
        {
            get
            {
                return mCD.AutoAnimationPushPopModeSpecified;
            }
        }

        public override AnimationModes AutoAnimationPushPopMode
        {
            get
            {
                return mCD.AutoAnimationPushPopMode;
            }
        }

        public override RecordModes Record
        {
            get
            {
                return mCD.Record;
            }
        }

        public override bool ToggleStyle
        {
            get
            {
                return mCD.ToggleStyle;
            }
        }

        public override string IconFile
        {
            get
            {
                return mCD.IconFile;
            }
        }

        public override Category Category
        {
            get
            {
                // Resolved on every read through Core.CategoryManager by ActionCategoryID, with no
                // caching here.
                return Core.CategoryManager[mCD.ActionCategoryID];
            }
        }

        public override bool Public
        {
            get
            {
                return mCD.Public;
            }
        }

        public override bool NotYetImplemented
        {
            get
            {
                return mCD.NotYetImplemented;
            }
        }
    }
}

/*
 * Drop-down listing the views a ViewFrame can switch to: every registered descriptor with
 * CreateSecondaryViewAction set, sorted by name. Choosing an entry calls ChangeView on the owning
 * frame. SetCurrentView, which ChangeView itself calls, updates the selection without triggering
 * that call again.
 */
using System;
using System.Collections;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;


namespace LANDEFEN.UI.UILib
{
    public class ViewListButton : OptionListButton
    {

        /// <summary>
        /// Orders descriptors by Name through String.Compare, which is culture-sensitive.
        /// </summary>
        private class Comp : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                ACustomControlClassDesc a = (ACustomControlClassDesc)x;
                ACustomControlClassDesc b = (ACustomControlClassDesc)y;

                return String.Compare(a.Name, b.Name);
            }

            #endregion
        }

        public ViewListButton(ViewFrame vf)
        {
            mViewFrame = vf;
            InitViewList();
        }

        private void InitViewList()
        {
            ArrayList list = new ArrayList();

            foreach(ACustomControlClassDesc cd in ACustomControlClassDesc.CustomControlClassDescs)
            {
                if(cd.CreateSecondaryViewAction)
                {
                    list.Add(cd);
                }
            }

            list.Sort(new Comp());
            foreach(ACustomControlClassDesc cd in list)
            {
                Items.Add(cd);
            }
        }

        public ACustomControlClassDesc CurrentView
        {
            get { return (ACustomControlClassDesc)SelectedItem; }
            set { SelectedItem = value; }
        }

        internal void SetCurrentView(ACustomControlClassDesc cd)
        {
            // The flag is raised around the assignment so that OnOptionChanged, if the assignment
            // fires it, skips ChangeView.
            mIgnoreChange = true;
            SelectedItem = cd;
            mIgnoreChange = false;
        }

        protected override void OnOptionChanged(EventArgs e)
        {
            base.OnOptionChanged (e);
            if(!mIgnoreChange)
            {
                // Passing null makes the frame create a new control for the chosen descriptor.
                mViewFrame.ChangeView(CurrentView, null);
            }
        }

        private ViewFrame mViewFrame;
        private bool mIgnoreChange;
    }

}

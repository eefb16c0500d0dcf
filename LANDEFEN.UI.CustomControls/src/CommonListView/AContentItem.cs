/*
 * Gives list items their shared state, all of which lives in the owning CommonListView rather than
 * on the item. Selection and indication are membership in the parent's SelectedItems and
 * IndicatedItems collections, rollover is a reference comparison with the parent's HoveredItem,
 * and the item's bounds come from the parent. Setters that change how an item looks call
 * Invalidate, which repaints only this item's index in the parent and moves the call to the
 * control's UI thread when needed. An item with no parent reports false and Rectangle.Empty, and
 * ignores selection and indication changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    /// <summary>
    /// Derived classes supply the icon through ItemImage, because the base property has no storage.
    /// </summary>
    public abstract class AContentItem : ICommonListViewItem, IDisposable
    {
        private string mItemName;
        private string mToolTipText;
        private CommonListView mParent;
        private Image mStateImage;
        private string mName;
        private bool mEnabled;

        /// <summary>
        /// These are static, so every instance shares them, and each constructor call replaces both
        /// objects with new ones.
        /// </summary>
        private static StringFormat msDefaultStringFormat;
        private static System.Drawing.Imaging.ImageAttributes msTransparentImageAttribute;

        public AContentItem(CommonListView parent)
        {
            msDefaultStringFormat = new StringFormat();
            mParent = parent;
            this.mEnabled = true;

            msDefaultStringFormat.Alignment = StringAlignment.Near;
            msDefaultStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            msTransparentImageAttribute = new System.Drawing.Imaging.ImageAttributes();
            mStateImage = null;
            
            // When this attribute is used for drawing, pixels whose colour lies between RGB
            // 250,250,250 and white become transparent.
            msTransparentImageAttribute.SetColorKey(Color.FromArgb(250, 250, 250), Color.White);            
        }

        public virtual string Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        /// <summary>
        /// The getter is true only when the parent's SelectedItems contains this item. The setter
        /// checks Contains before adding, so selecting twice never adds a duplicate entry, and
        /// deselecting an item that is not selected does nothing.
        /// </summary>
        public bool Selected
        {
            get
            {
                if (mParent == null)
                    return false;

                if (mParent.SelectedItems.Contains(this))
                    return true;
                return false;
            }
            set
            {
                if (mParent == null)
                    return;

                if (value && !mParent.SelectedItems.Contains(this))
                    mParent.SelectedItems.Add(this);

                if (!value && mParent.SelectedItems.Contains(this))
                    mParent.SelectedItems.Remove(this);
            }
        }

        /// <summary>
        /// Follows the same membership pattern as Selected, but uses the parent's IndicatedItems
        /// collection.
        /// </summary>
        public bool Indicated
        {
            get
            {
                if (mParent == null)
                    return false;

                if (mParent.IndicatedItems.Contains(this))
                    return true;
                return false;
            }
            set
            {
                if (mParent == null)
                    return;

                if (value && !mParent.IndicatedItems.Contains(this))
                    mParent.IndicatedItems.Add(this);

                if (!value && mParent.IndicatedItems.Contains(this))
                    mParent.IndicatedItems.Remove(this);
            }
        }

        public bool Rollovered
        {
            get
            {
                if (mParent == null)
                    return false;
                // This compares references, so only the exact instance the parent reports as
                // hovered counts as rolled over.
                return (mParent.HoveredItem == this);
            }
        }

        public CommonListView Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }

        public Rectangle Bound
        {
            get
            {
                if (mParent != null)
                {
                    // The parent computes the layout, so the same item can get a different
                    // rectangle after scrolling or resizing.
                    return mParent.GetItemBound(this);
                }
                return System.Drawing.Rectangle.Empty;
            }
        }

        public bool Enabled
        {
            get
            {
                return mEnabled;
            }
            set
            {
                // A repaint is requested only when the value actually changes. ItemName and
                // StateImage, by contrast, repaint on every set.
                if (mEnabled != value)
                {
                    mEnabled = value;
                    Invalidate();
                }
            }
        }

        public virtual void Dispose()
        {
            // Dispose only detaches the item from its parent. After that, Selected, Indicated and
            // Rollovered return false, and Invalidate does nothing.
            mParent = null;
        }

        public virtual string ItemName
        {
            get
            {
                return mItemName;
            }
            set
            {
                mItemName = value;
                Invalidate();
            }
        }

        public virtual string ToolTipText
        {
            get
            {
                return mToolTipText;
            }
            set
            {
                mToolTipText = value;
            }
        }        

        public virtual Image ItemImage
        {
            get
            {
                return null;
            }
            // The base class drops the value, so a derived class must override both accessors to
            // store an image.
            set
            {
                //do nothing by default
            }
        }

        public virtual Image StateImage
        {
            get
            {
                return mStateImage;
            }
            set
            {
                mStateImage = value;
                Invalidate();
            }
        }

        protected void Invalidate()
        {
            if (this.Parent != null)
            {
                // When this runs off the UI thread, Invoke blocks until InvalidateSelf has run on
                // the control's thread. Repainting from a worker thread directly would touch the
                // control across threads.
                if (this.Parent.InvokeRequired)
                {
                    this.Parent.Invoke(new MethodInvoker(InvalidateSelf));
                }
                else
                {
                    InvalidateSelf();
                }
            }
        }

        private void InvalidateSelf()
        {
            int itemIndex = this.Parent.Items.IndexOf(this);
            // IndexOf returns -1 when the item is not in the parent's Items list, for example when
            // it has a parent reference but has been removed. In that case nothing is repainted.
            if (itemIndex >= 0 && itemIndex < this.Parent.Items.Count)
            {
                this.Parent.InvalidateItems(new int[] { itemIndex });
            }
        }
    }
}

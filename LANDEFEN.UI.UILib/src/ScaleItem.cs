using System;
using System.Drawing;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib
{
    ///<summary>
    /// The scale item used in the scale dialog
    ///</summary>
    internal class ScaleItem : ICommonComboBoxItem,IEquatable<ScaleItem>
    {
        //*** instance members     
        private LANDEFEN.CoreApi.SceneGraph.ViewportScale mScale;
        //*** constructors
        ///<summary>
        /// Constructs a new scale item for the specified viewport scale
        ///</summary>
        public ScaleItem(float scale)
        {
            // The float is wrapped in a ViewportScale so that ToString and Text use its UIValue
            // formatting.
            mScale = new ViewportScale(scale);
        }

        ///<summary>
        /// Constructs a new scale item for the specified viewport scale
        ///</summary>
        public ScaleItem(float scale, AUnitsConverter unitsOverride)
        {
            mScale = new ViewportScale(scale, unitsOverride);
        }
        ///<summary>
        /// Returns the scale this viewport item represents as a float.
        ///</summary>
        public float Scale
        {
            get { return mScale.Scale; }
        }

        ///<summary>
        /// Overrides ToString
        ///</summary>
        ///<returns></returns>
        public override string ToString()
        {
            return mScale.UIValue;
        }

        #region ICommonComboListItem Members

        /// <summary>
        /// Scale items carry no image, and both the Image and Text setters discard assignments,
        /// because the text always comes from the scale.
        /// </summary>
        Image ICommonComboBoxItem.Image
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        string ICommonComboBoxItem.Text
        {
            get { return mScale.UIValue; }
            set
            {
            }
        }

        #endregion

        #region IEquatable<ScaleItem> Members

        /// <summary>
        /// Equality compares display strings, so two scales that format to the same UIValue count
        /// as equal. Passing a null other throws.
        /// </summary>
        public bool Equals(ScaleItem other)
        {
            return other.ToString() == ToString();
        }

        #endregion
    }
}

/*
 * Pairs an anchor point with an AnchorDirection in a mutable value type; because it is a struct,
 * changing a property on a copy leaves the original unchanged.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System.Drawing;
    
    public struct FlyoutPanelAnchorStyle
    {
        private Point mAnchorPoint;
        private AnchorDirection mDirection;

        public FlyoutPanelAnchorStyle(Point point, AnchorDirection direction)
        {
            mAnchorPoint = point;
            mDirection = direction;
        }

        public Point AnchorPoint
        {
            get
            {
                return this.mAnchorPoint;
            }
            set
            {
                this.mAnchorPoint = value;
            }
        }

        public AnchorDirection AnchorDirection
        {
            get
            {
                return this.mDirection;
            }
            set
            {
                this.mDirection = value;
            }
        }
    }
}

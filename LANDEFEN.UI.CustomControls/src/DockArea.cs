using System;
using System.Collections.Generic;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Tracks a set of rectangles and tests whether a point falls inside any of them. An empty set
    /// contains no point.
    /// </summary>
    public class DockArea
    {
        private List<Rectangle> mAreas = new List<Rectangle>();

        public void AddArea(Rectangle rectArea)
        {
            mAreas.Add(rectArea);
        }

        public void RemoveArea(Rectangle rectArea)
        {
            // Rectangles compare by value, so this removes the first equal rectangle. If there is
            // no equal rectangle, nothing is removed.
            mAreas.Remove(rectArea);
        }

        public bool Contains(Point point)
        {
            foreach (Rectangle rect in mAreas)
            {
                if (rect.Contains(point))
                    return true;
            }

            return false;
        }
    }
}

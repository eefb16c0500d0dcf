/*
 * Chooses, from a set of paper sizes, the one that a content size fits best. BestFitPaperSize
 * copies the candidate sizes and stores the content size in the static msCanvasSize. It then sorts
 * with PaperSizeComparer, which reads that field, turns every size to portrait with AdjustSize,
 * and ranks papers by CalculateDeltaRatio and by how much of the paper the scaled content covers.
 * The best paper sorts last and is returned as it was given, not rotated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LANDEFEN.UI.UILib
{
    ///<summary>
    /// Picks the paper size that best fits a given content size.
    ///</summary>
    public class BestFitPaper
    {
        /// <summary>
        /// Content size shared with PaperSizeComparer, which has no other way to see it. It must be
        /// set before each sort and is shared by all instances.
        /// </summary>
        public static SizeF msCanvasSize;

        public BestFitPaper()
        {
        }

        ///<summary>
        /// Returns how much the content has to be scaled to fit on the paper, minus one.
        /// Content that already fits gives 0.
        ///</summary>
        public double CalculateDeltaRatio(SizeF contentSize, SizeF paperSize)
        {
            double maxRatio;
            // A ratio above 1 means the content is larger than the paper on that side. Example:
            // content 20 x 10 on paper 10 x 10 gives ratios 2 and 1, so maxRatio is 2 and the
            // result is 1/2 - 1 = -0.5, meaning the content must shrink to half. The result is 0
            // when the content fits and lies between -1 and 0 otherwise.
            double widthRatio = contentSize.Width / paperSize.Width;
            double heightRatio = contentSize.Height / paperSize.Height;

            if (widthRatio <= 1d && heightRatio <= 1d)
            {
                maxRatio = 1d;
            }
            else
            {
                maxRatio = widthRatio > heightRatio ? widthRatio : heightRatio;
            }

            return 1d / maxRatio - 1d;
        }

        ///<summary>
        /// Returns the size in portrait orientation.
        ///</summary>
        public SizeF AdjustSize(SizeF size)
        {
            // SizeF is a struct passed by value, so the swap here changes only the returned copy,
            // never the caller's size.
            if (size.Width > size.Height)
            {
                float width = size.Width;
                size.Width = size.Height;
                size.Height = width;
            }

            return size;
        }

        ///<summary>
        /// Returns the paper size that fits the content best, or SizeF.Empty when no paper sizes are given.
        ///</summary>
        public SizeF BestFitPaperSize(SizeF contentSize, IEnumerable<SizeF> paperSizes)
        {
            List<SizeF> sizes = new List<SizeF>();
            foreach (SizeF paperSize in paperSizes)
            {
                sizes.Add(paperSize);
            }

            if (sizes.Count == 0)
            {
                return SizeF.Empty;
            }

            msCanvasSize = contentSize;
            // The sort is ascending by fit, so the best paper ends up last.
            sizes.Sort(new PaperSizeComparer());

            return sizes[sizes.Count - 1];
        }

        private class PaperSizeComparer : Comparer<SizeF>
        {
            public override int Compare(SizeF paperSize1, SizeF paperSize2)
            {
                int result;
                BestFitPaper fitter = new BestFitPaper();
                SizeF canvasSize = BestFitPaper.msCanvasSize;

                canvasSize = fitter.AdjustSize(canvasSize);
                paperSize1 = fitter.AdjustSize(paperSize1);
                paperSize2 = fitter.AdjustSize(paperSize2);

                double delta1 = fitter.CalculateDeltaRatio(canvasSize, paperSize1);
                double delta2 = fitter.CalculateDeltaRatio(canvasSize, paperSize2);

                // Coverage is the content area after scaling by delta + 1, divided by the paper
                // area; for content that fits, the factor is 1.
                double coverage1 = canvasSize.Height * canvasSize.Width * (delta1 + 1d) * (delta1 + 1d) / (paperSize1.Width * paperSize1.Height);
                double coverage2 = canvasSize.Height * canvasSize.Width * (delta2 + 1d) * (delta2 + 1d) / (paperSize2.Width * paperSize2.Height);

                // Sizes are compared after being turned to portrait, so 11 x 8.5 and 8.5 x 11
                // count as equal. A paper the content fits on (delta 0) ranks above one it doesn't
                // fit on. Among fitting papers the higher coverage wins: for content 8 x 10, the
                // 8.5 x 11 paper (coverage about 0.86) beats 11 x 17 (about 0.43). Among papers
                // that need shrinking, the larger delta, meaning less shrinking, wins.
                if (paperSize1 == paperSize2)
                {
                    result = 0;
                }
                else if (delta1.Equals(0d))
                {
                    if (delta2.Equals(0d))
                    {
                        result = coverage1 > coverage2 ? 1 : -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
                else if (delta2.Equals(0d))
                {
                    result = -1;
                }
                else if (delta1 > delta2)
                {
                    result = 1;
                }
                else if (delta1 < delta2)
                {
                    result = -1;
                }
                else
                {
                    result = coverage1 > coverage2 ? 1 : -1;
                }

                return result;
            }
        }
    }
}

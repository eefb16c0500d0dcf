/*
 * Exposes a settable float performance improvement value paired with a change event.
 */
using System;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    public interface IPerformanceImprovement
    {
        float PerformanceImprovement { get; set; }

        event EventHandler PerformanceImprovementChanged;
    }	
}

/*
 * Three small enums naming an alignment direction, a unit system and a layout operation.
 */
namespace LANDEFEN.UI.UILib
{
    public enum AlignType
    {
        Horizontal, Vertical
    }

    public enum UnitType
    {
        Inch, Metric
    }

    public enum LayoutType
    {
        Align, Distribute
    }
}

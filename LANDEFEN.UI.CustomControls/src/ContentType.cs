/*
 * Kinds of palette content. None is the third member, not the zero value.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum ContentType
    {
        Palette,
        Toolbar,
        None,
        Material
    }
}

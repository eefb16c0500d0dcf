/*
 * States of a search box's query, visible only inside this assembly.
 */
namespace LANDEFEN.UI.CustomControls
{
    enum SearchBoxState
    {
        SearchNothing,
        SearchAll,
        SearchSometing
    }
}

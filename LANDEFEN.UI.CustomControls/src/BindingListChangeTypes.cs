namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Kind of change a binding list reports.
    /// </summary>
    public enum BindingListChangeTypes
    {
        Appended,// Added one or more to the a and the end
        Inserted,// insert one or more into a's a position, including first to last
        Removed,//remove one or more 
        /// <summary>
        /// Updated, Sorted and Replaced have no note; Moved reports From and To.
        /// </summary>
        Updated,
        Moved,// move 1
        Swaped,//swap 2
        Sorted,
        Replaced// replace the different collection all at once.
    }
}

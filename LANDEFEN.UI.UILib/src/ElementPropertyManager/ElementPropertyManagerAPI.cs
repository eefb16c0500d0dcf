using System;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
    #region ElementPropertyValue enumeration
    /// <summary>
    /// The two sentinels are negative, so a real property value of -1 or -2 would read as Null or
    /// Varies.
    /// </summary>
    public enum ElementPropertyValue
    {
        //   Any value can represent an ElementProperty, and also the Null and Varies
        //   On/Off toggles generally use _null for off, every number else for on
        //   Varies also is used to represent not implemented features and fc's that return bogus values

        Null = -1,    //   EPV.Null is auto-cast to an elementProperty of 'Null'
		Varies = -2   //   EPV.Varies is auto-cast to an elementProperty of 'Varies'
	}
    #endregion

    /// <summary>
    /// This enum is used to represnet each type of entities in a selection set that user can indicate 
    /// or select.
    /// </summary>
    [Flags]
    public enum SelectionTypes
    {
		/// <summary>
		/// Each Contains flag is its own bit, so one selection can report several kinds at once;
		/// NoEntity is the empty set.
		/// </summary>
		NoEntity = 0,
		ContainsByLayerStylelEntity = 0x1,
		ContainsStyleOverrideEntities = 0x2,
		ContainsText = 0x4,
		ContainsImageEntity = 0x8,
		ContainsNoneImageBlock = 0x10,
		ContainsImageBlock = 0x20,
	}
}

/*
 * Internal enum of the color library books on offer, where each member carries a Description
 * attribute holding its human-readable title.
 */
using System.ComponentModel;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or reordering members
    /// changes their numbers.
    /// </summary>
    internal enum ColorLibraryBook
    {
        [Description("Pantone Color Bridge CMYK EC")]
        Pantone_Color_Bridge_CMYK_EC,
        [Description("Pantone Color Bridge CMYK PC")]
        Pantone_Color_Bridge_CMYK_PC,
        [Description("Pantone Color Bridge Uncoated")]
        Pantone_Color_Bridge_Uncoated,
        [Description("Pantone Metallics coated")]
        Pantone_Metallics_coated,
        /// <summary>
        /// The identifier cannot contain the ampersand and period of the title, so the member name
        /// alone does not give the display text.
        /// </summary>
        [Description("Pantone Paints & Int.")]
        Pantone_Paints__Int,
        [Description("Pantone Pastels coated")]
        Pantone_Pastels_coated,
        [Description("Pantone Pastels uncoated")]
        Pantone_Pastels_uncoated,
        [Description("Pantone Process coated")]
        Pantone_Process_coated,
        [Description("Pantone Process coated - EURO")]
        Pantone_Process_coated_EURO,
        [Description("Pantone Process uncoated")]
        Pantone_Process_uncoated,
        [Description("Pantone Process uncoated - EURO")]
        Pantone_Process_uncoated_EURO,
        [Description("Pantone Solid Colors coated")]
        Pantone_Solid_Colors_coated,
        [Description("Pantone Solid Colors matte")]
        Pantone_Solid_Colors_matte,
        [Description("Pantone Solid Colors uncoated")]
        Pantone_Solid_Colors_uncoated,
        [Description("RAL CLASSIC")]
        RAL_CLASSIC,
        [Description("RAL DESIGN")]
        RAL_DESIGN,
    }
}

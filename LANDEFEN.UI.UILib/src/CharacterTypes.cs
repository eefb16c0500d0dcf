/*
 * Three-way classification of a character as blank, invalid or valid.
 */
namespace LANDEFEN.UI.UILib
{
    public enum CharacterTypes
    {
        Blank,
        Invalid,
        Valid
    }
}

/*
 * Store for defaults keyed by category and type, with or without an ID; GetDefault takes a
 * fallback value. It also exposes shared UI settings: the info-button default, the top-level form,
 * the default UI font, and UI fonts by size and style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI;

namespace LANDEFEN.UI.CustomControls
{
    public interface ICustomControlsDefaultsManager
    {
        object GetDefault(String category, Type key, string id, object defaultValue);
        void SetDefault(String category, Type key, String ID, object value);
        bool HasDefault(String category, Type key);
        bool HasDefault(String category, Type key, String ID);
        void RemoveDefault(String category, Type key);
        void RemoveDefault(String category, Type key,string ID);


        bool ShowInfoButtonDefault { get; }
        Form TopLevelForm { get; }
        Font DefaultUIFont { get; }
        Font GetUIFont(float size, FontStyle style);
    }
}

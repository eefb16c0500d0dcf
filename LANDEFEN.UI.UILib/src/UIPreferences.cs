/*
 * Global UI preferences stored under the ID that UIManager.Preferences reads. Each setter stores
 * its value and then calls Invalidate with the property name. The attributes describe how each
 * setting appears in the UI, and the two bool settings are also stored in defaults.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Summary description for UIPreferences.
	/// </summary>
	public class UIPreferences : GlobalPreferences
	{
		bool mUseSocketButtons;
		bool mUseWindowsColors;
		float mZoomFactor;

		public UIPreferences(bool live) : base(live)
		{
		  this.ID = "Preferences.Core.UI";
		  this.CategoryID = "Category.Preferences.UI";
		  // Both the display name and the description come from the same string-table key.
		  this.UIName = StringTable.GetString("UIPrefs");
		  this.Description = StringTable.GetString("UIPrefs");		
		  this.Public = true;
		}

		[BoolPropertyAttribute(UIName="Resource.UI.UILib.SocketButtons",StoreInDefaults=true)]
		public bool UseSocketButtons
		{
			get { return mUseSocketButtons; }
			set { mUseSocketButtons=value; Invalidate("UseSocketButtons"); }
		}

		[BoolPropertyAttribute(UIName="Resource.UI.UILib.UseWindowsColors",StoreInDefaults=true,RequiresRestart=true)]
		public bool UseWindowsColors
		{
			get { return mUseWindowsColors; }
			set 
			{ 
				mUseWindowsColors=value;
				// Only a live instance pushes the colour choice into UIColorManager; the attribute
				// marks this setting as needing a restart.
				if (Live)
				{
				    UIColorManager.UseWindowsColors=value;
                }
                Invalidate("UseWindowsColors"); 
			}
		}

		[FloatPropertyAttribute(
			 UIName="Resource.UI.UILib.ZoomFactor",
			 MinValue=-20,MaxValue=20,
				 Increment=1,DecimalPlaces=2)]
		public float ZoomFactor
		{
			get { return mZoomFactor; }
			// Clamped to the range -20 to 20, which matches the attribute's limits; for example 35
			// becomes 20 and -25 becomes -20.
			set { mZoomFactor=Math.Max(-20,Math.Min(20,value)); Invalidate("ZoomFactor"); }
		}
	}
}

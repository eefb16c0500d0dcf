namespace LANDEFEN.UI.CustomControls.Wizard
{
	/// <summary>
	/// Tooltip for wizardstep
	/// </summary>
	public class TipInfo
	{
        /// <summary>
        /// Text shown in the step tooltip.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
		/// Wizardstep tooltip
		/// </summary>
        public TipInfo(string tip)
        {
            // Stored as given, so a null tip leaves Text null.
            this.Text = tip;
        }
                
	}
}

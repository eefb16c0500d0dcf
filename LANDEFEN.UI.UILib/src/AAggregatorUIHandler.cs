using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Abstract class for creating aggregator UI object.
    /// </summary>
    public abstract class AAggregatorUIHandler
    {
        /// <summary>
        /// Get the unique ID for this aggregator UI handler.
        /// </summary>
        public abstract string ID { get; }

        /// <summary>
        /// Get the preferences files used for this handler.
        /// </summary>
        public abstract string[] PreferencesIDs { get; }
        /// <summary>
        /// Get the help topic ID.
        /// </summary>
        public abstract string HelpTopicID { get; }
        /// <summary>
        /// Localizable UI name.
        /// </summary>
        public abstract string UIName { get; }
        /// <summary>
        /// To specify the priority of the UI.
        /// </summary>
        public abstract int UIPriority { get; }

        /// <summary>
        /// Implement to create UI object.
        /// </summary>
        /// <param name="aggr">The aggregator object to which the UI is required to create.</param>
        /// <returns>UI object</returns>
        public abstract Control GenerateUI(BaseAggregator aggr);
    }
}

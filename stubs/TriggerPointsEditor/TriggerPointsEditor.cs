// Plain stand-in for the Chromatix tool's assembly TriggerPointsEditor, which the host ships and this
// module cannot have: WPF controls that keep what they are given and no more.
using System.Windows.Controls;

namespace ChromatixCommon
{
    /// <summary>
    /// Shows the trigger points of a parameter, with a button for each
    /// </summary>
    public class TriggerPointsEditor : UserControl
    {
        /// <summary>
        /// Handler of a trigger point's button
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="p">Trigger parameter</param>
        public delegate void ParameterEventHandler(object sender, Parameter p);

        /// <summary>
        /// Raised when the user clicks a trigger point's button
        /// </summary>
        public event ParameterEventHandler ButtonClicked;

        /// <summary>
        /// The parameter whose trigger points are shown
        /// </summary>
        public Parameter Parameter { get; set; }

        /// <summary>
        /// Whether the trigger points can be tuned
        /// </summary>
        public bool IsTuningMode { get; set; }
    }

    /// <summary>
    /// Shows parameter trees
    /// </summary>
    public class ParameterTreeDataGrid : UserControl
    {
        /// <summary>
        /// The parameters shown
        /// </summary>
        public Parameter[] Parameters { get; set; }
    }
}

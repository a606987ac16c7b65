// Plain stand-in for the Chromatix tool's assembly SigmaLUTRNR, another module's window that the host
// ships and this module cannot have: an empty window.
using System.Windows;
using ChromatixCommon;
using ChromatixFramework;

namespace SigmaLUTRNR
{
    /// <summary>
    /// The RNR sigma LUT window
    /// </summary>
    public class SigmaLUTRNRView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SigmaLUTRNRView(SensorData sensorData, bool isModal, Parameter radii, uint radiiCount, ISPBlockModule module,
            Parameter trigger, bool isTuningMode)
        {
        }
    }
}

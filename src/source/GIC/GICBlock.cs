using System.Windows;
using ChromatixCommon;
using ChromatixFramework;

namespace GIC
{
    /// <summary>
    /// Index of each view in the ViewInfo array that the module gives the framework
    /// </summary>
    public enum Views
    {
        /// <summary>
        /// Must equal the view's position in the ViewInfo array built in the GICBlock constructor;
        /// OnGetView compares the requested index against it.
        /// </summary>
        GICView = 0
    }

    /// <summary>
    /// This class holds all module-specific information.  It is also forms the bridge between the
    /// module and the framework.
    /// </summary>
    public class GICBlock : ISPBlockModule
    {

        /// <summary>
        /// The constructor passes the module's name, display name and description back to the framework via the
        /// Setup method, along with the other items including platform IDs, a link to the data model, and the names
        /// of the user control for the View.
        /// </summary>
        public GICBlock()
        {
            string name = "GIC";
            string displayName = "GIC";
            string description = "Green Imbalance Correction";
            ChromatixModel model = new GICModel();
            string symbol = "GIC";
            ViewType viewType = ViewType.ParameterEditor;
            string uri = "GIC";
            // Only one view is registered, so index 0 (Views.GICView) is the only index OnGetView
            // answers with a view.
            ViewInfo[] views = new ViewInfo[]
            {
                new ViewInfo(symbol,symbol,viewType,null,true,false,uri,true)
            };

            // Input and core model formats are both Bayer; hardware dynamic enable and switching
            // are off while tuning-side dynamic switching is on.
            Setup(
                ModuleType.MODULE_TYPE_PIXEL,                               // Module type
                displayName,                                                // Display name
                name,                                                       // Core name
                ISPBlockID.ISP_BLOCK_THREEA_STATS_EXPORT_CHANNELGAINCORR,   // Block ID
                ISPBlockFunction.ISP_BLOCK_FUNCTION_FOR_CHANNEL_GAIN_COMP,  // Block function
                ImageDataFormat.Bayer,                                      // input format
                ImageDataFormat.Bayer,                                      // What we always want the core model data to be
                false,                                                      // HW supports dynamic enable
                false,                                                      // HW supports dynamic switching
                true,                                                       // Tuning supports dynamic switching
                model,                                                      // Data model
                views,                                                      // Views
                description                                                 // Description
            );
            // Both 14 bits per pixel, matching the Bayer14PLAIN16_LE format the view asks for when
            // it loads an image.
            this.InputBpp = 14;
            this.OutputBpp = 14;
        }

        /// <summary>
        /// Use this method to instantiate any objects that you want to be around for the lifetime of the module.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Use this method to instantiate whatever User Control you wish to display for the index you are
        /// supplied. The index is just a way of distinguishing between multiple entries in the Views array
        /// of ViewInfo items that you specified in the constructor.
        /// </summary>
        /// <param name="index">The index of the view being requested</param>
        /// <returns>ChromatixView: The Chromatix View object, that can contain an accelerator table and menus</returns>
        public override ChromatixView OnGetView(int index)
        {
            GICView gicView = null;
            // Any other index returns null.
            if (index == (int)Views.GICView)
            {
                // The callback mask is assigned, not combined, so creating the view replaces any
                // earlier mask with the TPUpdate bit alone.
                gicView = new GICView();
                //  Send Mask
                CallbackMask = (uint)ChromatixModule.CallbackBits.TPUpdate;
            }
            return gicView;
        }
    }
}

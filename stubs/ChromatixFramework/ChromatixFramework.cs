// Plain stand-in for the Chromatix tool's assembly ChromatixFramework, which the host ships and this
// module cannot have: only the members that GIC calls, with the plainest behaviour that lets it run.
// The services are interfaces that the host implements and hands to the view.
using ChromatixCommon;

namespace ChromatixFramework
{
    /// <summary>
    /// A module that the host loads
    /// </summary>
    public interface IChromatixModule
    {
    }

    /// <summary>
    /// Module types
    /// </summary>
    public enum ModuleType
    {
        MODULE_TYPE_PIXEL
    }

    /// <summary>
    /// ISP block IDs
    /// </summary>
    public enum ISPBlockID
    {
        ISP_BLOCK_THREEA_STATS_EXPORT_CHANNELGAINCORR
    }

    /// <summary>
    /// ISP block functions
    /// </summary>
    public enum ISPBlockFunction
    {
        ISP_BLOCK_FUNCTION_FOR_CHANNEL_GAIN_COMP
    }

    /// <summary>
    /// View types
    /// </summary>
    public enum ViewType
    {
        ParameterEditor
    }

    /// <summary>
    /// Describes one view of a module
    /// </summary>
    public class ViewInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewInfo(string name, string displayName, ViewType type, object icon, bool isDefault, bool isFloating, string uri, bool isVisible)
        {
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Name of the view
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Type of the view
        /// </summary>
        public ViewType Type { get; }
    }

    /// <summary>
    /// Base of the modules
    /// </summary>
    public class ChromatixModule : IChromatixModule
    {
        /// <summary>
        /// Host callbacks a module asks for
        /// </summary>
        public enum CallbackBits
        {
            TPUpdate = 1
        }

        /// <summary>
        /// The callbacks the module asks for
        /// </summary>
        public uint CallbackMask { get; set; }
    }

    /// <summary>
    /// Base of the ISP block modules
    /// </summary>
    public class ISPBlockModule : ChromatixModule
    {
        /// <summary>
        /// Keeps what the module tells about itself and joins its model to it
        /// </summary>
        protected void Setup(ModuleType type, string displayName, string name, ISPBlockID blockID, ISPBlockFunction blockFunction,
            ImageDataFormat inputFormat, ImageDataFormat coreFormat, bool hwDynamicEnable, bool hwDynamicSwitching,
            bool tuningDynamicSwitching, ChromatixModel model, ViewInfo[] views, string description)
        {
            Type = type;
            DisplayName = displayName;
            Name = name;
            BlockID = blockID;
            BlockFunction = blockFunction;
            InputFormat = inputFormat;
            CoreFormat = coreFormat;
            Model = model;
            ViewInfos = views;
            Description = description;
            model.Module = this;
        }

        /// <summary>
        /// Module type
        /// </summary>
        public ModuleType Type { get; private set; }

        /// <summary>
        /// Display name
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Core name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Block ID
        /// </summary>
        public ISPBlockID BlockID { get; private set; }

        /// <summary>
        /// Block function
        /// </summary>
        public ISPBlockFunction BlockFunction { get; private set; }

        /// <summary>
        /// Input format
        /// </summary>
        public ImageDataFormat InputFormat { get; private set; }

        /// <summary>
        /// Core model data format
        /// </summary>
        public ImageDataFormat CoreFormat { get; private set; }

        /// <summary>
        /// Data model
        /// </summary>
        public ChromatixModel Model { get; private set; }

        /// <summary>
        /// Views
        /// </summary>
        public ViewInfo[] ViewInfos { get; private set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Input bit depth
        /// </summary>
        public ushort InputBpp { get; set; }

        /// <summary>
        /// Output bit depth
        /// </summary>
        public ushort OutputBpp { get; set; }

        /// <summary>
        /// The module's chromatix parameters, handed in by the host
        /// </summary>
        public Parameter ModuleParameter { get; set; }

        /// <summary>
        /// Called once by the host
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Gets the view of an index
        /// </summary>
        public virtual ChromatixView OnGetView(int index)
        {
            return null;
        }

        /// <summary>
        /// Major version of the chromatix data; the stand-in has none
        /// </summary>
        public ushort GetMajorVersion()
        {
            return 0;
        }

        /// <summary>
        /// Minor version of the chromatix data; the stand-in has none
        /// </summary>
        public ushort GetMinorVersion()
        {
            return 0;
        }

        /// <summary>
        /// Patch version of the chromatix data; the stand-in has none
        /// </summary>
        public ushort GetPatchVersion()
        {
            return 0;
        }

        /// <summary>
        /// Stands in for the ISP simulator: returns a copy of the input image
        /// </summary>
        public ChromatixImage SetupAndRunSimulation(ChromatixImage image, Parameter trigger, bool reserved)
        {
            ChromatixImageData d = image.First;
            return new ChromatixImage(new ChromatixImageData
            {
                Ch0Data = (ushort[])d.Ch0Data.Clone(),
                ChannelCropWidth = d.ChannelCropWidth,
                ChannelCropHeight = d.ChannelCropHeight,
                BPP = d.BPP,
                Macbeth = d.Macbeth,
                SensorData = d.SensorData
            });
        }
    }

    /// <summary>
    /// Base of the module models
    /// </summary>
    public class ChromatixModel
    {
        /// <summary>
        /// The module of the model
        /// </summary>
        public IChromatixModule Module { get; internal set; }
    }

    /// <summary>
    /// The host's session
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Sensor data of the session
        /// </summary>
        SensorData SensorData { get; }
    }

    /// <summary>
    /// The host's ISP
    /// </summary>
    public interface IISPService
    {
        /// <summary>
        /// Asks the user for an image and loads it
        /// </summary>
        ChromatixImage loadImage(IChromatixModule module, ImageFileFormat fileFormat, ImageType type, Parameter trigger,
            bool showDialog, bool setMarkers, bool keepFormat, ImageDataFormat format);
    }

    /// <summary>
    /// The host's services that a view is given
    /// </summary>
    public interface IChromatixService
    {
        /// <summary>
        /// The ISP
        /// </summary>
        IISPService ISP { get; }

        /// <summary>
        /// The session
        /// </summary>
        ISessionService Session { get; }

        /// <summary>
        /// Shows an image
        /// </summary>
        void ShowImage(IChromatixModule module, ChromatixImage image, ImageMarkerType marker, bool refresh);
    }

    /// <summary>
    /// Base of the module views
    /// </summary>
    public class ChromatixView
#if !WITHOUT_WPF
        : System.Windows.Controls.UserControl
#endif
    {
        /// <summary>
        /// The module's model
        /// </summary>
        public ChromatixModel Model { get; set; }

        /// <summary>
        /// The module
        /// </summary>
        public IChromatixModule Module { get; set; }

        /// <summary>
        /// The host's services
        /// </summary>
        public IChromatixService Service { get; set; }

        /// <summary>
        /// Called by the host once the view is given its model, module and services
        /// </summary>
        public virtual void OnCreate()
        {
        }

        /// <summary>
        /// Called by the host when the session changes
        /// </summary>
        public virtual void OnSessionChanged(ISessionService session)
        {
        }
    }
}

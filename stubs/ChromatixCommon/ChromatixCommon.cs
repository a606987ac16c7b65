// Plain stand-in for the Chromatix tool's assembly ChromatixCommon, which the host ships and this
// module cannot have: only the members that GIC calls, with the plainest behaviour that lets it run.
using System.Collections.Generic;
using System.Windows;

namespace ChromatixCommon
{
    /// <summary>
    /// A node of the chromatix parameter tree: a name, its children and its values
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Name of the node
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Child nodes
        /// </summary>
        public List<Parameter> Children { get; } = new List<Parameter>();

        /// <summary>
        /// Values of the node
        /// </summary>
        public float[] Values { get; set; }

        /// <summary>
        /// Core parameter of a module parameter
        /// </summary>
        public Parameter CoreParameter { get; set; }

        /// <summary>
        /// Reserve parameter of a module parameter
        /// </summary>
        public Parameter ReserveParameter { get; set; }
    }

    /// <summary>
    /// Bayer mosaic order, first row then second row
    /// </summary>
    public enum BayerPattern
    {
        Bayer_BGGR,
        Bayer_GBRG,
        Bayer_GRBG,
        Bayer_RGGB
    }

    /// <summary>
    /// Image data formats
    /// </summary>
    public enum ImageDataFormat
    {
        Bayer,
        Bayer14PLAIN16_LE
    }

    /// <summary>
    /// Image file formats
    /// </summary>
    public enum ImageFileFormat
    {
        QrawDates
    }

    /// <summary>
    /// Image types
    /// </summary>
    public enum ImageType
    {
        Macbeth
    }

    /// <summary>
    /// Image marker types
    /// </summary>
    public enum ImageMarkerType
    {
        Macbeth
    }

    /// <summary>
    /// Sensor data of an image or a session
    /// </summary>
    public class SensorData
    {
        /// <summary>
        /// Bayer pattern of the sensor
        /// </summary>
        public BayerPattern Pattern { get; set; }

        /// <summary>
        /// Bit depth of the sensor
        /// </summary>
        public ushort BPP { get; set; }
    }

    /// <summary>
    /// One unit of image data: a Bayer mosaic and its Macbeth chart patches
    /// </summary>
    public class ChromatixImageData
    {
        /// <summary>
        /// Bayer mosaic, row-major
        /// </summary>
        public ushort[] Ch0Data { get; set; }

        /// <summary>
        /// Width of the mosaic
        /// </summary>
        public uint ChannelCropWidth { get; set; }

        /// <summary>
        /// Height of the mosaic
        /// </summary>
        public uint ChannelCropHeight { get; set; }

        /// <summary>
        /// Bit depth of the data
        /// </summary>
        public ushort BPP { get; set; }

        /// <summary>
        /// The chart's 24 patches, row-major 4 x 6, in the mosaic's coordinates
        /// </summary>
        public Rect[] Macbeth { get; set; }

        /// <summary>
        /// The chart's patches in the channel crop, the same as Macbeth as there is no crop
        /// </summary>
        public Rect[] ChannelMacbeth
        {
            get { return Macbeth; }
        }

        /// <summary>
        /// Sensor data of the image
        /// </summary>
        public SensorData SensorData { get; set; }
    }

    /// <summary>
    /// An image loaded by the host
    /// </summary>
    public class ChromatixImage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="first">The image data</param>
        public ChromatixImage(ChromatixImageData first)
        {
            First = first;
        }

        /// <summary>
        /// The first image data unit
        /// </summary>
        public ChromatixImageData First { get; }

        /// <summary>
        /// Gets the first image data unit
        /// </summary>
        /// <returns>The first image data unit</returns>
        public ChromatixImageData GetFirstChromatixImageData()
        {
            return First;
        }

        /// <summary>
        /// Shifts the data to a new bit depth and records it
        /// </summary>
        /// <param name="bpp">The new bit depth</param>
        /// <returns>true when done</returns>
        public bool ConvertToBPP(ushort bpp)
        {
            ushort[] data = First.Ch0Data;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)(bpp > First.BPP ? data[i] << (bpp - First.BPP) : data[i] >> (First.BPP - bpp));
            }
            First.BPP = bpp;
            return true;
        }
    }
}

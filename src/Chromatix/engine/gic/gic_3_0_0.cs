using ChromatixCommon;

namespace gic_3_0_0
{
    /// <summary>
    /// A GIC3.0 trigger region, over its chromatix parameter
    /// </summary>
    public class gic30_rgn_dataTypeClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">The region's parameter</param>
        public gic30_rgn_dataTypeClass(Parameter p)
        {
            Parameter = p;
            noise_std_lut_tab = new noise_std_lut_tabTypeClass(p.Children.Find(c => c.Name == "noise_std_lut_tab"));
        }

        /// <summary>
        /// The region's parameter
        /// </summary>
        public Parameter Parameter { get; }

        /// <summary>
        /// The noise std LUT table
        /// </summary>
        public noise_std_lut_tabTypeClass noise_std_lut_tab { get; }
    }

    /// <summary>
    /// The GIC3.0 noise std LUT table
    /// </summary>
    public class noise_std_lut_tabTypeClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">The table's parameter</param>
        public noise_std_lut_tabTypeClass(Parameter p)
        {
            noise_std_lut = new float_arrayTypeClass(p.Children.Find(c => c.Name == "noise_std_lut"));
        }

        /// <summary>
        /// The noise std LUT, 65 entries
        /// </summary>
        public float_arrayTypeClass noise_std_lut { get; }
    }

    /// <summary>
    /// The GIC3.0 reserve parameters
    /// </summary>
    public class chromatix_gic30_reserveTypeClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reserve">The reserve parameter</param>
        public chromatix_gic30_reserveTypeClass(Parameter reserve)
        {
            radial_anchor_tab = new radial_anchor_tabTypeClass(reserve.Children.Find(c => c.Name == "radial_anchor_tab"));
        }

        /// <summary>
        /// The radial anchor table
        /// </summary>
        public radial_anchor_tabTypeClass radial_anchor_tab { get; }
    }

    /// <summary>
    /// The GIC3.0 radial anchor table
    /// </summary>
    public class radial_anchor_tabTypeClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">The table's parameter</param>
        public radial_anchor_tabTypeClass(Parameter p)
        {
            radial_anchor = new float_arrayTypeClass(p.Children.Find(c => c.Name == "radial_anchor"));
        }

        /// <summary>
        /// The radial anchors
        /// </summary>
        public float_arrayTypeClass radial_anchor { get; }
    }

    /// <summary>
    /// An array of floats that reads and writes the values of its chromatix parameter
    /// </summary>
    public class float_arrayTypeClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">The array's parameter</param>
        public float_arrayTypeClass(Parameter p)
        {
            Parameter = p;
        }

        /// <summary>
        /// The array's parameter
        /// </summary>
        public Parameter Parameter { get; }

        /// <summary>
        /// Number of entries
        /// </summary>
        public uint Count
        {
            get { return (uint)Parameter.Values.Length; }
        }

        /// <summary>
        /// An entry, read and written in the parameter
        /// </summary>
        /// <param name="i">Index</param>
        public float this[int i]
        {
            get { return Parameter.Values[i]; }
            set { Parameter.Values[i] = value; }
        }
    }
}

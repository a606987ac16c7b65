using System;

namespace GIC
{
    /// <summary>
    /// A GIC3.0 specific implementation
    /// </summary>
    class GIC300 : GICImageData
    {
        /*! \brief GIC3.0 register.
        */
        gic_3_0_0.gic30_rgn_dataTypeClass m_rgn;

        /// <summary>
        /// Holds the radial anchors that GetRadii and GetRadiiCount read.
        /// </summary>
        gic_3_0_0.chromatix_gic30_reserveTypeClass m_reserve;

        /// <summary>
        /// Constructor, sets the image bit depth to 12
        /// </summary>
        /// <param name="p">The input GIC parameter</param>
        /// <param name="reserve">The input GIC reserve parameter</param>
        public GIC300(ChromatixCommon.Parameter p, ChromatixCommon.Parameter reserve)
        {
            // Create GIC parameters, and copy values
            m_rgn = new gic_3_0_0.gic30_rgn_dataTypeClass(p);
            m_reserve = new gic_3_0_0.chromatix_gic30_reserveTypeClass(reserve);
            m_bpp = 12;
        }

        /// <summary>
        /// Gets a copy of the noise profile
        /// </summary>
        /// <returns>copy of noise profile</returns>
        public override float[] GetNoiseProfile()
        {
            // A fresh array is returned so callers can change it without touching the stored LUT;
            // an empty table gives an empty array.
            float[] noiseProfileCopy = new float[m_rgn.noise_std_lut_tab.noise_std_lut.Count];
            for(int i = 0; i < m_rgn.noise_std_lut_tab.noise_std_lut.Count; i++)
            {
                noiseProfileCopy[i] = m_rgn.noise_std_lut_tab.noise_std_lut[i];
            }
            return noiseProfileCopy;

        }

        /// <summary>
        /// Calculates the noise profile and inserts it in the chromatix
        /// </summary>
        /// <returns>Calculation succeeded</returns>
        public override bool CalculateNoiseProfile()
        {
            float[] noiseProfile;
            // When the base calculation fails, the stored LUT is left untouched and false is
            // returned.
            if (BaseCalculateNoiseProfile(out noiseProfile))
            {
                for (int i = 0; i < noiseProfile.Length; i++)
                {
                    // The table is written by index and never resized, so the computed profile
                    // must not be longer than the existing noise LUT, and any entries past its
                    // length keep their old values.
                    m_rgn.noise_std_lut_tab.noise_std_lut[i] = noiseProfile[i];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the noise profile parameter
        /// </summary>
        /// <returns>The noise profile parameter</returns>
        public override ChromatixCommon.Parameter GetNoiseProfileParameter()
        {
            return m_rgn.noise_std_lut_tab.noise_std_lut.Parameter;
        }

        /// <summary>
        /// Gets the GIC3.0 parameter
        /// </summary>
        /// <returns>The parameter</returns>
        public override ChromatixCommon.Parameter GetParameter()
        {
            return m_rgn.Parameter;
        }

        /// <summary>
        /// Gets the guide radii
        /// </summary>
        /// <returns>A radii parameter</returns>
        public override ChromatixCommon.Parameter GetRadii()
        {
            return m_reserve.radial_anchor_tab.radial_anchor.Parameter;
        }

        /// <summary>
        /// Gets the guide radii count
        /// </summary>
        /// <returns>count</returns>
        public override UInt32 GetRadiiCount()
        {
            return m_reserve.radial_anchor_tab.radial_anchor.Count;
        }
    }
}

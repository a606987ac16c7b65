/*
 * Abstract per-trigger store for the Macbeth chart image that a GIC noise profile is derived from.
 * Subclasses supply the profile, parameter and radii accessors. GICModel builds a GIC300 for each
 * selected trigger and sets Image on it. BaseCalculateNoiseProfile converts that image to m_bpp
 * and passes the first image data unit's Ch0 samples, Bayer order and Macbeth rectangles to the
 * native NoiseProfileCPP routine, which fills m_Noise_Variance. It then returns the square roots
 * of every second variance entry and puts the image's original bit depth back before each normal
 * return.
 */
using System;

namespace GIC
{
    public abstract class GICImageData
    {
        //! @brief R/Gr/B/Gb noise variance for each light source
        //! @addtogroup RNR_TUNING_PARAM
        //! @{
        protected uint[] m_Noise_Variance = new uint[129];
        //! @}

        //! @brief Image for Noise profile calculation
        //! @addtogroup RNR_TUNING_PARAM
        //! @{
        protected ChromatixCommon.ChromatixImage m_Image = null;
        //! @}

        //! @brief Image for Noise profile calculation for low light gain
        //! @addtogroup RNR_TUNING_PARAM
        //! @{
        protected ChromatixCommon.ChromatixImage m_ImageBrightForLowLightGain = null;
        //! @}

        /// <summary>
        /// Image bpp for noise profile calculation
        /// </summary>
        protected ushort m_bpp = 12;

        /// <summary>
        /// Returns the noise profile
        /// </summary>
        /// <returns></returns>
        public abstract float[] GetNoiseProfile();

        public abstract bool CalculateNoiseProfile();
        public abstract ChromatixCommon.Parameter GetNoiseProfileParameter();
        public abstract ChromatixCommon.Parameter GetParameter();
        public abstract ChromatixCommon.Parameter GetRadii();
        public abstract uint GetRadiiCount();


        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public GICImageData()
        {
        }

        #endregion

        #region To implement Noise Standard deviation calculation routines in parameter manager

        /// <summary>
        /// Returns true only when the native routine succeeds; every false return leaves noiseSTD
        /// as 65 zeros. An exception inside the try is rethrown to the caller.
        /// </summary>
        public bool BaseCalculateNoiseProfile(out float[] noiseSTD)
        {
            noiseSTD = new float[65];

            if (m_Image == null)
            {
                return false;
            }

            // Saved so each exit can convert back, because the conversion to m_bpp (12 by default)
            // changes the same image object that the view later hands to the simulation.
            int old_Bpp = m_Image.First.BPP;

            try
            {
                // Change the image bit width to the one that is expected
                // by the image libraries
                if (m_Image.ConvertToBPP(m_bpp))
                {
                    //Get the first image data unit
                    ChromatixCommon.ChromatixImageData imagedataunit = m_Image.GetFirstChromatixImageData();

                    if (imagedataunit == null)
                    {
                        m_Image.ConvertToBPP((ushort)old_Bpp);
                        return false;
                    }

                    System.Windows.Rect[] MacbethRectangle = imagedataunit.Macbeth;


                    if (MacbethRectangle == null)
                    {
                        m_Image.ConvertToBPP((ushort)old_Bpp);
                        return false;
                    }

                    // Maps the sensor's Bayer order onto the native enum one to one. Any other
                    // pattern restores the bit depth and fails, so the Bayer_BGGR initial value
                    // only serves definite assignment.
                    NoiseProfileCPP.BAYER_FORMAT mosaic = NoiseProfileCPP.BAYER_FORMAT.Bayer_BGGR;
                    ChromatixCommon.BayerPattern mosaic_info = imagedataunit.SensorData.Pattern;
                    switch (mosaic_info)
                    {
                        case ChromatixCommon.BayerPattern.Bayer_BGGR:
                            mosaic = NoiseProfileCPP.BAYER_FORMAT.Bayer_BGGR;
                            break;
                        case ChromatixCommon.BayerPattern.Bayer_GBRG:
                            mosaic = NoiseProfileCPP.BAYER_FORMAT.Bayer_GBRG;
                            break;
                        case ChromatixCommon.BayerPattern.Bayer_GRBG:
                            mosaic = NoiseProfileCPP.BAYER_FORMAT.Bayer_GRBG;
                            break;
                        case ChromatixCommon.BayerPattern.Bayer_RGGB:
                            mosaic = NoiseProfileCPP.BAYER_FORMAT.Bayer_RGGB;
                            break;
                        default:
                            m_Image.ConvertToBPP((ushort)old_Bpp);
                            return false;
                    }

                    // The native call takes System.Drawing rectangles, so each WPF Rect is
                    // truncated to ints, e.g. X 10.7 and Width 40.2 become 10 and 40.
                    System.Drawing.Rectangle[] MacbethRectangleTmp =
                        new System.Drawing.Rectangle[MacbethRectangle.Length];
                    for (int i = 0; i < MacbethRectangle.Length; i++)
                    {
                        MacbethRectangleTmp[i] =
                            new System.Drawing.Rectangle((int)MacbethRectangle[i].X, (int)MacbethRectangle[i].Y, (int)MacbethRectangle[i].Width,
                                (int)MacbethRectangle[i].Height);
                    }
                    // Ch0Data goes in with the channel crop dimensions, and the 129-entry
                    // m_Noise_Variance field is passed by ref for the native routine to write its
                    // results into.
                    if (NoiseProfileCPP.NoiseProfileCPP.CalculateNoiseProfile(imagedataunit.Ch0Data, (int)imagedataunit.ChannelCropWidth,
                                                            (int)imagedataunit.ChannelCropHeight, mosaic, MacbethRectangleTmp, ref m_Noise_Variance))
                    {
                        int j = 0;
                        // Reads indices 0, 2, ..., 128, which is 65 of the 129 variances and
                        // exactly fills noiseSTD; a variance of 16 becomes a standard deviation of
                        // 4.0.
                        for (int i = 0; i < m_Noise_Variance.Length; i += 2)
                        {
                            noiseSTD[j++] = (float)Math.Sqrt((float)m_Noise_Variance[i]);
                        }

                        m_Image.ConvertToBPP((ushort)old_Bpp);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Reached when ConvertToBPP reports failure or the native calculation returns false.
            m_Image.ConvertToBPP((ushort)old_Bpp);
            return false;

        }


        #endregion

        #region Image Data Member

        /// <summary>
        /// GICModel.SetImage writes here, and the view reads it back as the simulation input.
        /// </summary>
        public ChromatixCommon.ChromatixImage Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        public ChromatixCommon.ChromatixImage ImageBrightForLowLightGain
        {
            get { return m_ImageBrightForLowLightGain; }
            set { m_ImageBrightForLowLightGain = value; }
        }

        #endregion

    }
}

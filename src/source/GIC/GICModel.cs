/*
 * Holds GIC tuning state for the view: the module's core and reserve parameters, the selected
 * trigger parameter, and a GICImageData object rebuilt whenever a non-null trigger is chosen. The
 * view must call Init before reading CoreParameter, and a trigger must be selected before SetImage
 * or the noise profile calculation can act on image data. CalculateMeanAndStdDevWithWB is a
 * standalone static routine. It derives white-balance gains from patch 21 of a 24-patch Macbeth
 * chart, applies them, and reports per-patch R, Gr, Gb and B means and sample standard deviations
 * on an 8-bit scale, which the view compares before and after simulation.
 */
using System;
using ChromatixCommon;
using ChromatixFramework;
using System.Windows;
using System.Windows.Controls;

namespace GIC
{
    /// <summary>
    /// GIC module model
    /// </summary>
    public class GICModel : ChromatixModel
    {
        #region Data Member

        /// <summary>
        /// Replaced by SetCurrentTriggerParameter and null until a non-null trigger is selected;
        /// while null, CalculateNoiseProfileForImage returns false.
        /// </summary>
        private GICImageData m_GICImageData = null;

        /// <summary>
        /// Copied from the module parameter by Init; the view binds the trigger points editor to
        /// it.
        /// </summary>
        private Parameter m_CoreParameter = null;

        /// <summary>
        /// Copied by Init and passed to every GIC300 built for a trigger; it stays null if Init
        /// found no module parameter.
        /// </summary>
        private Parameter m_ReserveParameter = null;

        private Parameter m_SelectedTriggerParameter = null;

        /// <summary>
        /// Version numbers filled by Init; they keep the constructor's 0 when the module has no
        /// module parameter.
        /// </summary>
        private ushort m_Major;
        private ushort m_Minor;
        private ushort m_Patch;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor, initializes data members
        /// </summary>
        public GICModel()
        {
            m_Major = 0;
            m_Minor = 0;
            m_Patch = 0;
        }

        #endregion

        #region Init Routines

        /// <summary>
        /// This method is using to initialize parante model.
        /// </summary>
        public void Init()
        {
            // Module is expected to be the GICBlock that created this model; the view calls Init
            // on every Load, so the parameters are re-read after each session change.
            GICBlock mod = Module as GICBlock;

            //  Get the module level parameter
            Parameter param = mod.ModuleParameter;
            // With no module parameter the versions and both parameter fields keep whatever values
            // they held before.
            if (param != null)
            {
                m_Major = mod.GetMajorVersion();
                m_Minor = mod.GetMinorVersion();
                m_Patch = mod.GetPatchVersion();

                m_CoreParameter = param.CoreParameter;
                m_ReserveParameter = param.ReserveParameter;
            }
        }

        #endregion

        #region Data Members

        /// <summary>
        /// The view reaches the noise profile parameter, the image, the radii and the parameter
        /// tree through this object.
        /// </summary>
        public GICImageData GICImageData
        {
            get { return m_GICImageData; }
            set { m_GICImageData = value; }
        }

        public Parameter CoreParameter
        {
            get { return m_CoreParameter; }
            set { m_CoreParameter = value; }
        }

        /// <summary>
        /// Read-only here; only SetCurrentTriggerParameter changes it.
        /// </summary>
        public Parameter SelectedTriggerParameter
        {
            get { return m_SelectedTriggerParameter; }
        }

        #endregion

        #region Trigger Methods

        /// <summary>
        /// Trigger point is selected in tigger editor, perform backup control in model
        /// </summary>
        /// <param name="p"></param>
        public void SetCurrentTriggerParameter(Parameter p)
        {
            m_SelectedTriggerParameter = p;
            if (p != null)
            {
                // Each selection builds a fresh GIC300 from the trigger and reserve parameters, so
                // an image set with SetImage for an earlier trigger is not carried into it by this
                // code. A null p clears the selection but leaves the previous image data in place.
                m_GICImageData = new GIC300(p, m_ReserveParameter);
            }
        }

        #endregion

        /// <summary>
        /// Returns false on a null image, a missing image data unit, missing ChannelMacbeth
        /// rectangles, or any exception, such as fewer than 24 rectangles making the indexing below
        /// throw. mean and stdDev are allocated before the try, so on failure the caller gets
        /// all-zero 24x4 arrays; rows are patch numbers and columns are R, Gr, Gb, B.
        /// </summary>
        public static bool CalculateMeanAndStdDevWithWB(ChromatixCommon.ChromatixImage image, out double[,] mean, out double[,] stdDev)
        {
            // The chart is treated as 4 rows of 6 patches, patch k sitting in row k / 6 and column
            // k % 6.
            int numColors = 4;
            int numPatches = 24;
            int numPatchPerColor = numPatches / numColors;

            mean = new double[numPatches, numColors];
            stdDev = new double[numPatches, numColors];

            try
            {
                // Patch 21 is the only one sampled to derive the gains: 21 / 6 = 3 selects the
                // last row and 21 % 6 = 3 its fourth column.
                ushort patch = 21;
                if (image == null)
                {
                    return false;
                }

                ChromatixCommon.ChromatixImageData imagedataunit = image.GetFirstChromatixImageData();

                if (imagedataunit == null)
                {
                    return false;
                }

                // This routine reads ChannelMacbeth, while the native noise profile path in
                // GICImageData reads Macbeth.
                System.Windows.Rect[] MacbethRectangle = imagedataunit.ChannelMacbeth;

                if (MacbethRectangle == null)
                {
                    return false;
                }

                // The window size comes from rectangle 0 and is reused for every patch, so each
                // sampled window is hSquare rows by wSquare columns.
                int wSquare = (int)Math.Abs(MacbethRectangle[0].Left - MacbethRectangle[0].Right);
                int hSquare = (int)Math.Abs(MacbethRectangle[0].Top - MacbethRectangle[0].Bottom);

                // w is the row stride used to index Ch0Data as i * w + j.
                int w = (int)imagedataunit.ChannelCropWidth;
                int h = (int)imagedataunit.ChannelCropHeight;

                int[] xTopLeft = new int[4];
                int[] yTopLeft = new int[4];
                int[] xBotRight = new int[4];
                int[] yBotRight = new int[4];


                // Only the X and Y of the first and last rectangle in each row are read; the
                // patches between are placed by even spacing, not by their own rectangles.
                xTopLeft[0] = (int)MacbethRectangle[0].X;
                yTopLeft[0] = (int)MacbethRectangle[0].Y;

                xTopLeft[1] = (int)MacbethRectangle[6].X;
                yTopLeft[1] = (int)MacbethRectangle[6].Y;

                xTopLeft[2] = (int)MacbethRectangle[12].X;
                yTopLeft[2] = (int)MacbethRectangle[12].Y;

                xTopLeft[3] = (int)MacbethRectangle[18].X;
                yTopLeft[3] = (int)MacbethRectangle[18].Y;

                xBotRight[0] = (int)MacbethRectangle[5].X;
                yBotRight[0] = (int)MacbethRectangle[5].Y;

                xBotRight[1] = (int)MacbethRectangle[11].X;
                yBotRight[1] = (int)MacbethRectangle[11].Y;

                xBotRight[2] = (int)MacbethRectangle[17].X;
                yBotRight[2] = (int)MacbethRectangle[17].Y;

                xBotRight[3] = (int)MacbethRectangle[23].X;
                yBotRight[3] = (int)MacbethRectangle[23].Y;

                // For patch 21 with rectangle 18 at X 100 and rectangle 23 at X 600, stepX = (600
                // - 100) / 5 = 100 and x = 100 + 100 * 3 = 400; integer division drops any
                // remainder.
                int stepX = (xBotRight[patch / numPatchPerColor] - xTopLeft[patch / numPatchPerColor]) / (numPatchPerColor - 1);
                int stepY = (yBotRight[patch / numPatchPerColor] - yTopLeft[patch / numPatchPerColor]) / (numPatchPerColor - 1);

                int x = (xTopLeft[patch / numPatchPerColor] + stepX * (patch % numPatchPerColor));
                int y = (yTopLeft[patch / numPatchPerColor] + stepY * (patch % numPatchPerColor));

                double ravg = 0.0;
                double bavg = 0.0;
                double gravg = 0.0;
                double gbavg = 0.0;
                double tempravg = 0.0;
                double tempbavg = 0.0;
                double tempgravg = 0.0;
                double tempgbavg = 0.0;

                ulong pixGb = 0; ulong pixB = 0; ulong pixR = 0; ulong pixGr = 0;


                // Moves the window down one row when y - hSquare is positive and odd, so its start
                // row has the same parity as hSquare. C# remainder gives -1 for a negative odd
                // difference, which is left alone. The step back by 2 is taken when the shifted y
                // exceeds w.
                if ((y - hSquare) % 2 == 1)
                {
                    y += 1;
                    if (y > w)
                    {
                        y -= 2;
                    }
                }

                if ((x - wSquare) % 2 == 1)
                {
                    x += 1;
                    if (x > h)
                    {
                        x -= 2;
                    }
                }

                // Samples are shifted down for the 255 clamps below: by 6 bits when the sensor
                // data is 14-bit (16383 >> 6 = 255), otherwise by 4.
                int depthConvert = 4;
                if (imagedataunit.SensorData.BPP == 14)
                {
                    depthConvert = 6;
                }

                // A pattern outside the four handled cases adds nothing to any sum, leaving every
                // count at 0.
                ChromatixCommon.BayerPattern pat = imagedataunit.SensorData.Pattern;


                // First pass sums raw values per color and skips any flat index past the end of
                // Ch0Data; no gains are applied yet.
                for (int i = y; i < y + hSquare; i++)
                {
                    for (int j = x; j < x + wSquare; j++)
                    {
                        if (i * w + j < imagedataunit.Ch0Data.Length)
                        {
                            int value = imagedataunit.Ch0Data[i * w + j] >> depthConvert;

                            // Color follows row and column parity: even/even is the first color in
                            // the pattern name, even row odd column the second, odd row even
                            // column the third, odd/odd the fourth. For GRBG and GBRG the
                            // even/even green is counted as Gr and the odd/odd green as Gb.
                            if (j % 2 == 0 && i % 2 == 0)
                            {
                                // pixel is r
                                switch (pat)
                                {
                                    case BayerPattern.Bayer_RGGB:
                                        ravg += value;
                                        pixR++;
                                        break;
                                    case BayerPattern.Bayer_BGGR:
                                        bavg += value;
                                        pixB++;
                                        break;
                                    case BayerPattern.Bayer_GRBG:
                                    case BayerPattern.Bayer_GBRG:
                                        gravg += value;
                                        pixGr++;
                                        break;
                                    default:
                                        break;
                                }


                            }
                            else if (j % 2 == 1 && i % 2 == 0)
                            {
                                // pixel is gr
                                switch (pat)
                                {
                                    case BayerPattern.Bayer_RGGB:
                                    case BayerPattern.Bayer_BGGR:
                                        gravg += value;
                                        pixGr++;
                                        break;
                                    case BayerPattern.Bayer_GBRG:
                                        bavg += value;
                                        pixB++;
                                        break;
                                    case BayerPattern.Bayer_GRBG:
                                        ravg += value;
                                        pixR++;
                                        break;
                                    default:
                                        break;
                                }

                            }
                            else if (j % 2 == 0 && i % 2 == 1)
                            {
                                //pixel is gb
                                switch (pat)
                                {
                                    case BayerPattern.Bayer_RGGB:
                                    case BayerPattern.Bayer_BGGR:
                                        gbavg += value;
                                        pixGb++;
                                        break;
                                    case BayerPattern.Bayer_GBRG:
                                        ravg += value;
                                        pixR++;
                                        break;
                                    case BayerPattern.Bayer_GRBG:
                                        bavg += value;
                                        pixB++;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (j % 2 == 1 && i % 2 == 1)
                            {
                                switch (pat)
                                {
                                    case BayerPattern.Bayer_RGGB:
                                        bavg += value;
                                        pixB++;
                                        break;
                                    case BayerPattern.Bayer_BGGR:
                                        ravg += value;
                                        pixR++;
                                        break;
                                    case BayerPattern.Bayer_GRBG:
                                    case BayerPattern.Bayer_GBRG:
                                        gbavg += value;
                                        pixGb++;
                                        break;
                                    default:
                                        break;
                                }
                                // pixel is b
                            }
                        }
                    }
                }


                //calc white balance params
                tempravg = (ravg) / pixR;
                // Counts are ulong and converted to double for these divisions, so a color with no
                // counted pixels yields NaN or infinity rather than throwing.
                tempbavg = (bavg) / pixB;
                tempgravg = (gravg) / pixGr;
                tempgbavg = (gbavg) / pixGb;


                // Red and blue are scaled to the mean of the two greens while green keeps gain 1.
                // Example: green means 100 and 120 with a red mean of 55 give rgain = 110 / 55 =
                // 2.0. A zero channel mean falls back to gain 1.
                double rgain = 0.0, ggain = 0.0, bgain = 0.0;



                if (tempravg == 0)
                {
                    rgain = 1;
                }
                else
                {
                    rgain = ((tempgravg + tempgbavg) / 2.0) / tempravg;
                }

                ggain = 1.0;

                if (tempbavg == 0)
                {
                    bgain = 1;
                }
                else
                {
                    bgain = ((tempgravg + tempgbavg) / 2.0) / tempbavg;
                }



                // Second stage visits all 24 patches row by row, recomputing the spacing for each
                // row and placing each window as was done for patch 21.
                for (int patchindex = 0; patchindex < numColors; ++patchindex)
                {
                    stepX = (xBotRight[patchindex] - xTopLeft[patchindex]) / (numPatchPerColor - 1);
                    stepY = (yBotRight[patchindex] - yTopLeft[patchindex]) / (numPatchPerColor - 1);

                    for (int colorrun = 0; colorrun < numPatchPerColor; ++colorrun)
                    {

                        x = xTopLeft[patchindex] + stepX * colorrun;
                        y = yTopLeft[patchindex] + stepY * colorrun;


                        // Sums and counts restart for each patch, and each patch origin gets the
                        // same parity shift as above.
                        ravg = 0;
                        bavg = 0;
                        gravg = 0;
                        gbavg = 0;


                        pixGr = 0;
                        pixGb = 0;
                        pixB = 0;
                        pixR = 0;

                        if ((y - hSquare) % 2 == 1)
                        {
                            y += 1;
                            if (y > w)
                            {
                                y -= 2;
                            }
                        }

                        if ((x - wSquare) % 2 == 1)
                        {
                            x += 1;
                            if (x > h)
                            {
                                x -= 2;
                            }
                        }

                        for (int i = y; i < y + hSquare; i++)
                        {
                            for (int j = x; j < x + wSquare; j++)
                            {
                                if (i * w + j < imagedataunit.Ch0Data.Length)
                                {
                                    int value = imagedataunit.Ch0Data[i * w + j] >> depthConvert;

                                    if (j % 2 == 0 && i % 2 == 0)
                                    {
                                        // pixel is r
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                                // Each gained sample is clamped at 255, so a value
                                                // of 200 with rgain 2.0 contributes 255, not 400.
                                                ravg += value * rgain > 255 ? 255 : value * rgain;
                                                pixR++;
                                                break;
                                            case BayerPattern.Bayer_BGGR:
                                                bavg += value * bgain > 255 ? 255 : value * bgain;
                                                pixB++;
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                            case BayerPattern.Bayer_GBRG:
                                                gravg += value * ggain > 255 ? 255 : value * ggain;
                                                pixGr++;
                                                break;
                                            default:
                                                break;
                                        }


                                    }
                                    else if (j % 2 == 1 && i % 2 == 0)
                                    {
                                        // pixel is gr
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                            case BayerPattern.Bayer_BGGR:
                                                gravg += value * ggain > 255 ? 255 : value * ggain;
                                                pixGr++;
                                                break;
                                            case BayerPattern.Bayer_GBRG:
                                                bavg += value * bgain > 255 ? 255 : value * bgain;
                                                pixB++;
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                                ravg += value * rgain > 255 ? 255 : value * rgain;
                                                pixR++;
                                                break;
                                            default:
                                                break;
                                        }

                                    }
                                    else if (j % 2 == 0 && i % 2 == 1)
                                    {
                                        //pixel is gb
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                            case BayerPattern.Bayer_BGGR:
                                                gbavg += value * ggain > 255 ? 255 : value * ggain;
                                                pixGb++;
                                                break;
                                            case BayerPattern.Bayer_GBRG:
                                                ravg += value * rgain > 255 ? 255 : value * rgain;
                                                pixR++;
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                                bavg += value * bgain > 255 ? 255 : value * bgain;
                                                pixB++;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else if (j % 2 == 1 && i % 2 == 1)
                                    {
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                                bavg += value * bgain > 255 ? 255 : value * bgain;
                                                pixB++;
                                                break;
                                            case BayerPattern.Bayer_BGGR:
                                                ravg += value * rgain > 255 ? 255 : value * rgain;
                                                pixR++;
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                            case BayerPattern.Bayer_GBRG:
                                                gbavg += value * ggain > 255 ? 255 : value * ggain;
                                                pixGb++;
                                                break;
                                            default:
                                                break;
                                        }

                                        // pixel is b
                                    }
                                }
                            }
                        }


                        //calc channel means
                        tempravg = (ravg) / pixR;
                        // These are means of the gained, clamped samples; a zero count again gives
                        // NaN.
                        tempbavg = (bavg) / pixB;
                        tempgravg = (gravg) / pixGr;
                        tempgbavg = (gbavg) / pixGb;

                        // Third pass walks the same window, recomputes each gained, clamped sample
                        // and accumulates its squared distance from its color's mean.
                        double sumR = 0, sumB = 0, sumGr = 0, sumGb = 0;

                        for (int i = y; i < y + hSquare; i++)
                        {
                            for (int j = x; j < x + wSquare; j++)
                            {
                                // Negative coordinates are moved to row or column 0 before
                                // indexing, and only in this pass.
                                if (i < 0) i = 0;
                                if (j < 0) j = 0;
                                if (i * w + j < imagedataunit.Ch0Data.Length)
                                {
                                    double value = imagedataunit.Ch0Data[i * w + j] >> depthConvert;

                                    if (j % 2 == 0 && i % 2 == 0)
                                    {
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                                value = (value * rgain) > 255 ? 255 : value * rgain;
                                                sumR += (value - tempravg) * (value - tempravg);
                                                break;
                                            case BayerPattern.Bayer_BGGR:
                                                value = (value * bgain) > 255 ? 255 : value * bgain;
                                                sumB += (value - tempbavg) * (value - tempbavg);
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                            case BayerPattern.Bayer_GBRG:
                                                value = (value * ggain) > 255 ? 255 : value * ggain;
                                                sumGr += (value - tempgravg) * (value - tempgravg);
                                                break;
                                            default:
                                                break;
                                        }


                                    }
                                    else if (j % 2 == 1 && i % 2 == 0)
                                    {
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                            case BayerPattern.Bayer_BGGR:
                                                value = (value * ggain) > 255 ? 255 : value * ggain;
                                                sumGr += (value - tempgravg) * (value - tempgravg);
                                                break;
                                            case BayerPattern.Bayer_GBRG:
                                                value = (value * bgain) > 255 ? 255 : value * bgain;
                                                sumB += (value - tempbavg) * (value - tempbavg);
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                                value = (value * rgain) > 255 ? 255 : value * rgain;
                                                sumR += (value - tempravg) * (value - tempravg);
                                                break;
                                            default:
                                                break;
                                        }

                                    }
                                    else if (j % 2 == 0 && i % 2 == 1)
                                    {
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                            case BayerPattern.Bayer_BGGR:
                                                value = (value * ggain) > 255 ? 255 : value * ggain;
                                                sumGb += (value - tempgbavg) * (value - tempgbavg);
                                                break;
                                            case BayerPattern.Bayer_GBRG:
                                                value = (value * rgain) > 255 ? 255 : value * rgain;
                                                sumR += (value - tempravg) * (value - tempravg);
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                                value = (value * bgain) > 255 ? 255 : value * bgain;
                                                sumB += (value - tempbavg) * (value - tempbavg);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else if (j % 2 == 1 && i % 2 == 1)
                                    {
                                        switch (pat)
                                        {
                                            case BayerPattern.Bayer_RGGB:
                                                value = (value * bgain) > 255 ? 255 : value * bgain;
                                                sumB += (value - tempbavg) * (value - tempbavg);
                                                break;
                                            case BayerPattern.Bayer_BGGR:
                                                value = (value * rgain) > 255 ? 255 : value * rgain;
                                                sumR += (value - tempravg) * (value - tempravg);
                                                break;
                                            case BayerPattern.Bayer_GRBG:
                                            case BayerPattern.Bayer_GBRG:
                                                value = (value * ggain) > 255 ? 255 : value * ggain;
                                                sumGb += (value - tempgbavg) * (value - tempgbavg);

                                                break;
                                            default:
                                                break;
                                        }
                                        // pixel is b
                                    }
                                }
                            }
                        }


                        // Results go to row patchindex * 6 + colorrun, so row 3, column 3 lands at
                        // index 21.
                        mean[patchindex * numPatchPerColor + colorrun, 0] = tempravg;
                        mean[patchindex * numPatchPerColor + colorrun, 1] = tempgravg;
                        mean[patchindex * numPatchPerColor + colorrun, 2] = tempgbavg;
                        mean[patchindex * numPatchPerColor + colorrun, 3] = tempbavg;


                        // Sample standard deviation with n - 1 in the denominator; e.g. sumR 90
                        // over 10 red pixels gives sqrt(90 / 9) ≈ 3.16.
                        stdDev[patchindex * numPatchPerColor + colorrun, 0] = Math.Sqrt(sumR / (pixR - 1));
                        stdDev[patchindex * numPatchPerColor + colorrun, 1] = Math.Sqrt(sumGr / (pixGr - 1));
                        stdDev[patchindex * numPatchPerColor + colorrun, 2] = Math.Sqrt(sumGb / (pixGb - 1));
                        stdDev[patchindex * numPatchPerColor + colorrun, 3] = Math.Sqrt(sumB / (pixB - 1));

                    }
                }
                // Reaching here means all 24 patches were processed, even if some entries are NaN.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// False when no trigger has been selected yet; otherwise the GIC300 for that trigger does
        /// the calculation.
        /// </summary>
        public bool CalculateNoiseProfileForImage()
        {
            if (m_GICImageData == null)
            {
                return false;
            }
            return m_GICImageData.CalculateNoiseProfile();
        }

        /// <summary>
        /// Needs a selected trigger, because with m_GICImageData still null this assignment throws
        /// NullReferenceException.
        /// </summary>
        public void SetImage(ChromatixCommon.ChromatixImage image)
        {
            m_GICImageData.Image = image;
        }

    }
}

// Working replacement for the Chromatix tool's native library NoiseProfileCPP, which the maker ships and this
// module cannot have: it fits the noise of the green channels in a Macbeth chart's patches as a line of the level.
using System;
using System.Drawing;

namespace NoiseProfileCPP
{
    /// <summary>
    /// Bayer mosaic order, first row then second row
    /// </summary>
    public enum BAYER_FORMAT
    {
        Bayer_BGGR,
        Bayer_GBRG,
        Bayer_GRBG,
        Bayer_RGGB
    }

    /// <summary>
    /// Noise profile of a 12-bit Bayer image
    /// </summary>
    public static class NoiseProfileCPP
    {
        /// <summary>
        /// Fits variance = a * mean + b through the mean and variance of each patch's two green channels,
        /// and fills noiseVariance[k] with that line at level k * 32, never below 0
        /// </summary>
        /// <param name="data">Bayer mosaic, row-major, 12 bits</param>
        /// <param name="width">Width of the mosaic</param>
        /// <param name="height">Height of the mosaic</param>
        /// <param name="format">Bayer pattern</param>
        /// <param name="patches">The chart's patches, in the mosaic's coordinates</param>
        /// <param name="noiseVariance">Noise variance per level, filled in place</param>
        /// <returns>false when there is no data or the samples don't determine a line</returns>
        public static bool CalculateNoiseProfile(ushort[] data, int width, int height, BAYER_FORMAT format, Rectangle[] patches, ref uint[] noiseVariance)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }

            // Green stands where the row's and the column's parities differ in RGGB and BGGR, where they agree in GRBG and GBRG
            int greenParity = (format == BAYER_FORMAT.Bayer_RGGB || format == BAYER_FORMAT.Bayer_BGGR) ? 1 : 0;
            double n = 0, sumX = 0, sumY = 0, sumXX = 0, sumXY = 0;
            foreach (Rectangle patch in patches)
            {
                Rectangle r = Rectangle.Intersect(patch, new Rectangle(0, 0, width, height));
                for (int row = 0; row < 2; row++)
                {
                    int column = (row + greenParity) & 1;
                    double count = 0, sum = 0, sumSquares = 0;
                    for (int y = r.Top + ((r.Top ^ row) & 1); y < r.Bottom; y += 2)
                    {
                        for (int x = r.Left + ((r.Left ^ column) & 1); x < r.Right; x += 2)
                        {
                            double value = data[y * width + x];
                            count++;
                            sum += value;
                            sumSquares += value * value;
                        }
                    }
                    if (count > 0)
                    {
                        double mean = sum / count;
                        double variance = sumSquares / count - mean * mean;
                        n++;
                        sumX += mean;
                        sumY += variance;
                        sumXX += mean * mean;
                        sumXY += mean * variance;
                    }
                }
            }

            double det = n * sumXX - sumX * sumX;
            if (n < 2 || det <= 1e-12 * n * sumXX)
            {
                return false;
            }
            double a = (n * sumXY - sumX * sumY) / det;
            double b = (sumY - a * sumX) / n;
            for (int k = 0; k < noiseVariance.Length; k++)
            {
                noiseVariance[k] = (uint)Math.Round(Math.Max(0.0, a * k * 32 + b));
            }
            return true;
        }
    }
}

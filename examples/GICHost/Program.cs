// An example that plays the Chromatix tool, the host of the GIC module: it loads the module from its start,
// hands it its chromatix parameters, and makes the calls that the GIC view makes when the user selects
// a trigger point, loads a Macbeth chart image and presses Calculate.
using System;
using System.IO;
using System.Windows;
using ChromatixCommon;
using GIC;

namespace GICHost
{
    /// <summary>
    /// Plays the host of the GIC module
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Builds the module parameter that the host hands GIC: a core parameter with one trigger region,
        /// its 65-entry noise std LUT, and a reserve parameter with radial anchors
        /// </summary>
        /// <param name="lut">The noise std LUT's values</param>
        /// <returns>The module parameter</returns>
        public static Parameter MakeModuleParameter(float[] lut)
        {
            Parameter region = new Parameter
            {
                Name = "gic30_rgn_data",
                Children = { new Parameter { Name = "noise_std_lut_tab", Children = { new Parameter { Name = "noise_std_lut", Values = lut } } } }
            };
            Parameter reserve = new Parameter
            {
                Name = "chromatix_gic30_reserve",
                Children = { new Parameter { Name = "radial_anchor_tab", Children = { new Parameter { Name = "radial_anchor", Values = new float[] { 0.0f, 0.25f, 0.5f, 0.75f, 1.0f } } } } }
            };
            return new Parameter
            {
                Name = "chromatix_gic30",
                CoreParameter = new Parameter { Name = "chromatix_gic30_core", Children = { region } },
                ReserveParameter = reserve
            };
        }

        /// <summary>
        /// Makes the image that the host loads from a 14-bit Macbeth chart that fills it:
        /// 4 rows by 6 columns of patches, each patch the middle half of its cell
        /// </summary>
        /// <param name="data">Bayer mosaic, row-major, 14 bits</param>
        /// <param name="width">Width of the mosaic</param>
        /// <param name="height">Height of the mosaic</param>
        /// <param name="pattern">Bayer pattern</param>
        /// <returns>The image</returns>
        public static ChromatixImage MakeChartImage(ushort[] data, int width, int height, BayerPattern pattern)
        {
            Rect[] macbeth = new Rect[24];
            int cellWidth = width / 6;
            int cellHeight = height / 4;
            for (int i = 0; i < macbeth.Length; i++)
            {
                macbeth[i] = new Rect(i % 6 * cellWidth + cellWidth / 4, i / 6 * cellHeight + cellHeight / 4, cellWidth / 2, cellHeight / 2);
            }
            return new ChromatixImage(new ChromatixImageData
            {
                Ch0Data = data,
                ChannelCropWidth = (uint)width,
                ChannelCropHeight = (uint)height,
                BPP = 14,
                Macbeth = macbeth,
                SensorData = new SensorData { Pattern = pattern, BPP = 14 }
            });
        }

        /// <summary>
        /// GICHost raw width height pattern: calculates the noise profile of a 14-bit PLAIN16 little-endian
        /// Macbeth chart image, and prints it and the gray patches' deviations before and after the simulation
        /// </summary>
        /// <returns>0 when done, 1 when the calculation fails, 2 for a wrong argument</returns>
        public static int Main(string[] args)
        {
            int width = 0;
            int height = 0;
            BayerPattern pattern = BayerPattern.Bayer_RGGB;
            if (args.Length != 4 || !int.TryParse(args[1], out width) || !int.TryParse(args[2], out height)
                || !Enum.TryParse("Bayer_" + args[3], out pattern) || !File.Exists(args[0])
                || new FileInfo(args[0]).Length != 2L * width * height)
            {
                Console.WriteLine("usage: GICHost <raw file> <width> <height> <RGGB|GRBG|GBRG|BGGR>");
                return 2;
            }
            ushort[] data = new ushort[width * height];
            Buffer.BlockCopy(File.ReadAllBytes(args[0]), 0, data, 0, data.Length * 2);

            // The host: loads the module from its start and hands it its chromatix parameters
            GICBlock module = (GICBlock)new EntryPoint().GetModule();
            module.ModuleParameter = MakeModuleParameter(new float[65]);
            GICModel model = (GICModel)module.Model;

            // The view: Load, the trigger point's button, Load Image, Calculate
            model.Init();
            model.SetCurrentTriggerParameter(model.CoreParameter.Children[0]);
            ChromatixImage image = MakeChartImage(data, width, height, pattern);
            model.SetImage(image);
            if (!model.CalculateNoiseProfileForImage())
            {
                Console.WriteLine("fail");
                return 1;
            }
            ChromatixImage outputImage = module.SetupAndRunSimulation(model.GICImageData.Image, model.SelectedTriggerParameter, false);
            double[,] meanBefore;
            double[,] before;
            GICModel.CalculateMeanAndStdDevWithWB(image, out meanBefore, out before);
            double[,] meanAfter;
            double[,] after;
            GICModel.CalculateMeanAndStdDevWithWB(outputImage, out meanAfter, out after);

            Console.WriteLine("noise profile (std at levels 0, 64, ... 4096 of 12 bits):");
            Console.WriteLine(string.Join(" ", Array.ConvertAll(model.GICImageData.GetNoiseProfileParameter().Values, v => v.ToString("F2"))));
            Console.WriteLine("patch: R Gr Gb B deviation before -> after");
            for (int p = 18; p < 24; p++)
            {
                Console.WriteLine("{0}: {1:F3} {2:F3} {3:F3} {4:F3} -> {5:F3} {6:F3} {7:F3} {8:F3}", p, before[p, 0], before[p, 1], before[p, 2], before[p, 3],
                    after[p, 0], after[p, 1], after[p, 2], after[p, 3]);
            }
            return 0;
        }
    }
}

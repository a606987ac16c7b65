/*
 * Tests that drive the GIC module as the host and its view do. Each test builds its own module
 * through EntryPoint and gives it parameters from Program.MakeModuleParameter, so no state is
 * shared between tests. The calls then run in a fixed order: the model's Init,
 * SetCurrentTriggerParameter, SetImage and CalculateNoiseProfileForImage. MakeChart supplies a
 * repeatable 14-bit chart for the calculations and for the host example's raw file. The failure
 * test also asserts that a failed calculation leaves the image at 14 bits and the LUT as it was.
 */
using System;
using System.IO;
using System.Linq;
using ChromatixCommon;
using ChromatixFramework;
using GICHost;
using Xunit;

namespace GIC.Tests
{
    public class GICTests
    {
        /// <summary>
        /// 192 / 6 and 128 / 4 make each chart cell 32 x 32, which matches the "/ 32" in MakeChart
        /// and the cells that Program.MakeChartImage lays out.
        /// </summary>
        const int Width = 192;
        const int Height = 128;

        /// <summary>
        /// As the host: the module from its start, given its chromatix parameters (the LUT holds 0, 1, ... 64);
        /// as the view's Load: the model's Init
        /// </summary>
        static GICBlock LoadModule(out GICModel model)
        {
            GICBlock module = (GICBlock)new EntryPoint().GetModule();
            // The LUT holds its own index, so a value that survives a failed calculation can be
            // read back exactly; for example, entry 32 stays 32.
            module.ModuleParameter = Program.MakeModuleParameter(Enumerable.Range(0, 65).Select(i => (float)i).ToArray());
            model = (GICModel)module.Model;
            model.Init();
            return module;
        }

        static int Level(int patch)
        {
            // Runs from 1000 for patch 0 to 14800 for patch 23, which stays under the 14-bit limit
            // of 16383.
            return 1000 + 600 * patch;
        }

        /// <summary>
        /// A 14-bit chart, each of its 4 x 6 cells at its patch's level; with noise on the greens of GRBG and GBRG,
        /// of variance 0.12 * level + 64, that is 0.03 * level + 4 at 12 bits, from a fixed seed
        /// </summary>
        static ushort[] MakeChart(bool noise)
        {
            Random random = new Random(7);
            ushort[] data = new ushort[Width * Height];
            for (int i = 0; i < data.Length; i++)
            {
                int level = Level(i / Width / 32 * 6 + i % Width / 32);
                // This is a Box-Muller normal sample. 1 - NextDouble lies in (0, 1], so Log never
                // sees 0. Two draws are taken for every pixel even without noise, so both chart
                // variants follow the same random sequence.
                double z = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
                // Pixels where x + y is even are the greens of GRBG and GBRG, because green sits
                // at (0, 0) in both patterns.
                data[i] = (ushort)Math.Round(level + (noise && (i % Width + i / Width) % 2 == 0 ? z * Math.Sqrt(0.12 * level + 64) : 0));
            }
            return data;
        }

        [Fact]
        public void GetModuleRegistersTheGICBlockWithItsModel()
        {
            // Asserts that the entry point gives a GICBlock whose model points back to it, with 14
            // bits in and 14 bits out.
            GICBlock module = Assert.IsType<GICBlock>(new EntryPoint().GetModule());

            Assert.Same(module, Assert.IsType<GICModel>(module.Model).Module);
            Assert.Equal("GIC", module.Name);
            Assert.Equal(ISPBlockID.ISP_BLOCK_THREEA_STATS_EXPORT_CHANNELGAINCORR, module.BlockID);
            Assert.Single(module.ViewInfos);
            Assert.Equal(14, module.InputBpp);
            Assert.Equal(14, module.OutputBpp);
        }

        [Fact]
        public void SelectedTriggerGivesItsRegionLutAndTheReserveRadii()
        {
            GICModel model;
            GICBlock module = LoadModule(out model);
            Parameter region = module.ModuleParameter.CoreParameter.Children[0];
            Parameter lut = region.Children[0].Children[0];
            Parameter radii = module.ModuleParameter.ReserveParameter.Children[0].Children[0];
            Assert.Same(module.ModuleParameter.CoreParameter, model.CoreParameter);

            model.SetCurrentTriggerParameter(region);

            Assert.Same(region, model.GICImageData.GetParameter());
            Assert.Same(lut, model.GICImageData.GetNoiseProfileParameter());
            Assert.Equal(lut.Values, model.GICImageData.GetNoiseProfile());
            Assert.Same(radii, model.GICImageData.GetRadii());
            Assert.Equal(5u, model.GICImageData.GetRadiiCount());
        }

        [Fact]
        public void CalculateWritesTheNoiseProfileIntoTheChromatixLut()
        {
            GICModel model;
            GICBlock module = LoadModule(out model);
            Parameter region = module.ModuleParameter.CoreParameter.Children[0];
            model.SetCurrentTriggerParameter(region);
            ChromatixImage image = Program.MakeChartImage(MakeChart(true), Width, Height, BayerPattern.Bayer_GRBG);
            model.SetImage(image);

            Assert.True(model.CalculateNoiseProfileForImage());

            float[] lut = region.Children[0].Children[0].Values;
            for (int i = 1; i < lut.Length; i++)
            {
                Assert.True(lut[i] >= lut[i - 1]);
            }
            Assert.True(lut[64] > lut[0] + 5);
            // The host example prints the LUT as levels 64 apart, so entry 32 stands for 12-bit
            // level 2048. There the chart's variance is 0.03 * 2048 + 4 = 65.44, a deviation of
            // about 8.09, which lies inside this range.
            Assert.InRange(lut[32], 7.3f, 8.9f);
            Assert.Equal(14, image.First.BPP);
        }

        [Fact]
        public void CalculateFailsWithoutTriggerImageKnownPatternOrNoise()
        {
            GICModel model;
            LoadModule(out model);
            Assert.False(model.CalculateNoiseProfileForImage());

            model.SetCurrentTriggerParameter(model.CoreParameter.Children[0]);
            Assert.False(model.CalculateNoiseProfileForImage());

            // 99 matches no BayerPattern member, so the calculation must reject the pattern.
            ChromatixImage image = Program.MakeChartImage(MakeChart(true), Width, Height, (BayerPattern)99);
            model.SetImage(image);
            Assert.False(model.CalculateNoiseProfileForImage());
            Assert.Equal(14, image.First.BPP);

            image = Program.MakeChartImage(MakeChart(true), Width, Height, BayerPattern.Bayer_GRBG);
            image.First.Macbeth = null;
            model.SetImage(image);
            Assert.False(model.CalculateNoiseProfileForImage());
            Assert.Equal(14, image.First.BPP);

            // A flat image gives every patch the same mean and zero variance. NoiseProfileCPP's
            // determinant is then 0 and it returns false. The LUT keeps the value Init left, 32 at
            // entry 32.
            model.SetImage(Program.MakeChartImage(Enumerable.Repeat((ushort)8000, Width * Height).ToArray(), Width, Height, BayerPattern.Bayer_RGGB));
            Assert.False(model.CalculateNoiseProfileForImage());
            Assert.Equal(32f, model.GICImageData.GetNoiseProfile()[32]);
        }

        [Fact]
        public void MeanAndStdDevOfFlatPatchesAreTheirLevelsAndZero()
        {
            ChromatixImage image = Program.MakeChartImage(MakeChart(false), Width, Height, BayerPattern.Bayer_BGGR);
            double[,] mean;
            double[,] deviation;

            Assert.True(GICModel.CalculateMeanAndStdDevWithWB(image, out mean, out deviation));

            for (int p = 0; p < 24; p++)
            {
                for (int c = 0; c < 4; c++)
                {
                    // The mean is expected at the level shifted down 6 bits; for example, patch 0
                    // gives 1000 >> 6 = 15.
                    Assert.Equal(Level(p) >> 6, mean[p, c]);
                    Assert.Equal(0, deviation[p, c]);
                }
            }

            // the gray patches run past the last row, the first one from column 0
            for (int p = 18; p < 24; p++)
            {
                // Rect is a struct, but assigning through the array element changes the stored
                // patch. Y = 120 with a height of 16 runs the patch to 136, past the last row at
                // 127, while the part inside the image stays in row 3 of the cells.
                image.First.Macbeth[p].Y = Height - 8;
            }
            image.First.Macbeth[18].X = 0;
            Assert.True(GICModel.CalculateMeanAndStdDevWithWB(image, out mean, out deviation));
            Assert.Equal(Level(18) >> 6, mean[18, 1]);
            Assert.Equal(0, deviation[18, 1]);

            Assert.False(GICModel.CalculateMeanAndStdDevWithWB(null, out mean, out deviation));
            image.First.Macbeth = null;
            Assert.False(GICModel.CalculateMeanAndStdDevWithWB(image, out mean, out deviation));
        }

        [Fact]
        public void HostExampleCalculatesARawChartAndFailsAFlatOne()
        {
            string raw = Path.GetTempFileName();
            try
            {
                byte[] bytes = new byte[Width * Height * 2];
                Buffer.BlockCopy(MakeChart(true), 0, bytes, 0, bytes.Length);
                File.WriteAllBytes(raw, bytes);
                Assert.Equal(0, Program.Main(new[] { raw, Width.ToString(), Height.ToString(), "GBRG" }));
                // A height of 64 makes the expected size 2 * 192 * 64 bytes, which differs from
                // the file, so Main returns 2.
                Assert.Equal(2, Program.Main(new[] { raw, Width.ToString(), "64", "GBRG" }));

                // All-zero samples give a flat chart whose patches don't determine a line, so Main
                // returns 1.
                File.WriteAllBytes(raw, new byte[bytes.Length]);
                Assert.Equal(1, Program.Main(new[] { raw, Width.ToString(), Height.ToString(), "GBRG" }));
            }
            finally
            {
                File.Delete(raw);
            }
        }
    }
}

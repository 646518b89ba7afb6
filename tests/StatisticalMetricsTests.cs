/*
 * Tests StatisticalMetrics.Calculate on a synthetic opto signal. The EMF follows a four-sample
 * +,+,−,− modulation with noise, next to a fixed magnetic field and reference flow, with one
 * sample pushed far out. The theory runs with and without downsampling and with a later start
 * index, and checks output lengths, scaling, ratios, and that outliers are found around the
 * far-out sample. A second test shows that invalid input gives null for the result and for every
 * out array.
 */
using System;
using System.Drawing;
using System.Linq;
using Common;
using Common.Iperl;
using Xunit;

namespace Common.Tests
{
    public class StatisticalMetricsTests
    {
        private const int Count = 400;
        private const int FarOut = 200;

        private static OptoTelegramRaw[] MakeSignal()
        {
            // The EMF swings to 1000 ± 200 with noise from −50 to 50, and the fixed seed 7 makes
            // the data the same on every run.
            int[] modulation = { 1, 1, -1, -1 };
            var random = new Random(7);
            var data = new OptoTelegramRaw[Count];
            for (int i = 0; i < Count; i++)
            {
                data[i].EmfRaw = 1000 + 200 * modulation[i % 4] + random.Next(-50, 51);
                data[i].MagneticFieldRaw = 300;
                data[i].RefFlow = 50;
            }
            // One sample, at index FarOut, sits 20000 above the rest and must be reported as an
            // outlier.
            data[FarOut].EmfRaw += 20000;
            return data;
        }

        [Theory]
        [InlineData(false, 1, 0)]
        [InlineData(true, 4, 0)]
        [InlineData(false, 1, 100)]
        public void Calculate_FillsEveryOutputAndFindsTheSampleFarOut(bool downsample, int step, int start)
        {
            OptoTelegramRaw[] data = MakeSignal();
            float[] stat = StatisticalMetrics.Calculate(data, Count, start, Count - 1, downsample, out float[] offsetV, out float[] kOhmsR,
                out float[] kOhmsC, out float[] dutFlow, out float[] refFlow, out float[] flowRatio, out float[] magField,
                out float[] emfV, out PointF[] outliers, out PointF[] extendedOutliers);

            Assert.NotNull(stat);
            foreach (float[] array in new[] { offsetV, kOhmsR, kOhmsC, dutFlow, refFlow, flowRatio, magField })
                Assert.True(array.Length >= (Count - start - 3) / step);
            // emfV is not downsampled and keeps one value per sample from start on, for example
            // 400 − 100 = 300 when start is 100.
            Assert.Equal(Count - start, emfV.Length);
            // Raw EMF is scaled by 57e-9, and element 3 of emfV comes from sample start + 3.
            Assert.Equal(data[start + 3].EmfRaw * 57e-9f, emfV[3]);
            Assert.Equal(300f, magField[10], 3);
            for (int i = 0; i < flowRatio.Length; i++)
                Assert.Equal(dutFlow[i] / refFlow[i], flowRatio[i]);
            // stat[6] is the mean of kOhmsR.
            Assert.Equal(kOhmsR.Average(), stat[6], 9);
            // kOhmsR stays between 150 and 250 raw counts times 57e-9, around the 200-count
            // modulation amplitude.
            Assert.InRange(kOhmsR[10], 150 * 57e-9f, 250 * 57e-9f);

            // Position of the far-out sample in output coordinates is (200 − start) / step: 200
            // with start 0, 50 when downsampled, and 100 with start 100.
            int far = (FarOut - start) / step;
            Assert.Contains(outliers, p => Math.Abs(p.X - far) <= 1);
            Assert.DoesNotContain(outliers, p => Math.Abs(p.X - far) > 4);
            // Extended outliers reach exactly 30 positions on each side of the far sample, and
            // none lies more than 34 away.
            Assert.Contains(extendedOutliers, p => p.X == far - 30);
            Assert.Contains(extendedOutliers, p => p.X == far + 30);
            Assert.DoesNotContain(extendedOutliers, p => Math.Abs(p.X - far) > 34);
        }

        [Fact]
        public void Calculate_BadInput_GivesNullEverywhere()
        {
            OptoTelegramRaw[] data = MakeSignal();
            // Three bad inputs: null data, a short range ending at 103, and an end equal to Count,
            // one past the last sample.
            foreach (var args in new[] { new { Data = (OptoTelegramRaw[])null, End = 300 }, new { Data = data, End = 103 }, new { Data = data, End = Count } })
            {
                float[] stat = StatisticalMetrics.Calculate(args.Data, Count, 0, args.End, true, out float[] offsetV, out float[] kOhmsR,
                    out float[] kOhmsC, out float[] dutFlow, out float[] refFlow, out float[] flowRatio, out float[] magField,
                    out float[] emfV, out PointF[] outliers, out PointF[] extendedOutliers);
                Assert.Null(stat);
                // Every out parameter must be null, with none left partly filled.
                Assert.All(new object[] { offsetV, kOhmsR, kOhmsC, dutFlow, refFlow, flowRatio, magField, emfV, outliers, extendedOutliers }, Assert.Null);
            }
        }
    }
}

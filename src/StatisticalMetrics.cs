using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Common.Iperl;

namespace Common {
    public class StatisticalMetrics {
        private const int VectorSize = 7;
        private const int MinLength = 100;
        private const float AdcBit = 57E-9F;
        private const int NeighbourhoodSize = 30;

        /// <summary>
        /// Every out array is null when the input check fails; then the method returns null.
        /// </summary>
        public static float[] Calculate(OptoTelegramRaw[] optoData, int optoDataCount, int startIx, int endIx, bool downsample, out float[] offsetV, out float[] kOhmsR, out float[] kOhmsC, out float[] dutFlow, out float[] refFlow, out float[] flowRatio, out float[] magField, out float[] emfV, out PointF[] outliers, out PointF[] extendedOutliers) {
            emfV = magField = flowRatio = refFlow = dutFlow = kOhmsC = kOhmsR = offsetV = null;

            // 2.   Prepare and Downsample
            outliers = extendedOutliers = null;
            // At least MinLength + 4 samples are needed after startIx, because GetShift reads
            // MinLength samples.
            if(optoData == null || optoData.Length < optoDataCount  || startIx < 0 || endIx >= optoDataCount || endIx <= startIx + MinLength + 3)
                return null;
            // Only the samples from startIx to endIx are analysed; output indices count from startIx.
            optoDataCount = endIx - startIx + 1;
            optoData = optoData.Skip(startIx).Take(optoDataCount).ToArray();

            // 3.   Find the shift in the original OptoData buffer
            float[] modEmfV = GetModulatedEmf(optoData, optoDataCount, AdcBit);
            emfV = modEmfV;
            // Each kernel weights the four phases of the modulation cycle, giving one component
            // per kernel.
            FindShiftAndDemodulate(modEmfV, downsample,
                new float[] { 1f, 1f, 1f, 1f }, out offsetV,    // Emf = (OutP-OutN) / Amp1
                new float[] { 1f, 1f, -1f, -1f }, out kOhmsR,   // R
                new float[] { 1f, -1f, -1f, 1f }, out kOhmsC,   // C
                new float[] { 1f, -1f, 1f, -1f }, out dutFlow); // DutFlow
            magField = GetMagField(optoData, optoDataCount, downsample, new float[] { 1f, 1f, 1f, 1f });
            refFlow = GetRefFlow(optoData, optoDataCount, downsample, new float[] { 1f, 1f, 1f, 1f });   // RefFlow raw does not change with Amp1/2 settings

            // Ratios are paired by index; a zero reference gives 1 instead of dividing by zero.
            flowRatio = new float[Math.Min(dutFlow.Length, refFlow.Length)];
            for(int i = 0; i < flowRatio.Length; i++)
                flowRatio[i] = (refFlow[i] != 0 ? dutFlow[i] / refFlow[i] : 1f);

            // 5.   Summary Metrics
            float[] stat = new float[VectorSize];

            // 6.   Flow ratio to PointF array
            GetOutliers(flowRatio, out outliers, out extendedOutliers);

            // 7.   Summary Metrics
            double sum = 0;
            foreach(float f in kOhmsR)
                sum += f;
            // Only slot 6, the mean of kOhmsR, is filled; the other slots stay 0.
            stat[6] = Convert.ToSingle(sum / kOhmsR.Length);

            return stat;
        }

        private static float[] GetModulatedEmf(OptoTelegramRaw[] optoData, int optoDataCount, float factor) {
            if(optoData == null || optoDataCount < 0)
                return null;

            float[] modEmfV = new float[optoDataCount];
            for(int i = 0; i < optoDataCount; i++)
                modEmfV[i] = optoData[i].EmfRaw * factor;
            return modEmfV;
        }

        /// <summary>
        /// With downsample, takes every 4th sample averaged with the kernel; the kernel is
        /// normalised in place, so the caller's array changes.
        /// </summary>
        private static float[] GetMagField(OptoTelegramRaw[] optoData, int optoDataCount, bool downsample, float[] kernel) {    // Taking each 4th sample, additionally convolute with kernel, mean value
            if(optoData == null || optoDataCount < 0 || (downsample && (kernel == null || kernel.Length < 4)))   // Buffer must be at least 4 samples long
                return null;

            float[] magField = new float[downsample ? optoDataCount / 4 : optoDataCount];
            if(downsample) {
                // Normalize to a kernel sum == 1
                float sum = 0;
                for(int i = 0; i < kernel.Length; i++)
                    sum += kernel[i];
                for(int i = 0; i < kernel.Length; i++)
                    kernel[i] /= sum;
                // Stops before a block that would read past optoDataCount, so trailing entries may
                // stay 0.
                for(int i = 0; 4 * i + kernel.Length - 1 < optoDataCount; i++) {
                    float acc = 0f;
                    for(int j = 0; j < kernel.Length; j++)
                        acc += Convert.ToSingle(optoData[4 * i + j].MagneticFieldRaw) * kernel[j];   // Every 4th sample, no shift, and no transition filtering
                    magField[i] = acc;
                }
            } else {
                for(int i = 0; i < optoDataCount; i++)
                    magField[i] = optoData[i].MagneticFieldRaw;
            }
            return magField;
        }

        private static float[] GetRefFlow(OptoTelegramRaw[] optoData, int optoDataCount, bool downsample, float[] kernel) {    // Taking each 4th sample, additionally convolute with kernel, mean value
            if(optoData == null || optoDataCount < 0 || (downsample && (kernel == null || kernel.Length < 4)))   // Buffer must be at least 4 samples long
                return null;

            float[] refFlow = new float[downsample ? optoDataCount / 4 : optoDataCount];
            if(downsample) {
                // Normalize to a kernel sum == 1
                float sum = 0;
                for(int i = 0; i < kernel.Length; i++)
                    sum += kernel[i];
                for(int i = 0; i < kernel.Length; i++)
                    kernel[i] /= sum;
                for(int i = 0; 4 * i + kernel.Length - 1 < optoDataCount; i++) {
                    float acc = 0f;
                    for(int j = 0; j < kernel.Length; j++)
                        acc += Convert.ToSingle(optoData[4 * i + j].RefFlow) * kernel[j];   // Every 4th sample, no shift, and no transition filtering
                    refFlow[i] = acc;
                }
            } else {
                for(int i = 0; i < optoDataCount; i++)
                    refFlow[i] = optoData[i].RefFlow;
            }
            return refFlow;
        }

        public static void FindShiftAndDemodulate(float[] modulatedData, bool downsample, float[] kernel1, out float[] data1, float[] kernel2, out float[] data2, float[] kernel3, out float[] data3, float[] kernel4, out float[] data4) {
            int shift = GetShift(modulatedData.SubArray(0, MinLength));

            data1 = (kernel1 != null ? Demodulate(modulatedData, kernel1, shift, downsample) : null);
            data2 = (kernel2 != null ? Demodulate(modulatedData, kernel2, shift, downsample) : null);
            data3 = (kernel3 != null ? Demodulate(modulatedData, kernel3, shift, downsample) : null);
            data4 = (kernel4 != null ? Demodulate(modulatedData, kernel4, shift, downsample) : null);
        }

        /// <summary>
        /// The kernel is normalised in place by its absolute sum, so repeated calls on the same
        /// array leave it unchanged after the first.
        /// </summary>
        private static float[] Demodulate(float[] data, float[] kernel, int shift, bool downsample) {
            if(data == null || data.Length < MinLength || kernel == null || kernel.Length != 4)       // At least 25 samples to work with
                return null;

            // Normalize the kernel
            float norm = 0f;
            for(int j = 0; j < 4; j++)
                norm += Math.Abs(kernel[j]);      // Only the absolute value of the norm
            for(int j = 0; j < 4; j++)
                kernel[j] /= norm;

            // Three samples are dropped because each output reads four consecutive inputs.
            int len = (downsample ? (data.Length - 3) / 4 : data.Length - 3);
            float[] dataOut = new float[len];

            if(downsample) {
                // Starting at shift leaves the first output 0 when shift is greater than 0.
                for(int i = shift; i < 4 * len; i += 4) {
                    float acc = 0f;
                    for(int j = 0; j < 4; j++)
                        acc += data[i + j] * kernel[(i + j + 4 - shift) % 4];   // every 4th sample, with shift, and no transition filtering
                    dataOut[i / 4] = acc;
                }
            } else {
                for(int i = 0; i < len; i++) {
                    float acc = 0f;
                    for(int j = 0; j < 4; j++)
                        acc += data[i + j] * kernel[(i + j + 4 - shift) % 4];
                    dataOut[i] = acc;
                }
            }
            return dataOut;
        }

        /// <summary>
        /// This whole adjustment business is for the signal measured across the rSWITCH.
        /// We search for a positive edge in the data, we expect positive values around the middle section of the waveform.
        /// Based on this, we determine the necessary adjustment of the sine period.
        /// </summary>
        /// <param name="modulatedData">Input, data, modulated</param>
        /// <returns>Shift</returns>
        private static int GetShift(float[] modulatedData) {           // shift = 0 means the KernelA is on the positive part of the sine plus (Vkrest - Vczip), can't be detected with this method
            // Tries all four phases and keeps the one whose demodulated sum is largest; ties keep
            // the smaller shift.
            float[] kernel0 = new float[4] { 1.0f, 1.0f, -1.0f, -1.0f };    // The modulated data is always "demodulated" with a given kernel
            int shift = -1;
            float maxSum = float.MinValue;
            for(int i = 0; i <= 3; i++) {
                float[] dataTest = Demodulate(modulatedData, kernel0, i, false);
                float sum = 0f;
                for(int j = 0; j < dataTest.Length; j++)
                    sum += dataTest[j];
                if(sum > maxSum) {
                    maxSum = sum;
                    shift = i;
                }
            }
            return shift;
        }

        /// <summary>
        /// In order to be able to mimic the way the ASIC is doing the filtering of the modulated Emf signal, not necessarily we need to implement an exact replica of the IIR.
        /// Here comes an option to use some FIR as the filter emulator.
        /// The given "data" was prepared to do a savitzky-golay, so there is no preprocessing necessary.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="kernel">Just the run of integers as they are in the VHDL</param>
        /// <param name="factor">Factor to compensate for the loss of the lower bits if the kernel is integer values</param>
        /// <returns></returns>
        private static float[] FirFilter(float[] data, float[] kernel, float factor) {
            if(data == null || kernel == null)
                return null;
            int filterLen = kernel.Length;
            // Valid convolution only: the output is kernel length minus one shorter than the
            // input.
            int outLen = data.Length - filterLen + 1;
            if(outLen < 0)                       // The buffer must be at least as long as the filter
                return null;
            float[] dataOut = new float[outLen];
            for(int i = 0; i < outLen; i++) {
                float acc = 0f;
                for(int j = 0; j < filterLen; j++)
                    acc += data[i + j] * kernel[j];
                dataOut[i] = acc * factor;
            }
            return dataOut;
        }

        private static  int GetOutliers(float[] flowRatio, out PointF[] outliers, out PointF[] extendedOutliers) {
            // Throws on an empty array, as Average and the quartile indexing need at least one
            // element.
            float meanRatio = flowRatio.Average();

            float[] deviation = new float[flowRatio.Length];
            for(int i = 0; i < deviation.Length; i++)
                deviation[i] = flowRatio[i] - meanRatio;
            // Sorted only to read quartiles; the unsorted deviations are rebuilt below.
            Array.Sort(deviation);

            float q1 = deviation[deviation.Length / 4];
            float q3 = deviation[3 * deviation.Length / 4];

            int len = 3 * deviation.Length / 4 - deviation.Length / 4;
            float sum = 0f, sumsq = 0f;
            // Spread is taken from the interquartile half only, so extreme values do not inflate
            // it.
            for(int i = deviation.Length / 4; i < 3 * deviation.Length / 4; i++) {
                sum += deviation[i];
                sumsq += deviation[i] * deviation[i];
            }

            float sigma = Convert.ToSingle(Math.Sqrt(sumsq / len - (sum / len * (sum / len)))) * 5.18128253f;  // astrologinis koeficientas, kad standartiniam nuokrypiui gauti butu tiek isimiu, kiek buvo faile
            float sigmaFence = 7 * sigma;

            // Restores the original order so outlier indices match sample positions.
            for(int i = 0; i < deviation.Length; i++)
                deviation[i] = flowRatio[i] - meanRatio;

            List<PointF> listOfOutliers = new List<PointF>();
            bool[] qualityExclusion = new bool[deviation.Length];

            // Count outliers, perform sigma
            int numOutliers = 0;
            for(int i = 0; i < deviation.Length; i++)
                if(deviation[i] < -sigmaFence || deviation[i] > sigmaFence) {
                    listOfOutliers.Add(new PointF(Convert.ToSingle(i), deviation[i] + meanRatio));
                    numOutliers++;
                    // Marks 30 samples on each side of every outlier, clipped to the array bounds.
                    for(int j = Math.Max(0, i - NeighbourhoodSize); j <= Math.Min(i + NeighbourhoodSize, deviation.Length - 1); j++)
                        qualityExclusion[j] = true;
                }
            List<PointF> extendedListOfOutliers = new List<PointF>();
            for(int i = 0; i < deviation.Length; i++)
                if(qualityExclusion[i])
                    extendedListOfOutliers.Add(new PointF(Convert.ToSingle(i), deviation[i] + meanRatio));
            outliers = listOfOutliers.ToArray();
            extendedOutliers = extendedListOfOutliers.ToArray();
            return numOutliers;
        }
    }
}

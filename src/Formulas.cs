/*
 * Water and air density, volume and error arithmetic, a heat coefficient and platinum-resistance
 * temperature conversions, all as static functions of their arguments plus GlobalData.
 * WaterDensityFromTempPress builds on WaterDensityFromTemp, which adds to the distilled-water
 * curve the offset of the sample stored in GlobalData, so changing those fields shifts every later
 * result. HeatCoefficientWater evaluates a 34-term series through GammaPi and GammaTau, whose
 * three coefficient tables are matched by index.
 */
using System;
using log4net;

namespace Common {
    /// <summary>
    /// Formulas for calculating density of water at a given temperature
    /// </summary>
    public static class Formulas {
        private static readonly ILog log = LogManager.GetLogger(typeof(Formulas));

        /// <summary>
        /// These accessors read GlobalData on every call, so a changed sample takes effect on the
        /// next density computed.
        /// </summary>
        public static double RealDensity() {
            return GlobalData.SampleDensity;
        }
        public static double AtTemperature() {
            return GlobalData.SampleTemp;
        }
        public static double Buoyancy() {
            return GlobalData.Buoyancy;
        }
        /// <summary>
        /// Approximation of distilled water density as a function of temperature.
        /// As valid only up to t=40, for higher temperatures another approximation is used.
        /// </summary>
        /// <param name="t">Temperature</param>
        /// <returns>Density in t/m3</returns>
        public static double DistilledWaterDensityFromTemp(double t) {
            // At t = 0 the first branch gives its constant, 999.839564; above 40 the rational form
            // takes over.
            if(t <= 40d)
                return (((((0.0000000065985371 * t - 0.0000011275659) * t) + 0.00010058299) * t - 0.0091101468) * t + 0.067998613) * t + 999.839564;
            return ((((((-0.00000000028103006 * t + 0.00000010584601) * t - 0.000046241757) * t) - 0.0079905127) * t + 16.952577) * t + 999.83952) / (1.0 + 0.016887236 * t);
        }

        /// <summary>
        /// This function is applicable only for temperatures between 0 and 40 deg Celsius in ITS-68 scale.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static double DistilledWaterDensityFromTempIPTS68(double t) {
            return ((((6.536332E-09 * t - 1.120083E-06) * t + 0.00010016850) * t - 0.0090952900) * t + 0.06793952) * t + 999.842594;
        }

        /// <summary>
        /// Refers to our measurements of real density.
        /// </summary>
        /// <param name="realDensity">Water density measured under usual (average) conditions</param>
        /// <param name="atTemperature">The temperature at which the average water density was measured</param>
        /// <returns></returns>
        public static double DensityCorrection(double realDensity, double atTemperature) {
            // Zero while GlobalData keeps its initial sample, since SampleDensity starts as the
            // distilled density at SampleTemp.
            return realDensity - DistilledWaterDensityFromTemp(atTemperature);
        }

        /// <summary>
        /// Provided a temperature a function returns the appropriate density of water with consideration that the average density of the local water differs from the one of distilled water
        /// </summary>
        /// <param name="t">Temperature</param>
        /// <returns>Density t/m3</returns>
        public static double WaterDensityFromTemp(double t) {
            // A sample measured 0.5 above distilled water at its temperature lifts the result at
            // every t by 0.5.
            return DistilledWaterDensityFromTemp(t) + DensityCorrection(RealDensity(), AtTemperature());
        }

        /// <summary>
        /// Our attempt of estimation of water density under pressure
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="pressure"> in bar</param>
        /// <returns></returns>
        public static double WaterDensityFromTempPress(double temp, double pressure) {
            double a = 0.00000000050882100;
            double b = 1.2639418;
            double c = 0.2660269;
            double e = 0.3734838;
            double g = 2.0205242;
            // Temperature scaled by 100, so 20 degrees gives k = 0.2 in the rational factor fi.
            double k = temp / 100d;

            double fi = a * (((e * k + c) * k + b) * k + 1.0);
            fi /= (1.0 + g * k);

            // The density grows by fi times the pressure after Units.ConvertTo to Pa; pressure 0
            // returns the unpressurised density.
            return WaterDensityFromTemp(temp) * (1.0 + fi * Units.ConvertTo(Unit.Pa, pressure));
        }

        public static float AirDensityFromAmbientVales(float tempC, float pressureBar, float humiPct) {
            const double M = 0.00348353;                    //kg/(K*mol)

            // Absolute temperature and pressure in Pa; p_s is the exponential of a fit in T, and h
            // scales it by relative humidity over total pressure.
            double T = 273.15 + tempC;
            double p = pressureBar * 100000.0;
            double p_s = 0.000012811805 * T * T - 0.0195098700 * T + 34.0492603400 - 6353.6310000000 / T;
            p_s = Math.Exp(p_s);

            double h = (humiPct / 100.0) * p_s / p;

            // Humidity lowers the result through the (1 - 0.378 h) factor; at 20 °C, 1 bar and 0 %
            // it is M p / T, about 1.188.
            return (float) (M * p * (1.0 - 0.378 * h) / T);
        }

        public static double VolumeFromPulses(int pulses, double pulsesPerLiter) {
            // A vanishing or negative rate gives 0 instead of dividing; 1000 pulses at 500 per
            // litre give 2.
            if(pulsesPerLiter <= double.Epsilon)
                return 0;
            return Convert.ToDouble(pulses) / pulsesPerLiter;
        }

        public static double ErrorFromVolumes(double measuredVolume, double trueVolume) {
            // A zero true volume cannot give a percentage, so fixed values are logged and
            // returned: -100 when both are zero, +99 otherwise.
            if(Math.Abs(trueVolume) <= float.Epsilon) {
                double result_t = Math.Abs(measuredVolume) <= float.Epsilon ? -100.0 : +99.0;
                log.WarnFormat("ErrorFromVolumes({0},{1}) returns {2}", measuredVolume, trueVolume, result_t);
                return result_t;
            }
            // Percent deviation: measured 10.1 against true 10 gives +1.0.
            double result = 100.0 * (measuredVolume - trueVolume)/trueVolume;
            log.InfoFormat("ErrorFromVolumes({0},{1}) returns {2}", measuredVolume, trueVolume, result);
            return result;
        }

        public static double CorrectionFromError(double measuredValue, double error) {
            // Amount to add to the reading to remove the percent error: 101 with error 1 becomes
            // 100, giving -1.
            return measuredValue / (1.0 + (error / 100.0)) - measuredValue;
        }

        public static double HeatCoefficientWater(double pressure, double T_in, double T_out, bool flowMeasuredAtInlet) {
            // Equal temperatures return 0 because the final division uses T_in - T_out.
            if(T_in == T_out)
                return 0;
            double t_in = Units.ConvertTo(Unit.K, T_in);
            double t_out = Units.ConvertTo(Unit.K, T_out);
            double tau_in = 1386.0;    //units = K
            double tau_out = 1386.0;   //units = K

            tau_in /= t_in;
            tau_out /= t_out;

            // Both series take tau = 1386 K / t and pi = pressure in Pa / 16530000 as arguments.
            double pi = Units.ConvertTo(Unit.Pa, pressure) / 16530000.0;   //units = 1

            // X_in and X_out scale tau times the tau derivative by 461.526 t; X_T scales the pi
            // derivative at the inlet or outlet state, as the flag selects.
            double X_in = (tau_in * GammaTau(pi, tau_in)) * 461.526 * t_in;
            double X_out = (tau_out * GammaTau(pi, tau_out)) * 461.526 * t_out;

            double X_T = flowMeasuredAtInlet ? GammaPi(pi, tau_in) * 461.526 * t_in / 16530000.0 : (GammaPi(pi, tau_out) * 461.526 * t_out) / 16530000.0;

            // Divides the X difference by X_T times the temperature difference in the caller's
            // units.
            return (X_in - X_out) / (X_T * (T_in - T_out));
        }

        /// <summary>
        /// Minus the pi-derivative of the sum of ni (7.1 - pi)^Ii (tau - 1.222)^Ji over all 34
        /// terms.
        /// </summary>
        private static double GammaPi(double pi, double tau) {
            double result = 0;
            for(int i=0; i<34; i++)
                result -= ni[i] * Ii[i] * Math.Pow(7.1 - pi, Ii[i]- 1) * Math.Pow(tau - 1.222, Ji[i]);
            return result;
        }

        /// <summary>
        /// The tau-derivative of the same 34-term sum.
        /// </summary>
        private static double GammaTau(double pi, double tau) {
            double result = 0d;
            for(int i = 0; i < 34; i++)
                result += ni[i] * Math.Pow(7.1 - pi, Ii[i]) * Ji[i] * Math.Pow(tau - 1.222, Ji[i]-1);
            return result;
        }

        /// <summary>
        /// Ii, Ji and ni are read by the same index and must keep 34 entries each to match the loop
        /// bounds.
        /// </summary>
        private static readonly int[] Ii = { 0,  0,  0,  0,  0,  0,  0,  0,       1,  1,  1,  1,  1,  1,       2,  2,  2,  2,  2,        3,  3,  3,        4,  4,  4,       5,     8,  8,     21,     23,     29,     30,     31,     32 };

        private static readonly int[] Ji = { -2, -1,  0,  1,  2,  3,  4,  5,      -9, -7, -1,  0,  1,  3,      -3,  0,  1,  3, 17,      -4,  0,  6,      -5, -2, 10,     -8,    -11,   -6,    -29,    -31,    -38,    -39,    -40,    -41 };

        private static readonly double[] ni = {
              0.14632971213167,
             -0.84548187169114,
             -3.756360367204,
              3.3855169168385,
             -0.95791963387872,
              0.15772038513228,
             -0.016616417199501,
              0.00081214629983568,

              0.00028319080123804,
             -0.00060706301565874,
             -0.018990068218419,
             -0.032529748770505,
             -0.021841717175414,
             -5.283835796993e-05,

             -0.00047184321073267,
             -0.00030001780793026,
              4.7661393906987e-05,
             -4.4141845330846e-06,
             -7.2694996297594e-16,

             -3.1679644845054e-05,
             -2.8270797985312e-06,
             -8.5205128120103e-10,

             -2.2425281908e-06,
             -6.5171222895601e-07,
             -1.4341729937924e-13,
             -4.0516996860117e-07,
             -1.2734301741641e-09,
             -1.7424871230634e-10,

             -6.8762131295531e-19,
              1.4478307828521e-20,
              2.6335781662795e-23,
             -1.1947622640071e-23,
              1.8228094581404e-24,
             -9.3537087292458e-26
        };

        /// <summary>
        /// Coefficients, lowest power first, of the polynomial in xx evaluated by Horner's rule
        /// below.
        /// </summary>
        private static readonly double[] Di = {439.932854, 472.418020, 37.684494, 7.472018, 2.920828, .005184, -.963864, -.188732, .191203, .049025};

        public static double PlatinumResistanceTM_ITS90_R2T(double R, double R001C, double a7, double b7, double c7) {
            // With R equal to R001C the ratio is 1, t and T_90 are 0, xx is -1, and the Di series
            // returns 0.01.
            double R_001C = R / R001C;
            double t = R_001C - 1.0;
            double T_90 = t * (a7 + t * (b7 + t * c7));
            double xx = (R_001C - T_90 - 2.64) / 1.64;
            double temp = 0;
            for(int i = Di.Length - 1; i >= 0; i--)
                temp = (temp * xx) + Di[i];
            return temp;
        }

        public static double PlatinumResistanceTM_ITS27_R2T(double R, double R0, double A, double B) {
            // Solves R = R0 (1 + A t + B t^2) for t by the quadratic formula; a discriminant at or
            // below zero returns 0.
            double dd = R0 * R0 * A * A - 4 * R0 * B * (R0 - R);
            if(dd <= 0)
                return 0;
            return (-R0 * A + Math.Sqrt(dd)) / (2.0 * R0 * B);
        }
    }
}

/*
 * Unit tests pin the physical formulas to reference values: distilled and local water density,
 * density under pressure, air density, meter volume and error from pulses, the heat coefficient of
 * water, and resistance-to-temperature conversion for platinum thermometers. Each test calls
 * static Formulas methods with fixed inputs and compares within a tolerance given as decimal
 * places. One test changes the shared GlobalData sample values and restores them in finally, so
 * later tests see the original state.
 */
using Common;
using Xunit;

namespace Common.Tests
{
    public class FormulasTests
    {
        [Fact]
        public void DistilledWaterDensity_OnBothSidesOf40()
        {
            // The checks at 20, 40 and 60 °C cover both sides of 40 °C, as the test name says.
            Assert.Equal(998.20, Formulas.DistilledWaterDensityFromTemp(20), 2);
            Assert.Equal(992.2, Formulas.DistilledWaterDensityFromTemp(40), 1);
            Assert.Equal(983.2, Formulas.DistilledWaterDensityFromTemp(60), 1);
            Assert.Equal(998.206, Formulas.DistilledWaterDensityFromTempIPTS68(20), 3);
            // A sample of 999.0 at 20 °C gives a correction of 0.8, which is 999.0 less the
            // distilled density of 998.20 at 20 °C.
            Assert.Equal(0.8, Formulas.DensityCorrection(999.0, 20), 2);
        }

        [Fact]
        public void WaterDensity_IsShiftedByTheLocalSample()
        {
            // With the default sample values the local density equals the distilled one, so the
            // defaults add no shift.
            Assert.Equal(Formulas.DistilledWaterDensityFromTemp(50), Formulas.WaterDensityFromTemp(50), 9);
            // The shared sample values are saved first so finally can put them back; the assembly
            // turns off parallel test runs, so no other test sees the change meanwhile.
            double density = GlobalData.SampleDensity, temp = GlobalData.SampleTemp;
            try
            {
                GlobalData.SampleDensity = 999.0;
                GlobalData.SampleTemp = 20;
                // Expected result: the distilled density at 50 °C, plus the sample's 999.0, minus
                // the distilled density at the sample's 20 °C, which shifts it up by about 0.8.
                Assert.Equal(Formulas.DistilledWaterDensityFromTemp(50) + 999.0 - Formulas.DistilledWaterDensityFromTemp(20),
                    Formulas.WaterDensityFromTemp(50), 9);
            }
            finally
            {
                GlobalData.SampleDensity = density;
                GlobalData.SampleTemp = temp;
            }
        }

        [Fact]
        public void WaterDensityUnderPressure_RisesWithPressure()
        {
            double at1 = Formulas.WaterDensityFromTempPress(20, 1);
            Assert.Equal(998.2, at1, 1);
            // At the same 20 °C, a pressure argument of 10 must give a higher density than 1.
            Assert.True(Formulas.WaterDensityFromTempPress(20, 10) > at1);
        }

        [Fact]
        public void AirDensity_AtRoomConditionsAndFallingWithHumidity()
        {
            // At 20, 1.01325 and 50 the air density is about 1.199, and more humidity must give a
            // lower density.
            Assert.Equal(1.199, Formulas.AirDensityFromAmbientVales(20f, 1.01325f, 50f), 3);
            Assert.True(Formulas.AirDensityFromAmbientVales(20f, 1.01325f, 90f) < Formulas.AirDensityFromAmbientVales(20f, 1.01325f, 10f));
        }

        [Fact]
        public void MeterError_FromPulsesAndVolumes()
        {
            // 1000 pulses at 100 pulses per litre give 10 litres.
            Assert.Equal(10.0, Formulas.VolumeFromPulses(1000, 100.0), 12);
            // A pulses-per-litre factor of zero yields 0 instead of an infinite volume.
            Assert.Equal(0.0, Formulas.VolumeFromPulses(1000, 0.0));
            // The error is (meter / reference − 1) × 100 %, so 1.02 against 1.00 gives 2 %.
            Assert.Equal(2.0, Formulas.ErrorFromVolumes(1.02, 1.00), 9);
            // With a zero reference the result stays finite: 0 against 0 gives −100 and 1 against
            // 0 gives 99.
            Assert.Equal(-100.0, Formulas.ErrorFromVolumes(0.0, 0.0));
            Assert.Equal(99.0, Formulas.ErrorFromVolumes(1.0, 0.0));
            Assert.Equal(-2.0, Formulas.CorrectionFromError(102, 2), 9);
        }

        [Fact]
        public void HeatCoefficientWater_At6Bar70To50()
        {
            double k = Formulas.HeatCoefficientWater(6, 70, 50, true);
            // At 6, flowing 70 and returning 50, the coefficient lies between 4.08e6 and 4.10e6,
            // and the bool flag must change the result.
            Assert.True(k > 4.08e6 && k < 4.10e6, k.ToString());
            Assert.NotEqual(k, Formulas.HeatCoefficientWater(6, 70, 50, false));
            // Equal temperatures of 50 and 50 give 0.
            Assert.Equal(0.0, Formulas.HeatCoefficientWater(6, 50, 50, true));
        }

        [Fact]
        public void PlatinumResistanceThermometers_ResistanceToTemperature()
        {
            // A resistance equal to the reference 25.0, with zero deviation coefficients, gives
            // 0.01, the ITS-90 triple point of water.
            Assert.Equal(0.01, Formulas.PlatinumResistanceTM_ITS90_R2T(25.0, 25.0, 0, 0, 0), 6);
            Assert.True(Formulas.PlatinumResistanceTM_ITS90_R2T(27.5, 25.0, 0, 0, 0) > 20);
            // 138.5055 with R0 100 gives 100, because 100 × (1 + 3.9083e-3 × 100 − 5.775e-7 ×
            // 100²) = 138.5055.
            Assert.Equal(100.0, Formulas.PlatinumResistanceTM_ITS27_R2T(138.5055, 100, 3.9083e-3, -5.775e-7), 3);
            // A resistance far outside the range gives 0.
            Assert.Equal(0.0, Formulas.PlatinumResistanceTM_ITS27_R2T(1e6, 100, 3.9083e-3, -5.775e-7));
        }
    }
}

/*
 * Tests the Units table: finding a unit by its label, sorting units into quantities, converting
 * values from the default unit into a chosen unit and back, and the reciprocal ratio units.
 * ConvertTo and ConvertFrom are expected to undo each other for both double and float inputs.
 */
using System;
using System.Collections.Generic;
using Common;
using Xunit;

namespace Common.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void FromDescription_FindsUnitByLabel()
        {
            Assert.Equal(Unit.lph, Units.FromDescription("l/h"));
            Assert.Equal(Unit.C, Units.FromDescription("°C"));
            Assert.Equal(Unit.USgalpm, Units.FromDescription("US gal/m"));
            Assert.Equal(Unit.mV, Units.FromDescription("mV"));
            // Unknown or empty labels give Unit.None instead of throwing.
            Assert.Equal(Unit.None, Units.FromDescription("furlong"));
            Assert.Equal(Unit.None, Units.FromDescription(""));
        }

        [Fact]
        public void GetQuantity_ClassifiesOneUnitOfEachQuantity()
        {
            var expected = new Dictionary<Unit, Quantity> {
                { Unit.degree, Quantity.Pulses }, { Unit.m3, Quantity.Volume }, { Unit.cfs, Quantity.Flow },
                { Unit.oz, Quantity.Mass }, { Unit.hour, Quantity.Time }, { Unit.K, Quantity.Temperature },
                { Unit.inHg, Quantity.Pressure }, { Unit.RPct, Quantity.Humidity }, { Unit.Promile, Quantity.Error },
                { Unit.yard, Quantity.Length }, { Unit.kgpl, Quantity.Density }, { Unit.MWh, Quantity.Energy },
                { Unit.mSpm, Quantity.Conductivity }, { Unit.dm3pdeg, Quantity.PulsePerLtr }, { Unit.kWhpp, Quantity.PulsePerKWh },
                { Unit.mA, Quantity.Current }, { Unit.mV, Quantity.Voltage }, { Unit.None, Quantity.Number }, { Unit.Count, Quantity.Number } };
            // There is one unit per quantity. Both None and Count are plain numbers, and degree
            // counts as pulses.
            foreach (var pair in expected)
                Assert.Equal(pair.Value, Units.GetQuantity(pair.Key));

            var helpers = new List<Func<Unit, bool>> {
                Units.IsPulses, Units.IsVolume, Units.IsFlow, Units.IsMass, Units.IsTime, Units.IsTemperature,
                Units.IsPressure, Units.IsHumidity, Units.IsError, Units.IsLength, Units.IsDensity, Units.IsEnergy,
                Units.IsConductivity, Units.IsPulsePerLtr, Units.IsPulsePerKWh, Units.IsCurrent, Units.IsVoltage };
            // units[i] belongs to helpers[i], while the next unit, wrapping at the end, must fail
            // it. Pct is the error unit here and RPct the humidity unit.
            Unit[] units = { Unit.pulse, Unit.l, Unit.lpm, Unit.t, Unit.ms, Unit.F, Unit.psi, Unit.RPct, Unit.Pct,
                Unit.foot, Unit.kgpm3, Unit.kJ, Unit.uSpcm, Unit.lpp, Unit.ppkWh, Unit.A, Unit.V };
            for (int i = 0; i < helpers.Count; i++)
            {
                Assert.True(helpers[i](units[i]), units[i].ToString());
                Assert.False(helpers[i](units[(i + 1) % units.Length]), units[(i + 1) % units.Length].ToString());
            }

            Assert.True(Units.IsUnitless(Quantity.Number));
            Assert.False(Units.IsUnitless(Quantity.Volume));
            // m3ph is the default unit that ConvertTo starts from, so 1 m3/h becomes 1000 l/h.
            Assert.True(Units.IsDefaultUnit(Unit.m3ph));
            Assert.False(Units.IsDefaultUnit(Unit.lph));
        }

        [Fact]
        public void ConvertToThenFrom_GivesValueBack()
        {
            Assert.Equal(1000.0, Units.ConvertTo(Unit.lph, 1.0), 9);
            // ConvertTo goes from the default unit into the target, turning 20 °C into 68 °F and
            // 293.15 K.
            Assert.Equal(68.0, Units.ConvertTo(Unit.F, 20.0), 9);
            Assert.Equal(293.15, Units.ConvertTo(Unit.K, 20.0), 9);
            Assert.Equal(20.0, Units.ConvertFrom(Unit.F, 68.0), 9);

            Unit[] units = { Unit.pulse, Unit.ml, Unit.USgal, Unit.UKgal, Unit.cf, Unit.m3, Unit.lph, Unit.cfph, Unit.lpm,
                Unit.USgalpm, Unit.lps, Unit.USgalps, Unit.m3pm, Unit.cfs, Unit.g, Unit.oz, Unit.lb, Unit.t, Unit.ms,
                Unit.min, Unit.hour, Unit.F, Unit.K, Unit.Pa, Unit.hPa, Unit.mbar, Unit.kPa, Unit.inHg, Unit.psi, Unit.MPa,
                Unit.RPct, Unit.Promile, Unit.cm, Unit.inch, Unit.dm, Unit.foot, Unit.yard, Unit.m, Unit.kgpl, Unit.kJ,
                Unit.MJ, Unit.Wh, Unit.kWh, Unit.MWh, Unit.mSpm, Unit.lpp, Unit.dm3pp, Unit.lpdeg, Unit.dm3pdeg,
                Unit.kWhpp, Unit.mA, Unit.mV };
            foreach (Unit u in units)
            {
                // A round trip of 12.5 through ConvertTo and then ConvertFrom must return to
                // within a relative 1e-4, for both the double and float overloads.
                Assert.True(Math.Abs(Units.ConvertFrom(u, Units.ConvertTo(u, 12.5)) / 12.5 - 1) < 1e-4, u.ToString());
                Assert.True(Math.Abs(Units.ConvertFrom(u, Units.ConvertTo(u, 12.5f)) / 12.5f - 1) < 1e-4, u.ToString());
            }
        }

        [Fact]
        public void InverseRatioUnits_GiveReciprocalAndZeroForZero()
        {
            // Ratio units such as litres per pulse are reciprocal: 4 gives 0.25 and 2 gives 0.5,
            // while 0 stays 0 instead of becoming infinite.
            Assert.Equal(0.25, Units.ConvertTo(Unit.lpp, 4.0), 12);
            Assert.Equal(0.5, Units.ConvertFrom(Unit.kWhpp, 2.0), 12);
            Assert.Equal(0.0, Units.ConvertTo(Unit.dm3pp, 0.0));
            Assert.Equal(0.0, Units.ConvertFrom(Unit.lpdeg, 0.0));
            // ppl and bar leave 3.5 unchanged in either direction.
            Assert.Equal(3.5, Units.ConvertTo(Unit.ppl, 3.5));
            Assert.Equal(3.5, Units.ConvertFrom(Unit.bar, 3.5));
        }
    }
}

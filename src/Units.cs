/*
 * Classifies measurement units by the physical quantity they measure and converts values between a
 * unit and the base unit of its quantity. GetQuantity is the single mapping from Unit to Quantity,
 * and all the Is* predicates go through it via IsQuantity. ConvertTo turns a value in the base
 * unit (litres, m3ph, kg, s, C, bar, %, mm, kgpm3, J, uSpcm, ppl or ppkWh, A, V) into the
 * requested unit. ConvertFrom is its inverse, so ConvertFrom(u, ConvertTo(u, v)) returns v up to
 * rounding. FromDescription looks a unit up by its display text.
 */
using System;
using System.Linq;

namespace Common
{
    public static class Units
    {
        /// <summary>
        /// Relies on the declaration order of Quantity: Number and every member declared after it
        /// count as unitless, so an unmapped unit, which GetQuantity reports as Number, is unitless
        /// too.
        /// </summary>
        public static bool IsUnitless(Quantity quantity)
        {
            return quantity >= Quantity.Number;
        }

        /// <summary>
        /// Lists the base unit of each quantity; none of these has a case in ConvertTo or
        /// ConvertFrom, so both return values in these units unchanged. dm3, ppdm3, degpl, degpdm3,
        /// pulse and degree also pass through unchanged but are not reported as default units.
        /// </summary>
        public static bool IsDefaultUnit(Unit unit)
        {
            return unit == Unit.l || unit == Unit.m3ph || unit == Unit.kg || unit == Unit.s || unit == Unit.C || 
                   unit == Unit.bar || unit == Unit.RPct || unit == Unit.Pct || unit == Unit.mm || 
                   unit == Unit.kgpm3 || unit == Unit.J || unit == Unit.uSpcm || unit == Unit.ppl || 
                   unit == Unit.ppkWh || unit == Unit.A || unit == Unit.V;
        }

        /// <summary>
        /// Exact comparison with GetQuantity, so any unit missing from that switch only matches
        /// Quantity.Number.
        /// </summary>
        public static bool IsQuantity(Unit unit, Quantity quantity)
        {
            return quantity == GetQuantity(unit);
        }

        /// <summary>
        /// Every unit belongs to exactly one quantity, and adding a Unit member without a case here
        /// silently classes it as Number.
        /// </summary>
        public static Quantity GetQuantity(Unit unit)
        {
            switch (unit)
            {
                // Degree is grouped with pulse counts rather than with temperature, and neither
                // has a conversion factor.
                case Unit.pulse:
                case Unit.degree:
                    return Quantity.Pulses;

                case Unit.ml:
                case Unit.l:
                case Unit.dm3:
                case Unit.USgal:
                case Unit.UKgal:
                case Unit.cf:
                case Unit.m3:
                    return Quantity.Volume;

                case Unit.lph:
                case Unit.cfph:
                case Unit.lpm:
                case Unit.USgalpm:
                case Unit.m3ph:
                case Unit.lps:
                case Unit.USgalps:
                case Unit.m3pm:
                case Unit.cfs:
                    return Quantity.Flow;

                case Unit.g:
                case Unit.oz:
                case Unit.lb:
                case Unit.kg:
                case Unit.t:
                    return Quantity.Mass;

                case Unit.ms:
                case Unit.s:
                case Unit.min:
                case Unit.hour:
                    return Quantity.Time;

                case Unit.C:
                case Unit.F:
                case Unit.K:
                    return Quantity.Temperature;

                case Unit.Pa:
                case Unit.hPa:
                case Unit.mbar:
                case Unit.kPa:
                case Unit.inHg:
                case Unit.psi:
                case Unit.bar:
                case Unit.MPa:
                    return Quantity.Pressure;

                case Unit.RPct:
                    return Quantity.Humidity;

                // Per mille and percent both count as the Error quantity; ConvertTo multiplies
                // percent by 10 to get per mille.
                case Unit.Promile:
                case Unit.Pct:
                    return Quantity.Error;

                case Unit.mm:
                case Unit.cm:
                case Unit.inch:
                case Unit.dm:
                case Unit.foot:
                case Unit.yard:
                case Unit.m:
                    return Quantity.Length;

                case Unit.kgpm3:
                case Unit.kgpl:
                    return Quantity.Density;

                case Unit.J:
                case Unit.kJ:
                case Unit.MJ:
                case Unit.Wh:
                case Unit.kWh:
                case Unit.MWh:
                    return Quantity.Energy;

                case Unit.uSpcm:
                case Unit.mSpm:
                    return Quantity.Conductivity;

                // This group mixes pulses-per-volume units with their reciprocals (volume per
                // pulse); the reciprocal ones are converted with 1/v rather than a scale factor.
                case Unit.ppl:
                case Unit.ppdm3:
                case Unit.degpl:
                case Unit.degpdm3:
                case Unit.lpp:
                case Unit.dm3pp:
                case Unit.lpdeg:
                case Unit.dm3pdeg:
                    return Quantity.PulsePerLtr;

                case Unit.ppkWh:
                case Unit.kWhpp:
                    return Quantity.PulsePerKWh;

                case Unit.A:
                case Unit.mA:
                    return Quantity.Current;

                case Unit.V:
                case Unit.mV:
                    return Quantity.Voltage;

                // Also reached for Unit.None and any unit not listed above.
                default:
                    return Quantity.Number;
            }
        }

        /// <summary>
        /// Each of these predicates is a shorthand for IsQuantity; for example IsVolume(Unit.m3) is
        /// true while IsVolume(Unit.m3ph) is false because that unit maps to Flow.
        /// </summary>
        public static bool IsVolume(Unit unit)
        {
            return IsQuantity(unit, Quantity.Volume);
        }

        public static bool IsFlow(Unit unit)
        {
            return IsQuantity(unit, Quantity.Flow);
        }

        public static bool IsMass(Unit unit)
        {
            return IsQuantity(unit, Quantity.Mass);
        }

        public static bool IsTime(Unit unit)
        {
            return IsQuantity(unit, Quantity.Time);
        }

        public static bool IsTemperature(Unit unit)
        {
            return IsQuantity(unit, Quantity.Temperature);
        }

        public static bool IsPressure(Unit unit)
        {
            return IsQuantity(unit, Quantity.Pressure);
        }

        public static bool IsHumidity(Unit unit)
        {
            return IsQuantity(unit, Quantity.Humidity);
        }

        public static bool IsError(Unit unit)
        {
            return IsQuantity(unit, Quantity.Error);
        }

        public static bool IsLength(Unit unit)
        {
            return IsQuantity(unit, Quantity.Length);
        }

        public static bool IsDensity(Unit unit)
        {
            return IsQuantity(unit, Quantity.Density);
        }

        public static bool IsEnergy(Unit unit)
        {
            return IsQuantity(unit, Quantity.Energy);
        }

        public static bool IsPulses(Unit unit)
        {
            return IsQuantity(unit, Quantity.Pulses);
        }

        public static bool IsPulsePerLtr(Unit unit)
        {
            return IsQuantity(unit, Quantity.PulsePerLtr);
        }

        public static bool IsPulsePerKWh(Unit unit)
        {
            return IsQuantity(unit, Quantity.PulsePerKWh);
        }

        public static bool IsConductivity(Unit unit)
        {
            return IsQuantity(unit, Quantity.Conductivity);
        }

        public static bool IsCurrent(Unit unit)
        {
            return IsQuantity(unit, Quantity.Current);
        }

        public static bool IsVoltage(Unit unit)
        {
            return IsQuantity(unit, Quantity.Voltage);
        }

        /// <summary>
        /// Widens to double, converts, and narrows the result back to float, so the float and
        /// double overloads share one set of factors.
        /// </summary>
        public static float ConvertTo(Unit unit, float v)
        {
            return (float)ConvertTo(unit, (double)v);
        }

        /// <summary>
        /// Converts v from the base unit of the unit's quantity into the unit; factors are per case
        /// and the comment on each case names the base unit assumed.
        /// </summary>
        public static double ConvertTo(Unit unit, double v)
        {
            switch (unit)
            {
                // Volume
                case Unit.ml: // from litres
                    return 1e3 * v;
                case Unit.USgal: // from litres
                    return 0.264172050 * v;
                case Unit.UKgal: // from litres
                    return 0.21996925 * v;
                case Unit.cf: // from litres
                    return 0.0353146667215 * v;
                case Unit.m3: // from litres
                    return 1e-3 * v;

                // Volumetric flow
                case Unit.lph: // from m3ph
                    return 1e3 * v;
                case Unit.cfph: // from m3ph
                    return 35.3146667214886 * v;
                case Unit.lpm: // from m3ph
                    // Dividing by 0.06 maps 1 m3/h, which is 1000 l over 60 min, to about 16.667
                    // l/min.
                    return v / 60e-3;
                case Unit.USgalpm: // from m3ph
                    return 4.40286754395493 * v;
                case Unit.lps: // from m3ph
                    return v / 3.6;
                case Unit.USgalps: // from m3ph
                    return 73.3811257326e-3 * v;
                case Unit.m3pm: // from m3ph
                    return v / 60;
                case Unit.cfs: // from m3ph
                    return 9.809629644858e-3 * v;

                // Mass
                case Unit.g: // from kg
                    return 1e3 * v;
                case Unit.oz: // from kg
                    return 35.273962 * v;
                case Unit.lb: // from kg
                    return 2.2046226 * v;
                case Unit.t: // from kg
                    return 1e-3 * v;

                // Time
                case Unit.ms: // from s
                    return 1e3 * v;
                case Unit.min: // from s
                    return v / 60;
                case Unit.hour: // from s
                    return v / 3600;

                // Temperature
                case Unit.F: // from C
                    // Includes the offset, so this suits absolute readings and not temperature
                    // spans; 10 C becomes 1.8*10+32 = 50 F and 283.15 K.
                    return 1.8 * v + 32;
                case Unit.K: // from C
                    return v + 273.15;

                // Pressure
                case Unit.Pa: // from bar
                    return 1e5 * v;
                case Unit.hPa: // from bar
                    return 1e3 * v;
                case Unit.mbar: // from bar
                    return 1e3 * v;
                case Unit.kPa: // from bar
                    return 1e2 * v;
                case Unit.inHg: // from bar
                    return 29.53 * v;
                case Unit.psi: // from bar
                    return 14.5037738 * v;
                case Unit.MPa: // from bar
                    return 0.1 * v;

                // Error
                case Unit.Promile: // from %
                    return 10 * v;

                // Length 
                case Unit.cm: // from mm
                    return 0.1 * v;
                case Unit.inch: // from mm
                    return v / 25.4;
                case Unit.dm: // from mm
                    return 0.01 * v;
                case Unit.foot: // from mm
                    return v / 304.8;
                case Unit.yard: // from mm
                    return v / 914.4;
                case Unit.m: // from mm
                    return 1e-3 * v;

                // Density
                case Unit.kgpl: // from kgpm3
                    return 1e-3 * v;

                // Energy
                case Unit.kJ: // from J
                    return 1e-3 * v;
                case Unit.MJ: // from J
                    return 1e-6 * v;
                case Unit.Wh: // from J
                    return v / 3600;
                case Unit.kWh: // from J
                    return v / 3.6e6;
                case Unit.MWh: // from J
                    return v / 3.6e9;

                // Conductivity
                case Unit.mSpm: // from uSpcm
                    return 0.1 * v;

                // Pulses per liter 
                case Unit.lpp: // from ppl
                case Unit.dm3pp: // from ppl
                case Unit.lpdeg: // from ppl
                case Unit.dm3pdeg: // from ppl
                case Unit.kWhpp: // from ppkWh
                    // The reciprocal is its own inverse, so the same formula appears in
                    // ConvertFrom; zero, negative and subnormal inputs yield 0 instead of
                    // infinity. For example 400 ppl gives 0.0025 lpp.
                    return (Single.Epsilon < v) ? (1.0 / v) : 0;

                // Current
                case Unit.mA: // from A
                    return 1000 * v;

                // Voltage
                case Unit.mV: // from V
                    return 1000 * v;

                // Base units and units without a listed factor come back unchanged.
                default:
                    return v;
            }
        }

        public static float ConvertFrom(Unit unit, float v)
        {
            return (float)ConvertFrom(unit, (double)v);
        }

        /// <summary>
        /// Converts v from the given unit into the base unit of its quantity, using the inverse of
        /// each factor in ConvertTo.
        /// </summary>
        public static double ConvertFrom(Unit unit, double v)
        {
            switch (unit)
            {
                // Volume
                case Unit.ml: // to Litres
                    return 1e-3 * v;
                case Unit.USgal: // to Litres
                    return 3.78541178 * v;
                case Unit.UKgal: // to Litres
                    return 4.54609000 * v;
                case Unit.cf: // to Litres
                    return 28.3168465920000 * v;
                case Unit.m3: // to Litres
                    return 1e3 * v;

                // Volumetric flow
                case Unit.lph: // to m3ph
                    return 1e-3 * v;
                case Unit.cfph: // to m3ph
                    return 2.83168465920000e-2 * v;
                case Unit.lpm: // to m3ph
                    return 60e-3 * v;
                case Unit.USgalpm: // to m3ph
                    return 227.124706800e-3 * v;
                case Unit.lps: // to m3ph
                    return 3.6 * v;
                case Unit.USgalps: // to m3ph
                    return 13.627482408 * v;
                case Unit.m3pm: // to m3ph
                    return 60 * v;
                case Unit.cfs: // to m3ph
                    return 101.940647731200 * v;

                // Mass
                case Unit.g: // to kg
                    return 1e-3 * v;
                case Unit.oz: // to kg
                    return 28.3495231e-3 * v;
                case Unit.lb: // to kg
                    return 0.45359237 * v;
                case Unit.t: // to kg
                    return 1e3 * v;

                // Time
                case Unit.ms: // to s
                    return 1e-3 * v;
                case Unit.min: // to s
                    return v * 60;
                case Unit.hour: // to s
                    return v * 3600;

                // Temperature
                case Unit.F: // to C
                    // Undoes the offset before scaling; 50 F gives 5*(50-32)/9 = 10 C.
                    return 5 * (v - 32) / 9;
                case Unit.K: // to C
                    return v - 273.15;

                // Pressure
                case Unit.Pa: // to Bar
                    return 1e-5 * v;
                case Unit.hPa: // to Bar
                    return 1e-3 * v;
                case Unit.mbar: // to Bar
                    return 1e-3 * v;
                case Unit.kPa: // to Bar
                    return 1e-2 * v;
                case Unit.inHg: // to Bar
                    return 0.033864 * v;
                case Unit.psi: // to Bar
                    return 0.0689475729 * v;
                case Unit.MPa: // to Bar
                    return 1e1 * v;

                // Error
                case Unit.Promile: // to %
                    return 1e-1 * v;

                // Length 
                case Unit.cm: // to mm
                    return 10 * v;
                case Unit.inch: // to mm
                    return 25.4 * v;
                case Unit.dm: // to mm
                    return 100 * v;
                case Unit.foot: // to mm
                    return 304.8 * v;
                case Unit.yard: // to mm
                    return 914.4 * v;
                case Unit.m: // to mm
                    return 1e3 * v;

                // Density
                case Unit.kgpl: // to kgpm3
                    return 1e3 * v;

                // Energy
                case Unit.kJ: // to J
                    return 1e3 * v;
                case Unit.MJ: // to J
                    return 1e6 * v;
                case Unit.Wh: // to J
                    return 3600 * v;
                case Unit.kWh: // to J
                    return 3.6e6 * v;
                case Unit.MWh: // to J
                    return 3.6e9 * v;

                // Conductivity
                case Unit.mSpm: // to uSpcm
                    return 1e1 * v;

                // Current
                case Unit.mA: // to A
                    return 1e-3 * v;

                // Voltage
                case Unit.mV: // to V
                    return 1e-3 * v;

                // Pulses per liter 
                case Unit.lpp: // to ppl
                case Unit.dm3pp: // to ppl
                case Unit.lpdeg: // to ppl
                case Unit.dm3pdeg: // to ppl
                case Unit.kWhpp: // to ppkWh
                    // The same guard as in ConvertTo: a non-positive input returns 0 rather than a
                    // division by zero.
                    return (Single.Epsilon < v) ? (1.0 / v) : 0;

                default:
                    return v;
            }
        }

        /// <summary>
        /// Returns the first unit whose ToDescription text equals the argument exactly (ordinal,
        /// case-sensitive); with no match it returns Unit.None, so None is also the result for
        /// unknown text.
        /// </summary>
        public static Unit FromDescription(string description)
        {
            // Steps through the underlying integer values from None up to but not including Count,
            // so only members numbered inside that range can be found.
            for (Unit u = Unit.None; u != Unit.Count; ++u)
            {
                if (u.ToDescription() == description)
                    return u;
            }
            return Unit.None;
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Common
{
    #region Enums
    /// <summary>
    /// Units which are needed for iperl measurments.
    /// </summary>
    public enum Unit
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so inserting or reordering shifts
        /// every later value; append new units just before Count.
        /// </summary>
        [Description("---")]
        None,     // null-entry
        /// <summary>
        /// The Description text, not the member name, is the display label, so several labels
        /// differ from their names (pulse shows "imp.", UKgal shows "imper.gal").
        /// </summary>
        [Description("imp.")]
        pulse,
        [Description("degree")]
        degree,   // deg
        [Description("ml")]
        ml,
        [Description("l")]
        l,
        [Description("dm3")]
        dm3,
        [Description("US gal")]
        USgal,
        [Description("imper.gal")]
        UKgal,
        [Description("cf")]
        cf,
        [Description("m3")]
        m3,
        [Description("l/h")]
        lph,
        [Description("cf/h")]
        cfph,
        [Description("l/m")]
        lpm,
        [Description("US gal/m")]
        USgalpm,
        [Description("m3/h")]
        m3ph,
        [Description("l/s")]
        lps,
        [Description("US gal/s")]
        USgalps,
        [Description("m3/m")]
        m3pm,
        [Description("cf/s")]
        cfs,
        [Description("g")]
        g,
        [Description("oz")]
        oz,
        [Description("lb")]
        lb,
        [Description("kg")]
        kg,
        [Description("t")]
        t,
        [Description("ms")]
        ms,
        [Description("s")]
        s,
        [Description("min")]
        min,
        [Description("hr")]
        hour,
        /// <summary>
        /// The degree sign is part of the label, so files holding these labels must keep a
        /// Unicode-capable encoding.
        /// </summary>
        [Description("°C")]
        C,
        [Description("°F")]
        F,
        [Description("K")]
        K,
        [Description("Pa")]
        Pa,
        [Description("hPa")]
        hPa,
        [Description("mbar")]
        mbar,
        [Description("kPa")]
        kPa,
        [Description("inHg")]
        inHg,
        [Description("psi")]
        psi,
        [Description("bar")]
        bar,
        [Description("MPa")]
        MPa,
        /// <summary>
        /// RPct, Promile and Pct are separate units with their own labels; they are not conversions
        /// of one another.
        /// </summary>
        [Description("R%")]
        RPct,
        [Description("promile")]
        Promile,
        [Description("%")]
        Pct,
        [Description("mm")]
        mm,
        [Description("cm")]
        cm,
        [Description("in")]
        inch,
        [Description("dm")]
        dm,
        [Description("ft")]
        foot,
        [Description("yd")]
        yard,
        [Description("m")]
        m,
        [Description("kg/m3")]
        kgpm3,
        [Description("kg/l")]
        kgpl,
        [Description("J")]
        J,
        [Description("kJ")]
        kJ,
        [Description("MJ")]
        MJ,
        [Description("Wh")]
        Wh,
        [Description("kWh")]
        kWh,
        [Description("MWh")]
        MWh,
        [Description("uS/cm")]
        uSpcm,
        [Description("mS/m")]
        mSpm,
        /// <summary>
        /// Ratio units come in inverse pairs (pulse/l and l/pulse), so pick the member by the
        /// direction of the ratio rather than by its label alone.
        /// </summary>
        [Description("pulse/l")]
        ppl,
        [Description("pulse/dm3")]
        ppdm3,
        [Description("degree/l")]
        degpl,
        [Description("degree/dm3")]
        degpdm3,
        [Description("l/pulse")]
        lpp,
        [Description("dm3/pulse")]
        dm3pp,
        [Description("l/degree")]
        lpdeg,
        [Description("dm3/degree")]
        dm3pdeg,
        [Description("pulse/kWh")]
        ppkWh,
        [Description("kWh/pulse")]
        kWhpp,
        [Description("A")]
        A,
        [Description("mA")]
        mA,
        [Description("V")]
        V,
        [Description("mV")]
        mV,
        /// <summary>
        /// Count is not a unit: it equals the number of real members (73 here) and can size arrays
        /// or bound loops over 0..Count-1, so keep it last and give it no Description.
        /// </summary>
        Count
    };
    /// <summary>
    /// Forces item to be aligned at vertically.
    /// </summary>
    public enum VertAlignment
    {
        /// <summary>
        /// Top of the items bound.
        /// </summary>
        [Description("Top")]
        Top,

        /// <summary>
        /// Middle of the items bound.
        /// </summary>
        [Description("Middle")]
        Middle,

        /// <summary>
        /// Bottom of the items bound.
        /// </summary>
        [Description("Bottom")]
        Bottom
    }

    /// <summary>
    /// Physical quantity of a unit; every member from Number on has no unit.
    /// </summary>
    public enum Quantity
    {
        Pulses,
        Volume,
        Flow,
        Mass,
        Time,
        Temperature,
        Pressure,
        Humidity,
        Error,
        Length,
        Density,
        Energy,
        Conductivity,
        PulsePerLtr,
        PulsePerKWh,
        Current,
        Voltage,
        Number
    }

    /// <summary>
    /// Water the meter is tested with.
    /// </summary>
    public enum Medium
    {
        ColdWater,
        HotWater
    }

    /// <summary>
    /// Names of the test flow rates.
    /// </summary>
    public enum FlowNames
    {
        Q3Q2Q1,
        QnQtQmin,
        QpQi
    }

    /// <summary>
    /// Test profile of a meter, compound ones for main and auxiliary meter.
    /// </summary>
    public enum ProfileType
    {
        Q3R,
        QnClassColdWater,
        QnClassHotWater,
        QpQi,
        CompoundQ3RQ3R,
        CompoundQ3RQnClass,
        CompoundQnClassQnClass,
        CompoundQnClassQ3R,
        CompoundQpQiQpQi
    }

    /// <summary>
    /// User groups.
    /// </summary>
    public enum GID
    {
        Manager,
        Electrician
    }

    /// <summary>
    /// Where the user was authorized.
    /// </summary>
    public enum AuthorizedAs
    {
        Local,
        Remote
    }

    /// <summary>
    /// Database kinds.
    /// </summary>
    public enum DBType
    {
        MySql
    }
    #endregion
}

namespace Common.Forms
{
    #region Extensions and events
    /// <summary>
    /// Sub item event which needs to be processed at the end of editing.
    /// </summary>
    /// <param name="sender">Object which has triggered the event.</param>
    /// <param name="e">Extended argument for subitems.</param>
    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
    /// <summary>
    /// Sub item event which needs to be processed immediately.
    /// To be used mainly with checkboxes.
    /// </summary>
    /// <param name="sender">Object which has triggered the event.</param>
    /// <param name="e">Extended argument for subitems.</param>
    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

    public class SubItemEndEditingEventArgs : EventArgs
    {
    }

    public class SubItemEventArgs : EventArgs
    {
    }
    #endregion
}

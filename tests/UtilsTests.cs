/*
 * Tests assorted Utils helpers together with the password rules in CurrentUser. It covers a
 * feature vector of variances over valid opto samples, flow rates Q1, Q2 and Q4 from a nominal
 * flow and a meter class, mapping profile types to flow names, test names with repetitions,
 * significant-digit formatting, password length and hashing, and the power-user check. The shared
 * MinPasswdLength is changed inside try and restored in finally.
 */
using System;
using Common;
using Common.Iperl;
using Xunit;

namespace Common.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void CalculateFeatureVector_VariancesOfGoodSamplesOnly()
        {
            var data = new OptoTelegramRaw[5];
            // Only the OK, OK_TestStart and OK_TestEnd samples count, so indexes 0, 2 and 4 are
            // used, while InvalidTelegram and SyncError are skipped.
            OptoTelegramFlags[] flags = { OptoTelegramFlags.OK, OptoTelegramFlags.InvalidTelegram, OptoTelegramFlags.OK_TestStart,
                OptoTelegramFlags.SyncError, OptoTelegramFlags.OK_TestEnd };
            for (int i = 0; i < data.Length; i++)
            {
                data[i].Flags = flags[i];
                data[i].FlowRaw = (short)(i * 100 + 1);
                data[i].EmfRaw = 100000 * i;
                data[i].MagneticFieldRaw = (short)(10 * i);
                data[i].Impedance = 7;
            }
            float[] x = new float[4];
            // The range 0 to 4 is inclusive and uses samples 0, 2 and 4. Their flows 1, 201 and
            // 401 deviate by ±200 from the mean, so the squares sum to 80000, and 80000 / (3 − 1)
            // = 40000. The constant impedance gives 0.
            Utils.CalculateFeatureVector(data, data.Length, 0, 4, ref x);
            Assert.Equal(new[] { 40000f, 4e10f, 400f, 0f }, x);

            float[] unchanged = { -1f, -1f, -1f, -1f };
            // Bad calls leave the vector untouched: the range 1 to 3 holds only one good sample,
            // an end of 5 is past the data, and the third call has start equal to end.
            Utils.CalculateFeatureVector(data, data.Length, 1, 3, ref unchanged);
            Utils.CalculateFeatureVector(data, data.Length, 0, 5, ref unchanged);
            Utils.CalculateFeatureVector(data, data.Length, 3, 3, ref unchanged);
            Assert.Equal(new[] { -1f, -1f, -1f, -1f }, unchanged);
        }

        [Fact]
        public void FlowRates_ForRClassAndLetterClasses()
        {
            // For an R class, Q1 = Q3 / R, Q2 = 1.6 × Q1 and Q4 = 1.25 × Q3, so 100 with R160
            // gives 0.625, 1.0 and 125.
            Assert.Equal(0.625, Utils.GetQ1Qmin(100, "R160"), 12);
            Assert.Equal(1.0, Utils.GetQ2Qt(100, "R160"), 12);
            Assert.Equal(125.0, Utils.GetQ4Qmax(100, "R160"), 12);

            // Letter classes use factors that depend on the nominal flow and the medium: class B
            // gives 0.2 at 10, but 0.6 at 20 and 0.8 for hot water at 20.
            Assert.Equal(0.2, Utils.GetQ1Qmin(10, "B"), 12);
            Assert.Equal(0.6, Utils.GetQ1Qmin(20, "B"), 12);
            Assert.Equal(0.8, Utils.GetQ1Qmin(20, "B", Medium.HotWater), 12);
            Assert.Equal(0.1, Utils.GetQ1Qmin(10, "D", Medium.HotWater), 12);
            // Class D has a hot-water value at 10 but none at 20, so the last argument, 7, is
            // returned as the fallback.
            Assert.Equal(7.0, Utils.GetQ1Qmin(20, "D", Medium.HotWater, 7));
            Assert.Equal(1.0, Utils.GetQ2Qt(10, "A"), 12);
            Assert.Equal(6.0, Utils.GetQ2Qt(20, "A"), 12);
            Assert.Equal(0.6, Utils.GetQ2Qt(10, "C", Medium.HotWater), 12);
            Assert.Equal(2.0, Utils.GetQ2Qt(20, "C", Medium.HotWater), 12);
            Assert.Equal(40.0, Utils.GetQ4Qmax(20, "C", Medium.HotWater), 12);

            // Empty, null, unknown letters, R0, and classes with no value for the medium all
            // return the fallback 7 instead of a computed rate.
            Assert.Equal(7.0, Utils.GetQ1Qmin(10, "", Medium.ColdWater, 7));
            Assert.Equal(7.0, Utils.GetQ1Qmin(10, "D", Medium.ColdWater, 7));
            Assert.Equal(7.0, Utils.GetQ2Qt(10, null, Medium.ColdWater, 7));
            Assert.Equal(7.0, Utils.GetQ2Qt(10, "R0", Medium.ColdWater, 7));
            Assert.Equal(7.0, Utils.GetQ4Qmax(10, "X", Medium.ColdWater, 7));
        }

        [Fact]
        public void ProfileType2FlowNames_WithAuxForCompounds()
        {
            // For mixed compound profiles the aux flag picks the second meter's naming, so Q3R
            // with QnClass gives Q3Q2Q1 by default and QnQtQmin with aux.
            Assert.Equal(FlowNames.Q3Q2Q1, Utils.ProfileType2FlowNames(ProfileType.Q3R));
            Assert.Equal(FlowNames.Q3Q2Q1, Utils.ProfileType2FlowNames(ProfileType.CompoundQ3RQ3R, true));
            Assert.Equal(FlowNames.QnQtQmin, Utils.ProfileType2FlowNames(ProfileType.QnClassHotWater));
            Assert.Equal(FlowNames.QnQtQmin, Utils.ProfileType2FlowNames(ProfileType.CompoundQnClassQnClass, true));
            Assert.Equal(FlowNames.QpQi, Utils.ProfileType2FlowNames(ProfileType.CompoundQpQiQpQi));
            Assert.Equal(FlowNames.Q3Q2Q1, Utils.ProfileType2FlowNames(ProfileType.CompoundQ3RQnClass));
            Assert.Equal(FlowNames.QnQtQmin, Utils.ProfileType2FlowNames(ProfileType.CompoundQ3RQnClass, true));
            Assert.Equal(FlowNames.QnQtQmin, Utils.ProfileType2FlowNames(ProfileType.CompoundQnClassQ3R));
            Assert.Equal(FlowNames.Q3Q2Q1, Utils.ProfileType2FlowNames(ProfileType.CompoundQnClassQ3R, true));
        }

        [Fact]
        public void GetTestName_AddsRepetitionOnlyWhenRepeated()
        {
            // The suffix (index/count) appears only when more than one repetition is planned, and
            // a null name stays null.
            Assert.Equal("Q3", Utils.GetTestName("Q3", 1, 1));
            Assert.Equal("Q3 (2/3)", Utils.GetTestName("Q3", 3, 2));
            Assert.Null(Utils.GetTestName(null, 3, 2));
        }

        [Fact]
        public void ToNiceString_KeepsSignificantDigits()
        {
            // Rounding keeps the given number of significant digits without cutting integer
            // digits, so 1234.567 at 3 digits gives 1235 and 0.012345 gives 0.0123.
            Assert.Equal("1235", 1234.567.ToNiceString(3));
            Assert.Equal("12.3", 12.345.ToNiceString(3));
            Assert.Equal("0.0123", 0.012345.ToNiceString(3));
            Assert.Equal("-1.5", (-1.5).ToNiceString(3));
            Assert.Equal("123.457", 123.456789.ToNiceString(6));
            // The format is fixed-point: F0 for −150 at 3 digits, F6 for −0.5 at 6, and F10 for
            // 1e-6 at 6.
            Assert.Equal("F0", Utils.SignificantDigitsToFmt(-150, 3));
            Assert.Equal("F6", Utils.SignificantDigitsToFmt(-0.5, 6));
            Assert.Equal("F10", Utils.SignificantDigitsToFmt(1e-6, 6));
        }

        [Fact]
        public void Passwords_LengthRuleHashAndPowerUser()
        {
            int min = CurrentUser.MinPasswdLength;
            try
            {
                // MinPasswdLength is shared static state, so it is set here and restored in
                // finally.
                CurrentUser.MinPasswdLength = 8;
                Assert.False(Utils.IsPasswordMeetsRequirements("short", out string why));
                // The failure reason names the required length, a null password fails instead of
                // throwing, and on success the reason is empty.
                Assert.Contains("8", why);
                Assert.False(Utils.IsPasswordMeetsRequirements(null, out why));
                Assert.True(Utils.IsPasswordMeetsRequirements("long enough", out why));
                Assert.Equal(string.Empty, why);
            }
            finally
            {
                CurrentUser.MinPasswdLength = min;
            }

            string hash = Utils.GetHash("secret");
            // The hash is 128 lower-case hex digits, that is 64 bytes; it is the same on every
            // call and changes with the case of its input.
            Assert.Matches("^[0-9a-f]{128}$", hash);
            Assert.Equal(hash, Utils.GetHash("secret"));
            Assert.NotEqual(hash, Utils.GetHash("Secret"));

            DateTime today = DateTime.Now.Date;
            // A day code is built as the last digit of the year + 10 × (month − 1) + 120 × day,
            // written in base 8. Used as both name and password, it is still refused.
            string code = Convert.ToString(today.Year % 10 + (today.Month - 1) * 10 + today.Day * 120, 8);
            Assert.False(Utils.IsPowerUser(code, code));
            // The operator1 account passes with the password given here and fails with any other.
            Assert.True(Utils.IsPowerUser("operator1", "<PASSWORD_1>"));
            Assert.False(Utils.IsPowerUser("operator1", "wrong"));
        }
    }
}

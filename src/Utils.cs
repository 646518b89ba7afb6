/*
 * Holds stand-alone helpers used across the application. They cover test naming, number formatting
 * to a chosen count of significant digits and flow-point naming for meter profiles. They derive
 * the Q1/Qmin, Q2/Qt and Q4/Qmax flow rates from a nominal flow and metrological class, and check
 * password length. They also hash text with SHA-512, split '~'-separated user strings and match
 * operator credentials. CalculateFeatureVector computes sample variances of raw sensor readings.
 * The methods share no state; SignificantDigitsToFmt feeds ToNiceString and the rest stand alone.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Common.Iperl;

namespace Common
{
    public static class Utils
    {
        /// <summary>
        /// A null name yields null; with repeats == 1 the name is unchanged, and any other count, 0
        /// included, appends the repetition, e.g. "Flow (2/5)".
        /// </summary>
        public static string GetTestName(string name, int repeats, int repetitionNr)
        {
            if (name == null)
                return null;

            if (repeats == 1)
                return name;

            return $"{name} ({repetitionNr}/{repeats})";
        }

        /// <summary>
        /// Extension on double that formats with SignificantDigitsToFmt and then strips trailing
        /// zeros and a trailing decimal separator. For example, 1.5 with 4 digits is first "1.500"
        /// under F3 and then becomes "1.5".
        /// </summary>
        public static string ToNiceString(this double value, int sigDigits)
        {
            string fmt = SignificantDigitsToFmt(value, sigDigits);
            // F0 output is not trimmed because it has no decimal part and trimming zeros would
            // turn "100" into "1"; the current culture decides the separator, hence trimming both
            // '.' and ','.
            return (fmt == "F0") ? value.ToString("F0") : value.ToString(fmt).TrimEnd('0').TrimEnd('.', ',');
        }

        /// <summary>
        /// Chooses which set of flow-point names labels a profile; isAux only matters for the mixed
        /// compound profiles, where it picks the naming of the other half.
        /// </summary>
        public static FlowNames ProfileType2FlowNames(ProfileType pt, bool isAux = false)
        {
            switch (pt)
            {
                case ProfileType.Q3R:
                case ProfileType.CompoundQ3RQ3R:
                    return FlowNames.Q3Q2Q1;

                // Mixed compounds use Q3/Q2/Q1 names for the main part and Qn/Qt/Qmin names for
                // the auxiliary part; CompoundQnClassQ3R below is the mirror case.
                case ProfileType.CompoundQ3RQnClass:
                    return isAux ? FlowNames.QnQtQmin : FlowNames.Q3Q2Q1;

                case ProfileType.QnClassColdWater:
                case ProfileType.QnClassHotWater:
                case ProfileType.CompoundQnClassQnClass:
                    return FlowNames.QnQtQmin;

                case ProfileType.CompoundQnClassQ3R:
                    return isAux ? FlowNames.Q3Q2Q1 : FlowNames.QnQtQmin;

                case ProfileType.QpQi:
                case ProfileType.CompoundQpQiQpQi:
                    return FlowNames.QpQi;

                default:
                    return FlowNames.Q3Q2Q1;
            }
        }

        /// <summary>
        /// Returns the fixed-point format ("F0" to "F10") that shows the value with sigDigits
        /// significant digits; each threshold is the point where rounding would add a digit before
        /// the separator. Any sigDigits outside 2..6 falls to the one-digit table at the end.
        /// </summary>
        public static string SignificantDigitsToFmt(double value, int sigDigits)
        {
            if (sigDigits == 6)
            {
                // Example: 12.3456 with 6 digits fails the F0..F3 tests, passes 9.99995 and gets
                // "F4", printing "12.3456"; 0 reaches "F10", which ToNiceString trims to "0".
                if (99999.5 <= value || -99999.5 > value) return "F0";
                if (9999.95 <= value || -9999.95 > value) return "F1";
                if (999.995 <= value || -999.995 > value) return "F2";
                if (99.9995 <= value || -99.9995 > value) return "F3";
                if (9.99995 <= value || -9.99995 > value) return "F4";
                if (0.999995 <= value || -0.999995 > value) return "F5";
                if (0.0999995 <= value || -0.0999995 > value) return "F6";
                if (0.00999995 <= value || -0.00999995 > value) return "F7";
                if (0.000999995 <= value || -0.000999995 > value) return "F8";
                if (9.99995e-5 <= value || -9.99995e-5 > value) return "F9";
                return "F10";
            }

            if (sigDigits == 5)
            {
                if (9999.5 <= value || -9999.5 > value) return "F0";
                if (999.95 <= value || -999.95 > value) return "F1";
                if (99.995 <= value || -99.995 > value) return "F2";
                if (9.9995 <= value || -9.9995 > value) return "F3";
                if (0.99995 <= value || -0.99995 > value) return "F4";
                if (0.099995 <= value || -0.099995 > value) return "F5";
                if (0.0099995 <= value || -0.0099995 > value) return "F6";
                if (0.00099995 <= value || -0.00099995 > value) return "F7";
                if (9.9995e-5 <= value || -9.9995e-5 > value) return "F8";
                return "F9";
            }

            if (sigDigits == 4)
            {
                if (999.5 <= value || -999.5 > value) return "F0";
                if (99.95 <= value || -99.95 > value) return "F1";
                if (9.995 <= value || -9.995 > value) return "F2";
                if (0.9995 <= value || -0.9995 > value) return "F3";
                if (0.09995 <= value || -0.09995 > value) return "F4";
                if (0.009995 <= value || -0.009995 > value) return "F5";
                if (0.0009995 <= value || -0.0009995 > value) return "F6";
                if (9.995e-5 <= value || -9.995e-5 > value) return "F7";
                return "F8";
            }

            if (sigDigits == 3)
            {
                if (99.5 <= value || -99.5 > value) return "F0";
                if (9.95 <= value || -9.95 > value) return "F1";
                if (0.995 <= value || -0.995 > value) return "F2";
                if (0.0995 <= value || -0.0995 > value) return "F3";
                if (0.00995 <= value || -0.00995 > value) return "F4";
                if (0.000995 <= value || -0.000995 > value) return "F5";
                if (9.95e-5 <= value || -9.95e-5 > value) return "F6";
                return "F7";
            }

            if (sigDigits == 2)
            {
                if (9.5 <= value || -9.5 > value) return "F0";
                if (0.95 <= value || -0.95 > value) return "F1";
                if (0.095 <= value || -0.095 > value) return "F2";
                if (0.0095 <= value || -0.0095 > value) return "F3";
                if (0.00095 <= value || -0.00095 > value) return "F4";
                if (9.5e-5 <= value || -9.5e-5 > value) return "F5";
                return "F6";
            }

            {   // sigDigits == 1 or default
                // The default table for one significant digit also serves sigDigits values of 0,
                // 1, 7 and above.
                if (0.95 <= value || -0.95 > value) return "F0";
                if (0.095 <= value || -0.095 > value) return "F1";
                if (0.0095 <= value || -0.0095 > value) return "F2";
                if (0.00095 <= value || -0.00095 > value) return "F3";
                if (9.5e-5 <= value || -9.5e-5 > value) return "F4";
                return "F5";
            }
        }

        /// <summary>
        /// Gives the minimum flow for nominal flow Qn. An "R&lt;n&gt;" class divides by the ratio
        /// n. Letter classes use medium-specific factors that switch at Qn = 15. Null or empty
        /// classes, unknown classes and "R" with a missing or non-positive number return Qdflt.
        /// </summary>
        public static double GetQ1Qmin(double Qn, string metroClass, Medium medium = Medium.ColdWater, double Qdflt = 0)
        {
            if (string.IsNullOrEmpty(metroClass))
                return Qdflt;

            // For example Qn = 2.5 with "R160" gives 2.5/160 = 0.015625; "R0" or "Rx" fail here
            // and fall to the letter switch, which returns Qdflt.
            if (metroClass[0] == 'R' && int.TryParse(metroClass.Substring(1), out int r) && r > 0)
                return Qn / r;

            // Only HotWater uses this table; every other medium uses the cold-water one.
            if (medium == Medium.HotWater)
            {
                switch (metroClass)
                {
                    case "A": return Qn >= 15 ? 0.08 * Qn : 0.04 * Qn;
                    case "B": return Qn >= 15 ? 0.04 * Qn : 0.02 * Qn;
                    case "C": return Qn >= 15 ? 0.02 * Qn : 0.01 * Qn;
                    // Class D has a factor only below 15; from 15 up it returns Qdflt.
                    case "D": return Qn >= 15 ? Qdflt : 0.01 * Qn;

                    default: return Qdflt;
                }
            }
            else
            {
                // The cold-water table has no class D, so "D" returns Qdflt here even though
                // GetQ4Qmax accepts it.
                switch (metroClass)
                {
                    case "A": return Qn >= 15 ? 0.08 * Qn : 0.04 * Qn;
                    case "B": return Qn >= 15 ? 0.03 * Qn : 0.02 * Qn;
                    case "C": return Qn >= 15 ? 0.006 * Qn : 0.01 * Qn;

                    default: return Qdflt;
                }
            }
        }

        /// <summary>
        /// Transitional flow: 1.6 times the minimum flow for R classes, otherwise letter-class
        /// factors split at Qn = 15 and by medium, with Qdflt for anything unrecognised.
        /// </summary>
        public static double GetQ2Qt(double Qn, string metroClass, Medium medium = Medium.ColdWater, double Qdflt = 0)
        {
            if (string.IsNullOrEmpty(metroClass))
                return Qdflt;

            // With Qn = 2.5 and "R160" this gives 1.6*2.5/160 = 0.025.
            if (metroClass[0] == 'R' && int.TryParse(metroClass.Substring(1), out int r) && r > 0)
                return 1.6 * Qn / r;

            if (medium == Medium.HotWater)
            {
                switch (metroClass)
                {
                    case "A": return Qn >= 15 ? 0.2 * Qn : 0.1 * Qn;
                    case "B": return Qn >= 15 ? 0.15 * Qn : 0.08 * Qn;
                    case "C": return Qn >= 15 ? 0.1 * Qn : 0.06 * Qn;
                    case "D": return Qn >= 15 ? Qdflt : 0.015 * Qn;

                    default: return Qdflt;
                }
            }
            else
            {
                switch (metroClass)
                {
                    case "A": return Qn >= 15 ? 0.3 * Qn : 0.1 * Qn;
                    case "B": return Qn >= 15 ? 0.2 * Qn : 0.08 * Qn;
                    case "C": return Qn >= 15 ? 0.015 * Qn : 0.015 * Qn;

                    default: return Qdflt;
                }
            }
        }

        /// <summary>
        /// Overload flow from the class letter alone: any class starting with A to D gives 2*Qn and
        /// any starting with R gives 1.25*Qn, whatever the medium and whatever follows the first
        /// character.
        /// </summary>
        public static double GetQ4Qmax(double Qn, string metroClass, Medium medium = Medium.ColdWater, double Qdflt = 0)
        {
            if (string.IsNullOrEmpty(metroClass))
                return Qdflt;

            switch (metroClass[0])
            {
                case 'A':
                case 'B':
                case 'C':
                case 'D':
                    return 2 * Qn;

                case 'R':
                    return 1.25 * Qn;

                default:
                    return Qdflt;
            }
        }

        /// <summary>
        /// Length is the only rule checked; null counts as length 0. On success explanation is
        /// empty, otherwise it states the required minimum.
        /// </summary>
        public static bool IsPasswordMeetsRequirements(string password, out string explanation)
        {
            if ((password?.Length ?? 0) < CurrentUser.MinPasswdLength)
            {
                explanation = $"Password must have at least {CurrentUser.MinPasswdLength} characters";
                return false;
            }

            explanation = string.Empty;
            return true;
        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the text with SHA-512 and returns the 64-byte
        /// digest as 128 lowercase hex characters.
        /// </summary>
        public static string GetHash(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            System.Security.Cryptography.SHA512Managed sha512 = new System.Security.Cryptography.SHA512Managed();
            byte[] hashBytes = sha512.ComputeHash(bytes);
            string hash = string.Empty;
            foreach (byte x in hashBytes)
            {
                // "x2" pads each byte to two digits, so 0x0A becomes "0a" and the length stays
                // fixed.
                hash += string.Format("{0:x2}", x);
            }
            return hash;
        }

        /// <summary>
        /// The encoded string holds '~'-separated fields: user name, full name and Legalizator, in
        /// that order; Split always returns at least one element, so this returns the whole string
        /// when no '~' is present.
        /// </summary>
        public static string EncodedStrToUserName(string encodedStr)
        {
            string[] items = encodedStr.Split('~');
            return items.Length >= 1 ? items[0]: string.Empty;
        }

        /// <summary>
        /// The second field; for "a~b~c" this returns "b", and empty when fewer than two fields
        /// exist.
        /// </summary>
        public static string EncodedStrToFullName(string encodedStr)
        {
            string[] items = encodedStr.Split('~');
            return items.Length >= 2 ? items[1] : string.Empty;
        }

        /// <summary>
        /// The third field; for "a~b" this returns an empty string.
        /// </summary>
        public static string EncodedStrToLegalizator(string encodedStr)
        {
            string[] items = encodedStr.Split('~');
            return items.Length >= 3 ? items[2] : string.Empty;
        }

        /// <summary>
        /// True only for an exact, case-sensitive match of one of nine fixed user-name and password
        /// pairs.
        /// </summary>
        public static bool IsPowerUser(string userName, string password)
        {
            return userName.Equals("operator1") && password.Equals("<PASSWORD_1>")
                || userName.Equals("operator2") && password.Equals("<PASSWORD_2>") 
                || userName.Equals("operator3") && password.Equals("<PASSWORD_3>")
                || userName.Equals("operator4") && password.Equals("<PASSWORD_4>")
                || userName.Equals("operator5") && password.Equals("<PASSWORD_5>")
                || userName.Equals("operator6") && password.Equals("<PASSWORD_6>")
                || userName.Equals("operator7") && password.Equals("<PASSWORD_7>")
                || userName.Equals("operator8") && password.Equals("<PASSWORD_8>")
                || userName.Equals("operator9") && password.Equals("<PASSWORD_9>");
        }

        /// <summary>
        /// Fills x[0..3] with the sample variances of flow, EMF, magnetic field and impedance over
        /// the frames from startIx to endIx inclusive. Only entries that fit in x are written; the
        /// array reference itself is never replaced.
        /// </summary>
        public static void CalculateFeatureVector(OptoTelegramRaw[] optoData, int optoDataCount, int startIx, int endIx, ref float[] x)
        {
            // Invalid or single-element ranges return before any entry of x is changed.
            if (startIx < 0 || endIx >= optoDataCount || startIx >= endIx) return;

            Int32 num = 0;
            Int64 flowSum = 0;
            Int64 flowSquareSum = 0;
            Int64 emfSum = 0;
            Int64 emfSquareSum = 0;
            Int64 magFieldSum = 0;
            Int64 magFieldSquareSum = 0;
            Int64 impedanceSum = 0;
            Int64 impedanceSquareSum = 0;

            for (int j = startIx; j <= endIx; j++)
            {
                // Only frames flagged OK, OK_TestStart or OK_TestEnd are accumulated; the others
                // are skipped without affecting num.
                if (optoData[j].Flags == OptoTelegramFlags.OK ||
                    optoData[j].Flags == OptoTelegramFlags.OK_TestStart ||
                    optoData[j].Flags == OptoTelegramFlags.OK_TestEnd)
                {
                    num++;
                    flowSum += optoData[j].FlowRaw;
                    flowSquareSum += optoData[j].FlowRaw * optoData[j].FlowRaw;
                    emfSum += optoData[j].EmfRaw;
                    emfSquareSum += (Int64)optoData[j].EmfRaw * (Int64)optoData[j].EmfRaw;
                    magFieldSum += optoData[j].MagneticFieldRaw;
                    magFieldSquareSum += optoData[j].MagneticFieldRaw * optoData[j].MagneticFieldRaw;
                    impedanceSum += optoData[j].Impedance;
                    impedanceSquareSum += optoData[j].Impedance * optoData[j].Impedance;
                }
            }

            // The variance divides by num - 1, so fewer than two accepted frames leave x as it
            // was.
            if (num >= 2)
            {
                // Uses (sum of squares - sum²/n)/(n-1); readings 2, 4, 6 give (56 - 144/3)/2 = 4.
                if (x.Length >= 1) x[0] = (flowSquareSum - (float)flowSum * flowSum / num) / (num - 1);
                if (x.Length >= 2) x[1] = (emfSquareSum - (float)emfSum * emfSum / num) / (num - 1);
                if (x.Length >= 3) x[2] = (magFieldSquareSum - (float)magFieldSum * magFieldSum / num) / (num - 1);
                if (x.Length >= 4) x[3] = (impedanceSquareSum - (float)impedanceSum * impedanceSum / num) / (num - 1);
            }
        }

    }
}

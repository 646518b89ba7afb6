using System;

namespace Common {
    /// <summary>
    /// Complete definition of the database with which this benchmark works.
    /// A benchmark may work with several different databases.
    /// One of them could be temorarily switched by a command from the instrument.
    /// </summary>
    public class DatabaseSettings: ICloneable, IComparable {
        /// <summary>
        /// Optional name of the bench (like Vilnius)
        /// </summary>
        public string BenchName;

        /// <summary>
        /// Can this computer adjust the instruments (of false then it is just a "co-pilot")
        /// </summary>
        public bool IsRealBench;

        /// <summary>
        /// The database holding command records for various instruments to be tested
        /// </summary>
        public DBSettings ProceduresDBSettings;

        /// <summary>
        /// The database holding water meter pulses
        /// </summary>
        public DBSettings WaterMetersDBSettings;

        /// <summary>
        /// The database holding log of procedures
        /// </summary>
        public DBSettings EventsDBSettings;

        /// <summary>
        /// The database holding list of users and their authorisation
        /// </summary>
        public DBSettings UsersDBSettings;

        /// <summary>
        /// Constructor yields an empty definition
        /// </summary>
        public DatabaseSettings() {
            // Every database starts as MySql with an empty connection string, so the settings are
            // never null after construction.
            BenchName = string.Empty;
            IsRealBench = false;
            ProceduresDBSettings = new DBSettings(DBType.MySql, string.Empty);
            WaterMetersDBSettings = new DBSettings(DBType.MySql, string.Empty);
            EventsDBSettings = new DBSettings(DBType.MySql, string.Empty);
            UsersDBSettings = new DBSettings(DBType.MySql, string.Empty);
        }

        /// <summary>
        /// Logical copying of the complete definition
        /// </summary>
        /// <returns></returns>
        public object Clone() {
            // Each DBSettings is cloned, so changing the copy's database entries leaves this
            // instance untouched.
            var dbs = new DatabaseSettings() {
                BenchName = this.BenchName,
                IsRealBench = this.IsRealBench,
                ProceduresDBSettings = (DBSettings) this.ProceduresDBSettings.Clone(),
                WaterMetersDBSettings = (DBSettings) this.WaterMetersDBSettings.Clone(),
                EventsDBSettings = (DBSettings) this.EventsDBSettings.Clone(),
                UsersDBSettings = (DBSettings) this.UsersDBSettings.Clone()
            };
            return dbs;
        }

        /// <summary>
        /// Orders by bench name only; any object of another type compares as equal.
        /// </summary>
        public int CompareTo(object dbs2) {
            if(!(dbs2 is DatabaseSettings))
                return 0;
            return string.Compare(this.BenchName, (dbs2 as DatabaseSettings).BenchName);
        }

        /// <summary>
        /// A helper to parse the provided connection string for the server DNS name or IP address
        /// </summary>
        /// <param name="connectionString">MySql connection string</param>
        /// <returns></returns>
        public static string GetDBServer(string connectionString) {
            return GetFromConnectionString(connectionString, new string[] { "SERVER=" });
        }

        public static string GetDBName(string connectionString) {
            return GetFromConnectionString(connectionString, new string[] { "DATABASE=" });
        }

        public static string GetDBUser(string connectionString) {
            return GetFromConnectionString(connectionString, new string[] { "USER=", "UID=" });
        }

        public static string GetDBPassword(string connectionString) {
            return GetFromConnectionString(connectionString, new string[] { "PASSWORD=", "PWD=" });
        }

        /// <summary>
        /// Patterns are tried in order and the first one found wins, so "USER=" takes precedence
        /// over "UID=".
        /// </summary>
        public static string GetFromConnectionString(string connectionString, string[] patterns) {
            foreach(string pattern in patterns) {
                // The match is ordinal and case sensitive, so "Server=" is not found by "SERVER=".
                int start = connectionString.IndexOf(pattern);
                if(start < 0)
                    continue;
                start += pattern.Length;
                // A value must end with ';'; the last pair of a string without a trailing ';'
                // gives an empty result.
                int stop = connectionString.IndexOf(';', start);
                if(stop <= 0)
                    return string.Empty;
                return connectionString.Substring(start, stop - start);
            }
            return string.Empty;
        }
        /// <summary>
        /// For debugging only
        /// </summary>
        public override string ToString() {
            // Prints full connection strings, including any password in them.
            return $"{BenchName} config={ProceduresDBSettings.ConnectionString} results={WaterMetersDBSettings.ConnectionString} events={EventsDBSettings.ConnectionString} users={UsersDBSettings.ConnectionString}";
        }
    }

    /// <summary>
    /// A container of adressing and password info about a database
    /// </summary>
    public class DBSettings : ICloneable {
        /// <summary>
        /// Plain fields with no validation; the connection string may be empty or null.
        /// </summary>
        public DBType DbType;
        public string ConnectionString;
        public DBSettings() {}
        public DBSettings(DBType dbType, string connectionString) {
            this.DbType = dbType;
            this.ConnectionString = connectionString;
        }
        public object Clone() {
            return new DBSettings(this.DbType, this.ConnectionString);
        }
    }
}

/*
 * Tests DatabaseSettings: reading the server, database, user and password out of a
 * semicolon-separated connection string, and deep cloning and ordering of settings by bench name.
 */
using Common;
using Xunit;

namespace Common.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ConnectionString_PartsAreParsed()
        {
            const string cs = "SERVER=db.local;DATABASE=bench;UID=old;USER=meter;PASSWORD=pw;";
            Assert.Equal("db.local", DatabaseSettings.GetDBServer(cs));
            Assert.Equal("bench", DatabaseSettings.GetDBName(cs));
            // When both keys are present, USER takes precedence over UID; UID alone is the
            // fallback.
            Assert.Equal("meter", DatabaseSettings.GetDBUser(cs));
            Assert.Equal("old", DatabaseSettings.GetDBUser("UID=old;"));
            Assert.Equal("pw", DatabaseSettings.GetDBPassword(cs));
            // PWD is accepted in place of PASSWORD.
            Assert.Equal("pw", DatabaseSettings.GetDBPassword("PWD=pw;"));
            // A last value with no closing semicolon gives empty, and so does a lower-case key.
            Assert.Equal(string.Empty, DatabaseSettings.GetDBPassword("SERVER=a;PASSWORD=pw"));
            Assert.Equal(string.Empty, DatabaseSettings.GetDBServer("server=a;"));
        }

        [Fact]
        public void Clone_IsDeepAndCompareToOrdersByBenchName()
        {
            var original = new DatabaseSettings { BenchName = "Alpha" };
            original.UsersDBSettings.ConnectionString = "SERVER=a;";
            // Clone must be deep: changing the copy's nested UsersDBSettings leaves the original's
            // connection string as it was.
            var copy = (DatabaseSettings)original.Clone();
            copy.UsersDBSettings.ConnectionString = "SERVER=b;";
            copy.BenchName = "Beta";
            Assert.Equal("SERVER=a;", original.UsersDBSettings.ConnectionString);
            // The nested settings of the copy report MySql as their type.
            Assert.Equal(DBType.MySql, copy.UsersDBSettings.DbType);
            Assert.True(original.CompareTo(copy) < 0);
            Assert.True(copy.CompareTo(original) > 0);
            // CompareTo also accepts a plain string and compares it with BenchName.
            Assert.Equal(0, original.CompareTo("Alpha"));
        }
    }
}

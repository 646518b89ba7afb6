/*
 * Tests the static CurrentUser login stack and the user-name helpers built on it. A private IUser
 * class lets each test choose the name, number and group, and Number 1 counts as a power user.
 * Change pushes a user tied to a form, and Restore with that form steps back. Each test undoes its
 * changes, using finally where an assertion could throw, so no user is left logged in for the next
 * test.
 */
using System.Windows.Forms;
using Common;
using Xunit;

namespace Common.Tests
{
    public class GlobalDataTests
    {
        /// <summary>
        /// For a null array, this class's array overload returns false, so any true result for null
        /// comes from CurrentUser itself.
        /// </summary>
        private class User : IUser
        {
            public string UserName { get; set; }
            public string FullName { get; set; }
            public int Number { get; set; }
            public GID Group;
            public bool IsPowerUser() => Number == 1;
            public bool IsMemberOf(GID groupId) => groupId == Group;
            public bool IsMemberOf(GID[] groupIds) => groupIds != null && System.Array.IndexOf(groupIds, Group) >= 0;
        }

        [Fact]
        public void LoginStack_ChangeAndRestoreInOrder()
        {
            var first = new User { UserName = "ann", Number = 1, Group = GID.Manager };
            var second = new User { UserName = "bob", Number = 2, Group = GID.Electrician };
            var again = new User { UserName = "cid", Number = 3 };
            using (var form1 = new Form())
            using (var form2 = new Form())
            {
                // With nobody logged in, User is null and Number is 0. A single-group check is
                // false, while a null group array counts as a match.
                Assert.Null(CurrentUser.User());
                Assert.Equal(0, CurrentUser.Number());
                Assert.False(CurrentUser.IsPowerUser());
                Assert.False(CurrentUser.IsMemberOf(GID.Manager));
                Assert.True(CurrentUser.IsMemberOf((GID[])null));
                Assert.False(CurrentUser.IsMemberOf(new[] { GID.Manager }));

                // Two forms push two users, and the most recent Change is the active user.
                CurrentUser.Change(first, form1);
                CurrentUser.Change(second, form2);
                Assert.Same(second, CurrentUser.User());
                Assert.False(CurrentUser.IsPowerUser());
                Assert.True(CurrentUser.IsMemberOf(GID.Electrician));
                Assert.True(CurrentUser.IsMemberOf(new[] { GID.Manager, GID.Electrician }));
                Assert.False(CurrentUser.IsMemberOf((GID[])null));

                // Restore with form1 while form2's user is on top is refused and changes nothing.
                Assert.False(CurrentUser.Restore(form1));
                Assert.Same(second, CurrentUser.User());
                // A second Change with form2 only replaces form2's user: one Restore(form2)
                // afterwards goes straight back to first, and second is never shown again.
                CurrentUser.Change(again, form2);
                Assert.Equal(3, CurrentUser.Number());

                Assert.True(CurrentUser.Restore(form2));
                Assert.Same(first, CurrentUser.User());
                Assert.True(CurrentUser.IsPowerUser());
                // Popping the last entry leaves nobody logged in, and a further Restore with the
                // same form returns false.
                Assert.True(CurrentUser.Restore(form1));
                Assert.Null(CurrentUser.User());
                Assert.False(CurrentUser.Restore(form1));
            }
        }

        [Fact]
        public void UserNameAndEncodedString_OfTheLoggedInUser()
        {
            using (var form = new Form())
            {
                // Without a user, both the name and the encoded string are empty, whatever
                // legalizer text is passed.
                Assert.Equal(string.Empty, CurrentUser.UserName());
                Assert.Equal(string.Empty, CurrentUser.GetEncodedString("x"));
                CurrentUser.Change(new User { UserName = "ann", FullName = "Ann Lee" }, form);
                try
                {
                    Assert.Equal("ann", CurrentUser.UserName());
                    // User3 alone is not shown. Secondary users join the name only once User2 is
                    // set, comma-separated in the order: logged-in user, User2, User3.
                    CurrentUser.User3 = new User { UserName = "cid" };
                    Assert.Equal("ann", CurrentUser.UserName());
                    CurrentUser.User2 = new User { UserName = "bob" };
                    Assert.Equal("ann,bob,cid", CurrentUser.UserName());
                    CurrentUser.User3 = null;
                    Assert.Equal("ann,bob", CurrentUser.UserName());

                    // The encoded string packs the user name, full name and legalizer, and the
                    // Utils helpers split them back out.
                    string encoded = CurrentUser.GetEncodedString("Legal Co");
                    Assert.Equal("ann", Utils.EncodedStrToUserName(encoded));
                    Assert.Equal("Ann Lee", Utils.EncodedStrToFullName(encoded));
                    Assert.Equal("Legal Co", Utils.EncodedStrToLegalizator(encoded));

                    CurrentUser.Change(new User { UserName = "dan" }, form);
                    encoded = CurrentUser.GetEncodedString(null);
                    // An empty full name and a null legalizer leave empty fields between the ~
                    // separators.
                    Assert.Equal("dan~~", encoded);
                    Assert.Equal(string.Empty, Utils.EncodedStrToFullName(encoded));
                    Assert.Equal(string.Empty, Utils.EncodedStrToLegalizator(encoded));
                    // A string with no separators gives empty for the missing fields.
                    Assert.Equal(string.Empty, Utils.EncodedStrToFullName("dan"));
                }
                finally
                {
                    // Secondary users are cleared before Restore so the next test starts with no
                    // user at all.
                    CurrentUser.User2 = CurrentUser.User3 = null;
                    CurrentUser.Restore(form);
                }
            }
        }
    }
}

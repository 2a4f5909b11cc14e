/*
 * Checks that LoginErrorException turns each LoginErrorCode into its message and that
 * FileAccessRule prints its path and granted rights.
 */
using System;
using Link.EFAM.Common;
using Link.EFAM.Engine.Services;
using Xunit;

namespace Link.EFAM.Tests
{
    public class CommonTests
    {
        [Fact]
        public void LoginErrorGivesTheMessageOfItsCode()
        {
            var messages = new System.Collections.Generic.HashSet<string>();
            foreach (LoginErrorCode code in Enum.GetValues(typeof(LoginErrorCode)))
            {
                // Unknown is checked separately below, as its message is empty.
                if (code == LoginErrorCode.Unknown) continue;
                var e = new LoginErrorException(code);
                Assert.False(string.IsNullOrEmpty(e.Message));
                Assert.True(messages.Add(e.Message), code + " repeats a message");
            }
            // Nine codes besides Unknown must each give a non-empty message of their own; adding a
            // code with a message raises this count.
            Assert.Equal(9, messages.Count);

            var unmapped = new LoginErrorException(LoginErrorCode.Unknown);
            Assert.Equal(string.Empty, unmapped.Message);
            Assert.Equal(LoginErrorCode.Unknown, unmapped.ErrorCode);
        }

        [Fact]
        public void FileAccessRuleShowsPathAndGrantedRights()
        {
            var rights = new FileAccessRights { AllowRead = true, AllowDelete = true };
            var rule = new FileAccessRule(@"C:\Data", rights);
            // Two spaces follow the path, then the granted rights joined with ", ".
            Assert.Equal(@"Path: C:\Data  Read, Delete", rule.ToString());

            Assert.Throws<ArgumentNullException>(() => new FileAccessRule(null));
            // A null rights argument becomes a rights object allowing nothing, printed as None.
            var empty = new FileAccessRule(@"C:\Data", null);
            Assert.NotNull(empty.AccessRights);
            Assert.False(empty.AccessRights.AllowRead);
            Assert.Equal(@"Path: C:\Data  None", empty.ToString());
        }
    }
}

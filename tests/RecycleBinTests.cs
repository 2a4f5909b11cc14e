/*
 * Drives the recycle bin through two clients of one fixture server: the agent proxy reports
 * deletes the way the driver does, and EFAMService lists, restores, deletes and empties bin items
 * and searches the file log. xunit builds a new instance for each fact, so the constructor
 * recreates the bin and share folders and Dispose empties the user's bin and removes the folder
 * again. Bin files get GUID names, so each fact finds its items through the bin listing.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;
using Link.EFAM.Engine;
using Link.EFAM.Engine.InternalServices;
using Link.EFAM.Engine.Services;
using Xunit;

namespace Link.EFAM.Tests
{
    public class RecycleBinTests : IClassFixture<ServerFixture>, IDisposable
    {
        private const string Folder = "/tmp/efam/share/docs/bin-test";
        private const string Bin = "/tmp/efam/recycle";
        private readonly EFAMService m_service;
        private readonly EFAMAgentWebService m_proxy;

        public RecycleBinTests(ServerFixture server)
        {
            m_service = new EFAMService(server.Credential("alice"));
            m_proxy = new EFAMAgentWebService(server.Url.AbsoluteUri + "EFAMAgentWebService.asmx") { SoapVersion = SoapProtocolVersion.Soap12 };
            Directory.CreateDirectory(Bin);
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            // Emptying first clears the bin items this fact left, so the next fact's Single()
            // calls see only its own item.
            m_service.EmptyRecycleBinByUser();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Puts a file into the bin as the driver does, and reports its delete with the bin file.
        /// </summary>
        private string Delete(string name)
        {
            string binFile = Path.Combine(Bin, Guid.NewGuid().ToString("N"));
            // The file's text is its original name, which a restore test reads back to check that
            // the right file returned.
            File.WriteAllText(binFile, name);
            m_proxy.WriteLog("alice", Path.Combine(Folder, name), binFile, "DELETE", "");
            return binFile;
        }

        [Fact]
        public void RestoreMovesTheFileBack()
        {
            string binFile = Delete("restored.txt");
            // This item's bin file is removed at once; Single() below proves that an item without
            // its bin file is not listed.
            File.Delete(Delete("vanished.txt"));
            // With the folder gone, Restore has to recreate it.
            Directory.Delete(Folder, true);

            RecycleBinItem item = m_service.GetRecycleBinItems().Single();
            Assert.Equal(Folder, item.DirectoryName);
            Assert.Equal("restored.txt", item.Name);
            Assert.Equal(DateTime.Today, item.DeletedDate.Date);
            Assert.Equal("alice", item.DeletedBy);

            item.Restore();
            Assert.Equal("restored.txt", File.ReadAllText(Path.Combine(Folder, "restored.txt")));
            Assert.False(File.Exists(binFile));
            Assert.Throws<ArgumentException>(() => item.Restore());
            Assert.Throws<ArgumentException>(() => item.Delete());
        }

        [Fact]
        public void RestoreOntoAnExistingFileFails()
        {
            string binFile = Delete("taken.txt");
            File.WriteAllText(Path.Combine(Folder, "taken.txt"), "new");

            RecycleBinItem item = m_service.GetRecycleBinItems().Single();
            // A file already at the target makes Restore throw and keep the bin file.
            Assert.Throws<RecycleBinException>(() => item.Restore());
            Assert.True(File.Exists(binFile));

            item.Delete();
            Assert.False(File.Exists(binFile));
            Assert.Throws<ArgumentException>(() => item.Delete());
        }

        [Fact]
        public void EmptyRecycleBinDeletesTheUsersBinFiles()
        {
            string binFile = Delete("emptied.txt");
            m_service.EmptyRecycleBinByUser();
            Assert.False(File.Exists(binFile));
            Assert.Empty(m_service.GetRecycleBinItems());
        }

        [Fact]
        public void SearchLogFilters()
        {
            Delete("Quarterly Report.txt");
            m_proxy.WriteLog("alice", Path.Combine(Folder, "report.doc"), "", "OPEN", "");
            m_proxy.WriteLog("bob", Path.Combine(Folder, "report.pdf"), "", "DELETE", "");
            m_service.WriteDeleteLogForRecycleBin(Path.Combine(Folder, "notes.txt"));
            string today = DateTime.Today.ToString("yyyy-MM-dd");

            // Blanks around the keyword and dates are ignored, and the keyword matches ignoring
            // case; the other user's DELETE of report.pdf is not found, so the search covers only
            // this user's entries.
            var found = m_service.SearchLog(" REPORT ", "DELETE", today, " " + today);
            Assert.Equal("Quarterly Report.txt", Path.GetFileName(found.Single().Src));
            Assert.Equal(2, m_service.SearchLog("report", null, null, null).Length);
            // A from-date of tomorrow or a to-date of yesterday finds nothing, so both bounds
            // include today.
            Assert.Empty(m_service.SearchLog("report", "", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), null));
            Assert.Empty(m_service.SearchLog("report", "", null, DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));

            FileLog note = m_service.SearchLog("notes", "", "", "").Single();
            Assert.Equal("DELETE", note.Action);
            Assert.Equal("", note.Dest);
            Assert.Throws<ArgumentException>(() => m_service.WriteDeleteLogForRecycleBin(" "));
            Assert.Throws<ArgumentNullException>(() => m_service.WriteDeleteLogForRecycleBin(null));
        }
    }
}

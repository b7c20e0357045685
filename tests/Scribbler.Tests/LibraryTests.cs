/*
 * Tests four library helpers: saving and reloading the project list, first-run setup of the pro
 * folder, version-change classification and migration selection. The first two tests work on real
 * folders returned by GeneralHelper.GetOsFolder. The setup test deletes the pro folder first so
 * that the first-run branch runs. No test restores what it changes.
 */
using System.IO;
using System.Linq;
using Atomic.Api;
using AtomicDb.Migrations;
using Core.Common;
using Core.Common.Helpers;
using Core.Common.Settings;
using Xunit;

namespace Scribbler.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SmartEditProjectsRoundTripSortedByName()
        {
            var list = new SmartEditProProjectsList();
            // Added out of name order, so the assertion after loading shows that the list comes
            // back sorted by name rather than in insertion order.
            list.Projects.Add(new Project { Name = "Zebra", Folder = "/tmp/zebra" });
            list.Projects.Add(new Project { Name = "Apple", Folder = "/tmp/apple" });
            list.SaveProjects();

            var loaded = new SmartEditProProjectsList();
            loaded.LoadProjects();
            loaded.GetProject("Apple");
            Assert.Equal(new[] { "Apple", "Zebra" }, loaded.Projects.Select(p => p.Name));
            // These are fresh instances with no explicit LoadProjects call, so GetProject must
            // find saved entries by itself and return null for an unknown name.
            Assert.Equal("/tmp/zebra", new SmartEditProProjectsList().GetProject("Zebra").Folder);
            Assert.Null(new SmartEditProProjectsList().GetProject("Missing"));
        }

        [Fact]
        public void SetupSmartEditProCopiesLogoOnFirstRunOnly()
        {
            var proFolder = GeneralHelper.GetOsFolder(OsFolders.MyDocsSewPro);
            if (Directory.Exists(proFolder))
            {
                Directory.Delete(proFolder, true);
            }
            // ExeFolder ends in a separator because the helper paths are built by plain string
            // concatenation, as the logo path below is.
            var exeFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + Path.DirectorySeparatorChar;
            File.WriteAllText(exeFolder + SmartEditConst.SampleLogoFile, "sample");
            var settings = new EngineSettings { ExeFolder = exeFolder };

            SetupHelper.SetupSmartEditPro(settings);
            var logo = proFolder + SmartEditConst.SewProLogoFile;
            Assert.True(Directory.Exists(GeneralHelper.GetOsFolder(OsFolders.MyDocsSewProProjects)));
            Assert.Equal("sample", File.ReadAllText(logo));
            Assert.NotNull(settings.SmartEditProSettings);

            // Second run: the logo is overwritten and a Key=Value settings file is written. Setup
            // must keep the user's logo and parse the file into SmartEditProSettings.Values.
            File.WriteAllText(logo, "mine");
            File.WriteAllText(proFolder + SmartEditConst.SewSettingsFile, "Company=Acme");
            SetupHelper.SetupSmartEditPro(settings);
            Assert.Equal("mine", File.ReadAllText(logo));
            Assert.Equal("Acme", settings.SmartEditProSettings.Values["Company"]);
        }

        /// <summary>
        /// The cases imply a current version of 6.4. The same version gives None, an older major
        /// (including a bare "5") gives Major, an older minor gives Minor, a newer one gives Lower,
        /// and unparsable text gives None.
        /// </summary>
        [Theory]
        [InlineData("6.4", VersionChange.None)]
        [InlineData("5.9", VersionChange.Major)]
        [InlineData("5", VersionChange.Major)]
        [InlineData("6.1", VersionChange.Minor)]
        [InlineData("7.0", VersionChange.Lower)]
        [InlineData("six", VersionChange.None)]
        public void SmartEditVersionChangedFollowsTheVersionRules(string version, VersionChange expected)
        {
            Assert.Equal(expected, VersionHelper.SmartEditVersionChanged(version));
        }

        [Fact]
        public void GetMigrationsReturnsTheNewerScriptsInOrder()
        {
            var migrations = new Migrations();
            // GetMigrations(n) returns the scripts whose MajorVersion is above n, in ascending
            // order; asking from 3 returns nothing.
            Assert.Equal(new[] { 2, 3 }, migrations.GetMigrations(1).Select(m => m.MajorVersion));
            Assert.Equal(new[] { 3 }, migrations.GetMigrations(2).Select(m => m.MajorVersion));
            Assert.Empty(migrations.GetMigrations(3));
        }
    }
}

/*
 * Checks PluginManager's discovery against the two Plugin attributes on this test assembly: one
 * names an archive-explorer config type and one names a UI plug-in type. Each is expected under
 * its own kind only. The file also covers UITab creating a control only for its exact archive
 * type, and the conversion of wildcard name filters into regular expressions.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belveza.ECM.Migration.Common;
using CYMEVEL.Migration.Common.Tests;
using Xunit;

[assembly: Plugin("Test archives", "6f1c2a3e-1111-4a5b-9c0d-000000000001", typeof(PluginTests.TestExplorerConfig))]
[assembly: Plugin("Test screens", "6f1c2a3e-2222-4a5b-9c0d-000000000002", typeof(PluginTests.TestUIPlugin))]

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J12: plug-ins declared by a CYMEVEL assembly, their tabs and name filters.</summary>
    public class PluginTests
    {
        /// <summary>
        /// Only its inherited name-filter handling is exercised; asking it for an explorer throws.
        /// </summary>
        public class TestExplorerConfig : ArchiveExplorerConfigBase
        {
            public override IArchiveExplorer GetArchiveExplorer()
            {
                throw new NotSupportedException();
            }
        }

        public class TestUIPlugin : UIPluginBase
        {
        }

        /// <summary>
        /// GetControlInstance is expected to hand the profile to this DataSource property.
        /// </summary>
        public class ProfileView : UserControl
        {
            public MigrationProfile DataSource { get; set; }
        }

        /// <summary>
        /// A subclass of FakeArchive, used to show that a tab bound to FakeArchive returns no
        /// control for derived archive types.
        /// </summary>
        private class OtherArchive : FakeArchive
        {
        }

        [Fact]
        public void PluginManagerFindsTheDeclaredPlugins()
        {
            Guid migration = new Guid("6f1c2a3e-1111-4a5b-9c0d-000000000001"), ui = new Guid("6f1c2a3e-2222-4a5b-9c0d-000000000002");

            Assert.Equal(new[] { migration }, PluginManager.EnumMigrationPlugins().Select(p => p.Id));
            Assert.Equal(new[] { ui }, PluginManager.EnumUIPlugins().Select(p => p.Id));
            Assert.Equal("Test screens", PluginManager.FindById(ui).Name);
            Assert.Null(PluginManager.FindById(Guid.NewGuid()));

            string dir = Path.GetDirectoryName(typeof(PluginManager).Assembly.Location);
            Assert.True(PluginManager.IsNetAssembly(typeof(PluginManager).Assembly.Location));
            // Both a native library beside the assembly and a text file given a .dll extension are
            // rejected.
            Assert.False(PluginManager.IsNetAssembly(Path.Combine(dir, "libmscoree.so")));
            Assert.False(PluginManager.IsNetAssembly(Elo.TempFile("not an assembly", ".dll")));
        }

        [Fact]
        public void TabsMakeTheirControlForTheirArchiveType()
        {
            UITab tab = new UITab { Caption = "Profile", ControlType = typeof(ProfileView), ArcBaseType = typeof(FakeArchive) };
            MigrationProfile profile = new MigrationProfile();

            ProfileView view = Assert.IsType<ProfileView>(tab.GetControlInstance(profile, new FakeArchive()));
            Assert.Same(profile, view.DataSource);
            Assert.Null(tab.GetControlInstance(profile, new OtherArchive()));
        }

        [Fact]
        public void NameFiltersBecomeRegularExpressions()
        {
            TestExplorerConfig config = new TestExplorerConfig { NameFilter = "doc??.PDF" };
            // In these cases "?" is exactly one character, "*" is any run and "." is literal.
            // Matching ignores case and must cover the whole name, so "doc123.pdf" and a trailing
            // ".bak" both fail.
            Assert.Matches(config.GetNameFilterRegex(), "doc12.pdf");
            Assert.DoesNotMatch(config.GetNameFilterRegex(), "doc123.pdf");
            Assert.DoesNotMatch(config.GetNameFilterRegex(), "doc12.pdf.bak");
            config.NameFilter = "*.tif";
            Assert.Matches(config.GetNameFilterRegex(), "scan 1.TIF");
            Assert.DoesNotMatch(config.GetNameFilterRegex(), "scanxtif");
            config.NameFilter = string.Empty;
            // An empty filter yields no regex rather than one that matches everything.
            Assert.Null(config.GetNameFilterRegex());
        }
    }
}

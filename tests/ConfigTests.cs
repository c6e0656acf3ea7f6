/*
 * Round-trips the migration settings through their files and checks the lookups built on them.
 * MigrationConfig is saved, read back and searched for profiles by name, type and ID.
 * CredentialsCache, GlobalSettings, WorkSetFile and the descriptor readers are each written and
 * read again, one of them across a fresh AppDomain, to show what survives on disk. Paths come from
 * Elo.TempDir, so the tests share no files except the credentials cache, which lives beside the
 * assembly and is cleared at the end of its test.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml;
using Belveza.ECM.Migration.Common;
using CYMEVEL.Migration.Common;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J1 config file, J14 credentials, J15 user settings, J16 work sets, J17-J19 resources and descriptor files.</summary>
    public class ConfigTests
    {
        [Fact]
        public void ConfigKeepsItsProfilesThroughSaveAndFromFile()
        {
            // The profile graph links db to connection to main, and referring points at main only
            // by ID, so loading must rebuild these references from the file.
            MigrationConfig config = new MigrationConfig { LastSearchPath = "/archives", LastSearchDepth = 3 };
            MigrationDbProfile db = new MigrationDbProfile { Name = "Tracking", Provider = MigrationDbProvider.MySql, ConnectionString = "Server=db", UserName = "tracker", Password = "db secret" };
            ConnectionProfile connection = new ConnectionProfile { Name = "ELO", RepositoryURL = "http://elo/ix-Main/ix", ELOUserName = "migrator", ELOPassword = "elo secret", MigrationDbProfile = db, ExportFormat = ExportFormat.XMLFTP4ELO };
            MigrationProfile main = new MigrationProfile { UniqueIdentifier = "Invoices", Type = ELOMigrationProfileType.Windream, ConnectionProfile = connection, Short = "{Title}", CreateUsers = true, KeywordingHandling = KeywordingHandling.Never };
            RepositoryStructure structure = new RepositoryStructure();
            structure.Elements.Add(new RepositoryStructureElement("{Year}") { SortMode = ElementSortMode.DocumentDateInverse, Condition = "{HasYear}", ApplyKeywording = true, AlwaysNew = true });
            main.Structures.Add(structure);
            main.FieldMappings.Add(new FieldMapping { TargetName = "AMOUNT", Value = "{Amount}", MapField = true, Type = ArchiveFieldType.Decimal });
            main.Converters.Add(new ConverterDefinition { SourceExtension = "tif", TargetExtension = "pdf", Rank = 2, ConverterID = Guid.NewGuid() });
            main.Parameters.Add(new ProfileParameter { Name = "batch", Value = "50" });
            // RefProfileId holds main's ID; GetRefProfile later resolves it against the loaded
            // config.
            MigrationProfile referring = new MigrationProfile { UniqueIdentifier = "Invoices 2", Type = ELOMigrationProfileType.Windream, RefProfileId = main.ID };
            config.MigrationDbProfiles.Add(db);
            config.ConnectionProfiles.Add(connection);
            config.MigrationProfiles.Add(main);
            config.MigrationProfiles.Add(referring);
            string file = Path.Combine(Elo.TempDir(), "migration.config");

            config.Save(file);
            MigrationConfig loaded = MigrationConfig.FromFile(file);

            // Neither password appears as written in the saved file, yet FromFile gives both back
            // unchanged, as the assertions below show.
            Assert.DoesNotContain("secret", File.ReadAllText(file));
            // FromFile also makes the loaded config the one GetCurrent returns.
            Assert.Same(loaded, MigrationConfig.GetCurrent());
            Assert.Equal("/archives", loaded.LastSearchPath);
            Assert.Equal(3, loaded.LastSearchDepth);
            ConnectionProfile cp = loaded.ConnectionProfiles.Single();
            Assert.Equal("elo secret", cp.ELOPassword);
            Assert.Equal(ExportFormat.XMLFTP4ELO, cp.ExportFormat);
            // Same, not Equal: after loading, the connection's db profile must be the very
            // instance held in MigrationDbProfiles.
            Assert.Same(loaded.MigrationDbProfiles.Single(), cp.MigrationDbProfile);
            Assert.Equal("db secret", cp.MigrationDbProfile.Password);
            Assert.Equal(MigrationDbProvider.MySql, cp.MigrationDbProfile.Provider);
            // The identifier is matched without regard to case, so "INVOICES" finds "Invoices";
            // the type must match too, which is why the SER lookup below gives null.
            MigrationProfile profile = loaded.FindMigrationProfile("INVOICES", ELOMigrationProfileType.Windream);
            Assert.Same(cp, profile.ConnectionProfile);
            Assert.True(profile.CreateUsers);
            Assert.Equal(KeywordingHandling.Never, profile.KeywordingHandling);
            RepositoryStructureElement element = profile.Structures.Single()[0];
            // Packing five element properties into arrays checks them in one assertion, so a
            // failure shows all of them together.
            Assert.Equal(new object[] { "{Year}", ElementSortMode.DocumentDateInverse, "{HasYear}", true, true },
                new object[] { element.DisplayName, element.SortMode, element.Condition, element.ApplyKeywording, element.AlwaysNew });
            FieldMapping mapping = profile.FieldMappings.Single();
            Assert.Equal(ArchiveFieldType.Decimal, mapping.Type);
            Assert.True(mapping.MapField);
            Assert.Equal(2, profile.Converters.Single().Rank);
            // ConverterID is a fresh Guid, so equality proves it was stored and read back rather
            // than made anew.
            Assert.Equal(main.Converters[0].ConverterID, profile.Converters.Single().ConverterID);
            Assert.Equal("50", profile.Parameters.Single(p => p.Name == "batch").Value);
            Assert.Null(loaded.FindMigrationProfile("Invoices", ELOMigrationProfileType.SER));
            Assert.Same(profile, loaded.GetProfileById(referring.ID).GetRefProfile());
            Assert.Null(loaded.GetProfileById(Guid.NewGuid()));

            // Detached objects carrying only the right IDs replace the linked ones; RefreshObjects
            // must swap them back for the config's own instances by matching ID.
            loaded.ConnectionProfiles[0].MigrationDbProfile = new MigrationDbProfile { ID = db.ID };
            profile.ConnectionProfile = new ConnectionProfile { ID = connection.ID };
            loaded.RefreshObjects();
            Assert.Same(loaded.MigrationDbProfiles[0], loaded.ConnectionProfiles[0].MigrationDbProfile);
            Assert.Same(loaded.ConnectionProfiles[0], profile.ConnectionProfile);
        }

        [Fact]
        public void ConfigReadsPlainPasswordsAndStartsEmptyWithoutItsFile()
        {
            string file = Path.Combine(Elo.TempDir(), "hand.config");
            // A hand-written file with the password in plain text is read as it stands; only a
            // name, a password and a provider element are given.
            File.WriteAllText(file, "<config><connectionprofiles><connectionprofile><name>Hand</name><elopassword>plain</elopassword><provider>2</provider></connectionprofile></connectionprofiles><migrationprofiles/></config>");
            Assert.Equal("plain", MigrationConfig.FromFile(file).ConnectionProfiles.Single().ELOPassword);

            string missing = Path.Combine(Elo.TempDir(), "new.config");
            // A missing file gives an empty config that still remembers its path, so the
            // argument-less Save writes there and a second FromFile reads an empty list back.
            MigrationConfig config = MigrationConfig.FromFile(missing);
            Assert.Empty(config.MigrationProfiles);
            config.Save();
            Assert.True(File.Exists(missing));
            Assert.Empty(MigrationConfig.FromFile(missing).ConnectionProfiles);
        }

        [Fact]
        public void CredentialsAreCachedBesideTheAssemblyUntilCleared()
        {
            // The cache file sits next to the assembly that defines CredentialsCache, not in a
            // temp folder, so the test removes it with Clear at the end to leave nothing for later
            // runs.
            string file = Path.Combine(Path.GetDirectoryName(typeof(CredentialsCache).Assembly.Location), "passwordCache.xml");
            CredentialsCache cache = CredentialsCache.Open();
            cache.RegisterCredentials("reader", "pw", "dbserver", "archive");

            Assert.True(File.Exists(file));
            // The stored password must not appear as a plain element value.
            Assert.DoesNotContain(">pw<", File.ReadAllText(file));
            // A second AppDomain starts with its own static state, so any credentials it finds can
            // only come from the cache file; SetData and GetData carry the result back as a
            // string.
            AppDomain freshRun = AppDomain.CreateDomain("fresh run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                freshRun.DoCallBack(QueryCredentialsInThisDomain);
                Assert.Equal("reader|pw", freshRun.GetData("credentials"));
            }
            finally
            {
                AppDomain.Unload(freshRun);
            }
            // Entries are keyed by server and database together: asking with the server alone
            // gives null.
            Assert.Equal("pw", CredentialsCache.Open().QueryCredentials("dbserver", "archive").Password);
            Assert.Null(CredentialsCache.Open().QueryCredentials("dbserver"));

            // Clear deletes the file; registering other credentials afterwards through the old
            // instance must not bring the earlier entry back.
            CredentialsCache.Clear();
            Assert.False(File.Exists(file));
            cache.RegisterCredentials("writer", "pw2", "other");
            Assert.Null(CredentialsCache.Open().QueryCredentials("dbserver", "archive"));
            CredentialsCache.Clear();
        }

        /// <summary>
        /// Runs inside freshRun through DoCallBack, which is given this static method; the result
        /// is reported as "user|password".
        /// </summary>
        private static void QueryCredentialsInThisDomain()
        {
            Credentials read = CredentialsCache.Open().QueryCredentials("dbserver", "archive");
            AppDomain.CurrentDomain.SetData("credentials", read.UserName + "|" + read.Password);
        }

        [Fact]
        public void UserSettingsArePersistedAndReadBack()
        {
            string file = Path.Combine(Elo.TempDir(), "user.settings");
            // Setting UserSettingsFileName binds the settings to that file, so both writes land
            // there and the later one wins.
            GlobalSettings.UserSettingsFileName = file;
            GlobalSettings.SetUserSetting("Theme", "dark");
            GlobalSettings.SetUserSetting("Theme", "blue");
            // With no file name the next value stays in memory only; setting the name again
            // reloads from the file, which is why "blue" and not the in-memory value comes back.
            GlobalSettings.UserSettingsFileName = null;
            GlobalSettings.SetUserSetting("Theme", "only in memory");

            GlobalSettings.UserSettingsFileName = file;

            // Keys are matched without regard to case, and an unknown key returns the given
            // default.
            Assert.Equal("blue", GlobalSettings.GetUserSetting("THEME", "none"));
            Assert.Equal("none", GlobalSettings.GetUserSetting("Unknown", "none"));
        }

        [Fact]
        public void WorkSetsAreReadFromDirectoriesAndKeptInTheirFile()
        {
            string dir = Elo.TempDir();
            File.WriteAllText(Path.Combine(dir, "a.tif"), "a");
            File.WriteAllText(Path.Combine(dir, "b.pdf"), "b");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "c.tif"), "c");

            // Only the top directory is searched: sub/c.tif is not picked up and b.pdf fails the
            // pattern, leaving a.tif alone.
            WorkSet set = WorkSet.FromDirectory(dir, "*.tif");
            Assert.Equal(new[] { Path.Combine(dir, "a.tif") }, set.Items.Select(i => i.FileName));
            // Items found this way start disabled for conversion.
            Assert.False(set.Items[0].EnableForConversion);

            WorkSetFile file = new WorkSetFile();
            set.ArchivePath = "/archive";
            file.SourceWorksets.Add(set);
            string path = Path.Combine(dir, "sets.xml");
            file.Save(path);
            // After loading, FileName records the path it was read from; the set's Name is the
            // directory it was built from and SearchDepth reads back as 1.
            WorkSetFile loaded = WorkSetFile.FromFile(path);

            Assert.Equal(path, loaded.FileName);
            WorkSet loadedSet = loaded.SourceWorksets.Single();
            Assert.Equal(new object[] { set.Id, dir, "/archive", 1 }, new object[] { loadedSet.Id, loadedSet.Name, loadedSet.ArchivePath, loadedSet.SearchDepth });
            Assert.Equal(Path.Combine(dir, "a.tif"), loadedSet.Items.Single().FileName);
        }

        [Fact]
        public void EmbeddedResourcesAreFound()
        {
            // Content types are matched without regard to case, and an unknown type gives null
            // instead of throwing.
            Assert.Equal(".pdf", ContentTypeRegistry.GetExtension("APPLICATION/PDF"));
            Assert.Equal(".tif", ContentTypeRegistry.GetExtension("image/tiff"));
            Assert.Null(ContentTypeRegistry.GetExtension("application/x-unknown"));

            // GetStream ignores the case of the extension, and an unknown extension gives the same
            // content as .TXT.
            string text = new StreamReader(DummyFileReader.GetStream(".TXT")).ReadToEnd();
            Assert.NotEmpty(text);
            Assert.Equal(text, new StreamReader(DummyFileReader.GetStream(".xyz")).ReadToEnd());

            // The base name is the resource class's full name, looked up in the assembly that
            // holds ContentTypeRegistry, so the image comes from that assembly's embedded
            // resources.
            ResourceManager resources = new ResourceManager("Belveza.ECM.Migration.Common.Properties.Resources", typeof(ContentTypeRegistry).Assembly);
            Assert.IsType<System.Drawing.Bitmap>(resources.GetObject("eventlogError"));
        }

        [Fact]
        public void DescriptorFilesAreRead()
        {
            string dir = Elo.TempDir();
            string xml = Path.Combine(dir, "legacy.xml");
            // The file has no arcname element, so ArcName falls back to the file name without
            // extension, "legacy" here; repeated imagepath elements become one array in document
            // order.
            File.WriteAllText(xml, "<archive><tablename>docs</tablename><imagepath>/img1</imagepath><imagepath>/img2</imagepath></archive>");
            ArchiveDescriptorXML descriptor = ArchiveDescriptorXML.FromFile(xml);
            Assert.Equal("legacy", descriptor.ArcName);
            Assert.Equal("docs", descriptor.TableName);
            Assert.Equal(new[] { "/img1", "/img2" }, descriptor.ImagePath);
            using (Stream stm = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<archive><arcname>Named</arcname></archive>")))
            {
                Assert.Equal("Named", ArchiveDescriptorXML.FromStream(stm).ArcName);
            }

            string json = Path.Combine(dir, "reference.json");
            // DBProvider keeps the JSON string as it is, and ArchiveMappings is looked up without
            // regard to case, so "INVOICES" finds "Invoices".
            File.WriteAllText(json, "{ \"DBProvider\": \"MySql\", \"DataPath\": [\"/data\"], \"ArchiveMappings\": { \"Invoices\": [\"inv1\", \"inv2\"] } }");
            DatabaseReferenceFile reference = DatabaseReferenceFile.FromFile(json);
            Assert.Equal(json, reference.FileName);
            Assert.Equal("MySql", reference.DBProvider);
            Assert.Equal(new[] { "inv1", "inv2" }, reference.ArchiveMappings["INVOICES"]);
            // A missing reference file gives null rather than an exception.
            Assert.Null(DatabaseReferenceFile.FromFile(Path.Combine(dir, "missing.json")));
        }
    }
}

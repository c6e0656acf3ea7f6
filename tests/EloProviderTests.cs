/*
 * Drives ELOIXProvider against a fresh repository per test and checks the results directly on the
 * IXServer. Most tests build a MigrationProfile with InvoiceProfile, fill an ELOObject from it
 * through ExpressionParser2 in Transformed, store it with StoreDocument and then check out the
 * created Sord, its folders, map entries and notes. Others cover masks, users, paths, links,
 * export to files and the script hooks. Providers are logged in through Elo.LoggedIn or Login
 * before server calls, apart from the cases that show StoreDocument logging in by itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Belveza.ECM.Migration.Common;
using Belveza.Parsers.Expressions;
using EloixClient.IndexServer;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J3 storing, J4 repository calls, J5 export and J6 scripts through ELOIXProvider.</summary>
    public class EloProviderTests
    {
        /// <summary>
        /// The profile files each document twice: under the customer and then the Year, and under a
        /// fixed "By number" folder and then the invoice number. LEGACYID has MapField set, so it
        /// goes to the object's map instead of its keys; applyKeywording decides whether the
        /// customer folder takes the keywording.
        /// </summary>
        private static MigrationProfile InvoiceProfile(bool applyKeywording, KeywordingHandling handling)
        {
            MigrationProfile profile = new MigrationProfile { UniqueIdentifier = "invoices", MaskName = "Invoice", Short = "Invoice {InvNo}", Memo = "from {Customer}", KeywordingHandling = handling };
            profile.FieldMappings.Add(new FieldMapping { TargetName = "INVNO", Value = "{InvNo}" });
            profile.FieldMappings.Add(new FieldMapping { TargetName = "LEGACYID", Value = "{Id}", MapField = true });
            RepositoryStructure byCustomer = new RepositoryStructure();
            byCustomer.Elements.Add(new RepositoryStructureElement("{Customer}") { SortMode = ElementSortMode.InsertDate, ApplyKeywording = applyKeywording });
            byCustomer.Elements.Add(new RepositoryStructureElement("{Year}"));
            RepositoryStructure byNumber = new RepositoryStructure();
            byNumber.Elements.Add(new RepositoryStructureElement("By number"));
            byNumber.Elements.Add(new RepositoryStructureElement("{InvNo}"));
            profile.Structures.Add(byCustomer);
            profile.Structures.Add(byNumber);
            return profile;
        }

        private static ELOObject Transformed(MigrationProfile profile, IELOProvider provider, string invNo, string fileName)
        {
            // The dictionary supplies the placeholders InvoiceProfile uses: with invNo "A-17",
            // Short becomes "Invoice A-17", Memo "from ACME" and Id "src-A-17".
            ExpressionDictionary dic = new ExpressionDictionary { { "InvNo", invNo }, { "Customer", "ACME" }, { "Year", 2024 }, { "Id", "src-" + invNo } };
            ELOObject eloObject = new ELOObject { FileName = fileName };
            new ExpressionParser2().Transform(profile, dic, eloObject, provider);
            return eloObject;
        }

        private static string Key(Sord sord, string name)
        {
            ObjKey key = sord.objKeys.FirstOrDefault(k => k.name == name);
            // Values of a multi-valued key are joined with "|"; a key missing from the Sord gives
            // null.
            return key == null ? null : string.Join("|", key.data);
        }

        [Fact]
        public void StoreDocumentFilesPlainStructuresAsFolderPaths()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            string file = Elo.TempFile("invoice A-17");
            ELOObject eloObject = Transformed(InvoiceProfile(false, KeywordingHandling.Always), provider, "A-17", file);

            // StoreDocument returns an identifier that checkoutSord accepts.
            string guid = provider.StoreDocument(eloObject, eloObject.ExpressionDictionary);

            IXServer server = Elo.Server(connection);
            Sord doc = server.checkoutSord(guid);
            Assert.Equal("Invoice A-17", doc.name);
            Assert.Equal("from ACME", doc.desc);
            Assert.Equal("Invoice", doc.maskName);
            Assert.Equal("A-17", Key(doc, "INVNO"));
            // LEGACYID is absent from the keys because MapField sends it to the "objekte" map
            // instead.
            Assert.Null(Key(doc, "LEGACYID"));
            Assert.Equal("src-A-17", server.checkoutMap("objekte", doc.id).Single(kv => kv.key == "LEGACYID").value);
            // Paths use ¶ as delimiter; the document sits in the last folder of the first
            // structure, while the second structure's path is created as well.
            Assert.Equal(provider.LookupRepositoryPath("¶ACME¶2024"), doc.parentId.ToString());
            Assert.NotNull(provider.LookupRepositoryPath("¶By number¶A-17"));
            // The customer folder takes the element's sort mode as its integer value.
            Assert.Equal((int)ElementSortMode.InsertDate, server.checkoutSord(provider.LookupRepositoryPath("¶ACME")).sortOrder);
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives pairs such as "9E-10"; removing the dashes leaves the
                // upper-case hex form that both the object and the stored version must carry.
                string expected = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "");
                Assert.Equal(expected, eloObject.MD5CheckSum);
                Assert.Equal(expected, doc.docVersion.md5);
            }
        }

        [Fact]
        public void StoreDocumentPutsKeywordsOnFoldersAndHandlesTheDocumentsKeys()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            IXServer server = Elo.Server(connection);

            // With IfNoFolderKeywording and keywording on the customer folder, the mask, keys and
            // map entry go onto that folder, the Year folder gets no mask, and the document is
            // left without mask or keys.
            string guid = provider.StoreDocument(Transformed(InvoiceProfile(true, KeywordingHandling.IfNoFolderKeywording), provider, "A-1", Elo.TempFile("one")));
            Sord folder = server.checkoutSord(provider.LookupRepositoryPath("¶ACME"));
            Sord doc = server.checkoutSord(guid);
            Assert.Equal("Invoice", folder.maskName);
            Assert.Equal("A-1", Key(folder, "INVNO"));
            Assert.Equal("src-A-1", server.checkoutMap("objekte", folder.id).Single().value);
            Assert.Equal(provider.LookupRepositoryPath("¶ACME¶2024"), doc.parentId.ToString());
            Assert.Null(server.checkoutSord(provider.LookupRepositoryPath("¶ACME¶2024")).maskName);
            Assert.Null(doc.maskName);
            Assert.Empty(doc.objKeys);

            // Always keeps the document's keys beside the folder's; the folder is reused and takes the new values.
            doc = server.checkoutSord(provider.StoreDocument(Transformed(InvoiceProfile(true, KeywordingHandling.Always), provider, "A-2", Elo.TempFile("two"))));
            Assert.Equal("A-2", Key(doc, "INVNO"));
            Assert.Equal("A-2", Key(server.checkoutSord(folder.id.ToString()), "INVNO"));
            Assert.Single(server.findChildren(IXServer.ROOT_ID), s => s.name == "ACME");

            // Never strips them even without keyword folders.
            doc = server.checkoutSord(provider.StoreDocument(Transformed(InvoiceProfile(false, KeywordingHandling.Never), provider, "A-3", Elo.TempFile("three"))));
            Assert.Empty(doc.objKeys);

            // A provider that has not logged in yet logs in when it stores.
            IELOProvider notLoggedIn = connection.CreateProvider(false);
            notLoggedIn.StoreDocument(Transformed(InvoiceProfile(true, KeywordingHandling.Always), notLoggedIn, "A-4", Elo.TempFile("four")));
            Assert.Equal("A-4", Key(server.checkoutSord(folder.id.ToString()), "INVNO"));
        }

        [Fact]
        public void StoreDocumentWritesNotesWithTheirAuthors()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            // Passing true creates the user if missing and returns its ID.
            int clerk = provider.LookupUserName("clerk", true);
            MigrationProfile profile = InvoiceProfile(false, KeywordingHandling.Always);
            profile.CreateUsers = true;
            ELOObject eloObject = Transformed(profile, provider, "N-1", Elo.TempFile("noted"));
            DateTime written = new DateTime(2019, 5, 4, 3, 2, 1);
            eloObject.Notes.Add(new ELONote { Text = "checked", UserID = "clerk", Date = written });
            eloObject.Notes.Add(new ELONote { Text = "approved", UserID = "newbie" });

            IXServer server = Elo.Server(connection);
            // Notes keep their order; a known author becomes the owner with the given date, and
            // with CreateUsers an unknown author is created as a user.
            Note[] notes = server.checkoutNotes(server.checkoutSord(provider.StoreDocument(eloObject)).id);

            Assert.Equal(new[] { "checked", "approved" }, notes.Select(n => n.desc));
            Assert.Equal(clerk, notes[0].ownerId);
            Assert.Equal("clerk", notes[0].ownerName);
            Assert.Equal(written, notes[0].createDate);
            Assert.Equal(server.findUser("newbie").id, notes[1].ownerId);

            // Without CreateUsers an unknown author stays in the text.
            profile.CreateUsers = false;
            eloObject = Transformed(profile, provider, "N-2", Elo.TempFile("noted again"));
            eloObject.Notes.Add(new ELONote { Text = "mailed", UserID = "someone@example.org" });
            Note note = server.checkoutNotes(server.checkoutSord(provider.StoreDocument(eloObject)).id).Single();
            // The author is appended after a blank line and a rule, with CRLF line ends, and the
            // note is owned by the logged-in user instead.
            Assert.Equal("mailed\r\n\r\n______________________________________________\r\nsomeone@example.org", note.desc);
            Assert.Null(server.findUser("someone@example.org"));
            Assert.Equal(server.findUser("migrator").id, note.ownerId);
        }

        [Fact]
        public void StoreDocumentWritesFullTextFromFileOrTextIntoTheFullTextDirectory()
        {
            ConnectionProfile connection = Elo.NewConnection();
            connection.FullTextDirectory = Elo.TempDir();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            IXServer server = Elo.Server(connection);

            ELOObject fromFile = Transformed(InvoiceProfile(false, KeywordingHandling.Always), provider, "F-1", Elo.TempFile("scan"));
            fromFile.FullTextFileName = Elo.TempFile("recognised words", ".txt");
            Sord first = server.checkoutSord(provider.StoreDocument(fromFile));
            ELOObject fromText = Transformed(InvoiceProfile(false, KeywordingHandling.Always), provider, "F-2", Elo.TempFile("scan 2"));
            fromText.FullTextContent = "Grüße";
            Sord second = server.checkoutSord(provider.StoreDocument(fromText));

            // The full-text file is named after the version ID in lower-case hex plus .txt, so
            // version 26 gives 1a.txt; text given as a string is written as UTF-8, which the
            // umlauts check.
            Assert.Equal("recognised words", File.ReadAllText(Path.Combine(connection.FullTextDirectory, first.docVersion.id.ToString("x") + ".txt")));
            Assert.Equal("Grüße", File.ReadAllText(Path.Combine(connection.FullTextDirectory, second.docVersion.id.ToString("x") + ".txt"), Encoding.UTF8));
            // Writing the full text into the directory leaves the Sord's fulltext flag false.
            Assert.False(first.fulltext);
        }

        [Fact]
        public void StoreDocumentRefusesMissingAndEmptyFilesAndProvidersComeFromTheTable()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            MigrationProfile profile = InvoiceProfile(false, KeywordingHandling.Always);
            string empty = Elo.TempFile("");

            // A missing file throws FileNotFoundException; an empty one throws with "is empty" in
            // its message.
            Assert.Throws<FileNotFoundException>(() => provider.StoreDocument(Transformed(profile, provider, "M-1", empty + ".missing")));
            Exception ex = Assert.ThrowsAny<Exception>(() => provider.StoreDocument(Transformed(profile, provider, "M-2", empty)));
            Assert.Contains("is empty", ex.Message);
            // int.Parse succeeds, so the folder path exists, yet no document was placed in it.
            Assert.Empty(Elo.Server(connection).findChildren(int.Parse(provider.LookupRepositoryPath("¶ACME¶2024"))));

            // Without arguments CreateProvider returns the provider cached for the connection;
            // with false it makes a new one, and the ELOAutomation provider throws.
            Assert.Same(provider, connection.CreateProvider());
            Assert.NotSame(provider, connection.CreateProvider(false));
            Assert.Throws<Exception>(() => new ConnectionProfile { Provider = ConnectionProvider.ELOAutomation }.CreateProvider());

            // Only the cached provider holds a session; DisposeInstances ends it and empties the
            // cache, so the next CreateProvider builds a new provider.
            Assert.Equal(1, Elo.Server(connection).Sessions);
            ELOProviderFactory.DisposeInstances();
            Assert.Equal(0, Elo.Server(connection).Sessions);
            Assert.NotSame(provider, connection.CreateProvider());
        }

        [Fact]
        public void MasksAreListedWrittenAndExtended()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            // An unknown mask name gives -1; names are matched without regard to case, and
            // GetMaskList keeps the order of writing.
            Assert.Equal(-1, provider.LookupMaskName("Invoice"));

            KeywordingForm form = Elo.WriteMask(provider, "Invoice", "INVNO", "CUSTOMER");
            Elo.WriteMask(provider, "Contract", "PARTNER");
            Assert.Equal(form.ID, provider.LookupMaskName("invoice"));
            Assert.Equal(new[] { "Invoice", "Contract" }, provider.GetMaskList());

            KeywordingForm extended = new KeywordingForm { FormName = "Invoice" };
            extended.FormElements.Add(new KeywordingFormElement("CUSTOMER", true) { Caption = "changed caption" });
            extended.FormElements.Add(new KeywordingFormElement("AMOUNT", false) { Caption = "Amount", ReadOnly = true });
            // Writing a form under an existing name extends that mask: it keeps its ID, CUSTOMER
            // keeps its old caption despite the new one, and AMOUNT is appended at index 2.
            provider.WriteKeywordingForm(extended);

            Assert.Equal(form.ID, extended.ID);
            ELOMaskField[] fields = provider.GetMaskFields("Invoice");
            Assert.Equal(new[] { "INVNO", "CUSTOMER", "AMOUNT" }, fields.Select(f => f.Name));
            Assert.Equal(new[] { 0, 1, 2 }, fields.Select(f => f.Index));
            Assert.Equal("CUSTOMER", fields[1].Caption);
            // AMOUNT was added with its flag false and ReadOnly set, so its mask line is hidden
            // and read-only with a single ACL item.
            DocMaskLine amount = provider.IndexServer.checkoutDocMask("Invoice", DocMaskC.mbAll, LockC.NO).lines[2];
            Assert.True(amount.hidden);
            Assert.True(amount.readOnly);
            Assert.Single(amount.aclItems);
            // A form without a name is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => provider.WriteKeywordingForm(new KeywordingForm()));
        }

        [Fact]
        public void UsersAreLookedUpAndCreatedOnRequest()
        {
            ConnectionProfile connection = Elo.NewConnection();
            // The major version is the part before the first dot, 9 for "9.03.012".
            Elo.Server(connection).Version = "9.03.012";
            ELOIXProvider provider = Elo.LoggedIn(connection);

            Assert.Equal(9, provider.GetMajorVersion());
            // Without create an unknown user throws; a created user is found afterwards regardless
            // of case, and by other providers too.
            Assert.Throws<Exception>(() => provider.LookupUserName("auditor", false));
            int created = provider.LookupUserName("auditor", true);
            Assert.Equal(created, provider.LookupUserName("AUDITOR", false));
            Assert.Equal(created, connection.CreateProvider(false).LookupUserName("auditor", false));
            Assert.Equal("auditor", Elo.Server(connection).findUser("auditor").name);
        }

        [Fact]
        public void RepositoryPathsObjectsLinksAndKeywordingAreWorkedOn()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            IXServer server = Elo.Server(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO", "CUSTOMER");

            // Creating an existing path returns the same ID; paths are given with / or ¶, and a
            // path never created gives null.
            string archive = provider.CreateRepositoryPath("/Archive/2020");
            Assert.Equal(archive, provider.CreateRepositoryPath("/Archive/2020"));
            Assert.Equal(archive, provider.LookupRepositoryPath("¶Archive¶2020"));
            Assert.Null(provider.LookupRepositoryPath("/Archive/2021"));
            string other = provider.CreateRepositoryPath("/Other");

            // Moving the archive folder under /Other changes its path; an unknown object ID gives
            // false instead of throwing.
            Assert.True(provider.MoveObject(int.Parse(archive), int.Parse(other)));
            Assert.Equal(archive, provider.LookupRepositoryPath("/Other/2020"));
            Assert.False(provider.MoveObject(99999, int.Parse(other)));

            string a = provider.CreateRepositoryPath("/A"), b = provider.CreateRepositoryPath("/B"), c = provider.CreateRepositoryPath("/C");
            // AddLink takes one target ID or an array of GUIDs; the link shows on both ends, so C
            // lists A.
            provider.AddLink(a, b);
            provider.AddLink(a, new[] { server.checkoutSord(c).guid });
            Assert.Equal(new[] { int.Parse(b), int.Parse(c) }, server.checkoutSord(a).links);
            Assert.Equal(new[] { int.Parse(a) }, server.checkoutSord(c).links);

            string guid = provider.StoreDocument(Transformed(InvoiceProfile(false, KeywordingHandling.Always), provider, "K-1", Elo.TempFile("keyed")));
            string id = server.checkoutSord(guid).id.ToString();
            // The call sets the name and the given keys of an existing object found by ID.
            provider.UpdateKeywordingRegisteredFunction(id, "renamed", new System.Collections.Generic.Dictionary<string, string> { { "INVNO", "K-9" }, { "CUSTOMER", "Globex" } });
            Sord doc = server.checkoutSord(id);
            Assert.Equal("renamed", doc.name);
            Assert.Equal("K-9", Key(doc, "INVNO"));
            Assert.Equal("Globex", Key(doc, "CUSTOMER"));
        }

        [Fact]
        public void RepositoryFactsComeFromTheServer()
        {
            ConnectionProfile connection = Elo.NewConnection();
            IXServer server = Elo.Server(connection);
            ELOIXProvider provider = Elo.LoggedIn(connection);

            Assert.Equal(server.ArchiveGuid, provider.GetArchiveGuid());
            // Splitting the repository URL at / puts the ix-Test segment at index 3, and
            // Substring(3) drops the ix- prefix, leaving the archive name.
            Assert.Equal(connection.RepositoryURL.Split('/')[3].Substring(3), provider.GetArchiveName());
            // The test expects 12 for a server whose version it has not set.
            Assert.Equal(12, provider.GetMajorVersion());
            Assert.Equal(server.Licensee, provider.GetLicensee());
            Assert.Equal(connection.RepositoryURL, provider.GetRepositoryURL());
            provider.PollConnection();
            Assert.Equal("¶", provider.GetDelimiter());
            // The path delimiter starts as ¶ and can be replaced per provider.
            provider.SetDelimiter("|");
            Assert.Equal("|", provider.GetDelimiter());

            IELOProvider explicitLogin = connection.CreateProvider(false);
            // Login on a provider that has not logged in yet works like the licence check and
            // enables the same calls.
            Assert.True(explicitLogin.Login(connection.ELOUserName, connection.ELOPassword, connection.RepositoryURL));
            Assert.Equal(12, explicitLogin.GetMajorVersion());
            Elo.WriteMask(explicitLogin, "Written after an explicit login", "INVNO");
            Assert.Equal(new[] { "Written after an explicit login" }, explicitLogin.GetMaskList());

            IELOProvider failedLogin = connection.CreateProvider(false);
            // An empty user name makes Login throw, and likewise makes CheckLicense throw for a
            // profile that has none.
            Assert.ThrowsAny<Exception>(() => failedLogin.Login(string.Empty, connection.ELOPassword, connection.RepositoryURL));
            Assert.Equal(12, failedLogin.GetMajorVersion());

            ConnectionProfile nobody = Elo.NewConnection();
            nobody.ELOUserName = string.Empty;
            Assert.ThrowsAny<Exception>(() => ELOLicenseChecker.CheckLicense(nobody.CreateProvider(false)));
        }

        [Fact]
        public void ExportForXmlImportWritesTheDocumentAndItsMetadataFile()
        {
            ConnectionProfile connection = Elo.NewConnection();
            // With this export format nothing reaches the server: StoreDocument writes the file
            // and an XML metadata file into ExportDirectory instead, as the empty root below
            // confirms.
            connection.ExportFormat = ExportFormat.XMLFTP4ELO;
            connection.ExportDirectory = Elo.TempDir();
            IELOProvider provider = connection.CreateProvider();
            ELOObject eloObject = new ELOObject { FileName = Elo.TempFile("exported"), Short = "Export", Memo = "memo", AltFileName = "original.tiff", FullTextContent = "words" };
            eloObject.Keys["INVNO"] = new ELOObjectKey("INVNO", 0, "E-1");

            string guid = provider.StoreDocument(eloObject);

            // The exported file is named after the returned GUID, in parentheses, with the
            // extension taken from AltFileName, .tiff here; the metadata file adds .xml to that
            // name.
            string document = Path.Combine(connection.ExportDirectory, guid + ".tiff");
            Assert.Matches(@"^\([0-9A-F-]{36}\)$", guid);
            Assert.Equal("exported", File.ReadAllText(document));
            XmlDocument xml = new XmlDocument();
            xml.Load(document + ".xml");
            Assert.Equal("Export", xml.SelectSingleNode("/document/shortname").InnerText);
            Assert.Equal(guid + ".tiff", xml.SelectSingleNode("/document/docfilename").InnerText);
            Assert.Equal("E-1", xml.SelectSingleNode("/document/metadata/key[@name='INVNO']/@value").Value);
            Assert.Empty(Elo.Server(connection).findChildren(IXServer.ROOT_ID));
        }

        [Fact]
        public void ScriptEventsReachTheScriptAndItsChangesAreStored()
        {
            ConnectionProfile connection = Elo.NewConnection();
            ELOIXProvider provider = Elo.LoggedIn(connection);
            Elo.WriteMask(provider, "Invoice", "INVNO");
            // The provider compiles this source; BeforeCheckinDocument runs before storing, so its
            // key change reaches the server, and AfterCheckinDocument runs afterwards, when
            // MD5CheckSum is already set.
            provider.ScriptCode = @"
                using Belveza.ECM.Migration.Common;
                public class Script
                {
                    public void BeforeCheckinDocument(IELOObject o) { o.Keys[""INVNO""].Value += ""-checked""; }
                    public void AfterCheckinDocument(IELOObject o) { o.Memo = ""stored as "" + o.MD5CheckSum; }
                }";
            ELOObject eloObject = Transformed(InvoiceProfile(false, KeywordingHandling.Always), provider, "S-1", Elo.TempFile("scripted"));

            Sord doc = Elo.Server(connection).checkoutSord(provider.StoreDocument(eloObject));

            Assert.True(provider.HasScript);
            Assert.Equal("S-1-checked", Key(doc, "INVNO"));
            // The memo is changed after check-in, so the change shows only on the local object.
            Assert.Equal("stored as " + doc.docVersion.md5, eloObject.Memo);
        }
    }
}

// One short example of the library: what a migration tool does with it. It loads migration.config,
// checks the licence, transforms a few sample records into ELO objects, stores them in the
// repository (the Index Server stand-in) and records each in the SQLite tracking database.
using System;
using System.IO;
using System.Linq;
using Belveza.ECM.Migration.Common;
using Belveza.ECM.Migration.Common.Schema;
using Belveza.Parsers.Expressions;
using DevExpress.Data.Filtering;

class Program
{
    // Number, customer, invoice date and document file of each source record; the third file is missing.
    static readonly object[][] Records =
    {
        new object[] { "1001", "ACME Corp", new DateTime(2019, 3, 14), "invoice-1001.txt" },
        new object[] { "1002", "Globex", new DateTime(2020, 7, 1), "invoice-1002.txt" },
        new object[] { "1003", "Globex", new DateTime(2021, 1, 5), "invoice-1003.txt" },
    };

    static void Main()
    {
        // Makes the program's own folder the current directory, so the relative paths used below
        // ("migration.config", "tracking.db" and the "documents" folder) resolve next to the
        // executable rather than wherever the program was started from.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        MigrationConfig config = MigrationConfig.FromFile("migration.config");
        MigrationProfile profile = config.FindMigrationProfile("Invoices", ELOMigrationProfileType.Undefined);
        ConnectionProfile connection = profile.ConnectionProfile;

        IELOProvider provider = connection.CreateProvider();
        // The licence is checked before the keywording form is written or any document is stored.
        ELOLicenseChecker.CheckLicense(provider);
        KeywordingForm form = new KeywordingForm { FormName = profile.MaskName };
        // Only mappings whose MapField is false become elements of the form, each under its
        // TargetName; the form is named after the profile's MaskName and is written once, before
        // the record loop.
        foreach (FieldMapping mapping in profile.FieldMappings.Where(m => !m.MapField))
            form.FormElements.Add(new KeywordingFormElement(mapping.TargetName, true));
        provider.WriteKeywordingForm(form);

        // File.Delete does not throw when the file is absent, so a first run passes this line.
        File.Delete("tracking.db");
        using (MigrationDatabaseXpo db = new MigrationDatabaseXpo(connection.MigrationDbProfile))
        {
            db.Open();
            // Both repositories are registered once and shared by every MigrationDocument and
            // every WriteError call in the loop.
            MigrationRepository source = db.RegisterRepository("legacy", "Legacy archive", "Source");
            MigrationRepository target = db.RegisterRepository(provider.GetArchiveGuid(), provider.GetArchiveName(), "ELO");
            // One parser serves all records; each record gets its own ExpressionDictionary and
            // ELOObject.
            ExpressionParser2 parser = new ExpressionParser2();
            foreach (object[] record in Records)
            {
                string id = (string)record[0];
                // Number, Customer and Date are the names the profile's expressions can read; the
                // same dictionary is later handed to StoreDocument.
                ExpressionDictionary dic = new ExpressionDictionary { { "Number", id }, { "Customer", record[1] }, { "Date", record[2] } };
                // For the first record this gives documents\invoice-1001.txt on Windows, relative
                // to the directory set at the start of Main.
                ELOObject eloObject = new ELOObject { FileName = Path.Combine("documents", (string)record[3]) };
                // Transform runs outside the try, so an exception from it leaves Main instead of
                // being recorded with WriteError.
                parser.Transform(profile, dic, eloObject, provider);
                try
                {
                    MigrationDocument doc = new MigrationDocument(db.Session) { RepositorySource = source, RepositoryDest = target, DocSourceID = id, Status = MigrationStatus.Imported };
                    doc.StartTime();
                    doc.DocDestID = provider.StoreDocument(eloObject, dic);
                    doc.MD5CheckSum = eloObject.MD5CheckSum;
                    // The tracking row is written only after StoreDocument has returned and the
                    // checksum has been copied.
                    db.WriteRecord(doc);
                    Console.WriteLine("{0}: stored as {1} in {2}", id, doc.DocDestID, eloObject.Structures[0].ToString("/"));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0}: {1}", id, ex.Message);
                    // A failed record is logged by its source id and both repositories with the
                    // exception message, and the loop goes on with the next record.
                    db.WriteError(id, null, null, source, target, 1, ex.Message);
                }
            }
            // The criteria "True" places no condition, so the count covers every MigrationDocument
            // row, failed records included.
            Console.WriteLine("Tracking database: {0} records", db.CountRecords<MigrationDocument>(CriteriaOperator.Parse("True")));
        }
        // Runs after the using block has disposed the tracking database.
        ELOProviderFactory.DisposeInstances();
    }
}

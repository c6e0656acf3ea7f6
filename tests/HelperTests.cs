/*
 * Exercises small helpers of the migration library: the string cipher, repository path structures,
 * the Utils functions, archive field typing and lookup, and a few collections and descriptors.
 * Each test builds its own inputs and checks the results directly. The assembly attribute below
 * turns off parallel test runs for the whole test assembly. Other tests in this assembly change
 * shared static state, such as GlobalSettings.IsDemoMode and the log4net configuration.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using Belveza.ECM.Migration.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J21 string cipher and J22 helpers.</summary>
    public class HelperTests
    {
        [Fact]
        public void StringCipherRoundTripsAndRefusesAWrongPassPhrase()
        {
            string cipher = StringCipher.Encrypt("geheim äöü", "pass phrase");

            Assert.Equal("geheim äöü", StringCipher.Decrypt(cipher, "pass phrase"));
            // Encrypting the same text with the same pass phrase twice must give different cipher
            // texts, so a fixed output for a given input would fail here.
            Assert.NotEqual(cipher, StringCipher.Encrypt("geheim äöü", "pass phrase"));
            // A wrong key mostly fails the padding check; when the padding happens to fit, the text is garbage.
            try { Assert.NotEqual("geheim äöü", StringCipher.Decrypt(cipher, "other phrase")); }
            catch (CryptographicException) { }
        }

        [Fact]
        public void RepositoryStructureParsesSplitsFillsAndPrintsPaths()
        {
            // A leading slash yields an empty first element, so '/Invoices/2024' becomes three
            // elements, and an element built from a path has keywording off, as element 1 shows.
            RepositoryStructure fromPath = RepositoryStructure.FromArcPath("/Invoices/2024");
            Assert.Equal(new[] { "", "Invoices", "2024" }, fromPath.Elements.Select(e => e.DisplayName));
            Assert.False(fromPath[1].ApplyKeywording);

            RepositoryStructure structure = new RepositoryStructure();
            structure.Elements.Add(new RepositoryStructureElement("A¶¶B") { SortMode = ElementSortMode.InsertDate });
            structure.Elements.Add(new RepositoryStructureElement("  "));
            structure.Elements.Add(new RepositoryStructureElement("C"));
            // Blanks are replaced before the split, so the whitespace-only element becomes
            // <empty>; the empty part between the doubled separator in 'A¶¶B' is dropped rather
            // than replaced, and the split parts keep the source element's sort mode.
            structure.ReplaceEmptyElements("<empty>");
            structure.SplitElements("¶");

            Assert.Equal(new[] { "A", "B", "<empty>", "C" }, structure.Elements.Select(e => e.DisplayName));
            Assert.Equal(ElementSortMode.InsertDate, structure[1].SortMode);
            // ToString puts the separator before every element, including the first; without an
            // argument the separator is ¶.
            Assert.Equal("\\A\\B\\<empty>\\C", structure.ToString("\\"));
            Assert.Equal("¶A¶B¶<empty>¶C", structure.ToString());
        }

        [Fact]
        public void UtilsFollowTheirBasicRules()
        {
            // Mid counts from 1: start 2 and length 3 on 'abcdef' give 'bcd', and a length past
            // the end is cut to the rest, so start 5 gives 'ef'.
            Assert.Equal("bcd", Utils.Mid("abcdef", 2, 3));
            Assert.Equal("ef", Utils.Mid("abcdef", 5, 10));
            Assert.Equal("x", Utils.NZ(DBNull.Value, "x"));
            Assert.Equal("x", Utils.NZ(null, "x"));
            // NZ substitutes the default for null and DBNull, but zero is a real value and comes
            // back as 0.
            Assert.Equal(0, Utils.NZ(0, "x"));
            // An empty string does not parse to zero but to the decimal with all bits set and the
            // sign negative, which is decimal.MinValue; a lone '.' gives 0.
            Assert.Equal(new decimal(-1, -1, -1, true, 0), Utils.ParseDecimal(""));
            Assert.Equal(0m, Utils.ParseDecimal("."));
            // IsNumeric trims spaces and accepts the empty string, but a minus sign or a decimal
            // point makes it fail.
            Assert.True(Utils.IsNumeric(" 0815 "));
            Assert.True(Utils.IsNumeric(""));
            Assert.False(Utils.IsNumeric("-1"));
            Assert.False(Utils.IsNumeric("1.5"));

            using (System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView { AutoGenerateColumns = false })
            {
                System.Windows.Forms.DataGridViewColumn designed = new System.Windows.Forms.DataGridViewTextBoxColumn { DataPropertyName = "Length" };
                grid.Columns.Add(designed);
                grid.DataSource = new[] { "ab", "cde" };
                // With AutoGenerateColumns off, RefreshDataGrid must keep the designed column
                // object rather than rebuilding the columns from the data source.
                Utils.RefreshDataGrid(grid);
                Assert.Same(designed, grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single());
            }
        }

        /// <summary>
        /// An empty concrete subclass lets the tests create ArchiveFieldBase instances.
        /// </summary>
        [Serializable]
        private class Field : ArchiveFieldBase
        {
        }

        [Fact]
        public void ArchiveFieldsTakeTheirTypeFromTheIndexAndAreFoundByName()
        {
            // Without an explicit FieldType the type follows the index: 40 gives Text40, 70 a date
            // field and 200 Unknown, while the explicit Text on index 250 is kept.
            Field text40 = new Field { Name = "Title", Index = 40 };
            Field date = new Field { Name = "Created", Index = 70 };
            Field memo = new Field { Name = "Notes", FieldType = ArchiveFieldType.Text, Index = 250 };
            Field unknown = new Field { Name = "Gap", Index = 200 };
            ArchiveFieldBaseCollection fields = new ArchiveFieldBaseCollection { text40, date, memo, unknown };

            Assert.Equal(ArchiveFieldType.Text40, text40.FieldType);
            Assert.Equal(ArchiveFieldType.Text, memo.FieldType);
            Assert.Equal(ArchiveFieldType.Unknown, unknown.FieldType);
            // Lookup by name ignores case and returns null, not an exception, for an unknown name.
            Assert.Same(date, fields["CREATED"]);
            Assert.Null(fields["missing"]);
            Assert.Equal(new ArchiveFieldBase[] { date }, fields.GetDateFields());

            // The collection's Clone gives a new collection holding the same field objects, while
            // a field's own Clone gives a new object whose ToString wraps the name in braces.
            IArchiveFieldCollection clone = fields.Clone();
            Assert.NotSame(fields, clone);
            Assert.Same(text40, clone["title"]);
            ArchiveFieldBase deep = text40.Clone();
            Assert.NotSame(text40, deep);
            Assert.Equal("{Title}", deep.ToString());
        }

        [Fact]
        public void SmallCollectionsAndDescriptorsKeepTheirRules()
        {
            KeywordingFormElementCollection elements = new KeywordingFormElementCollection { new KeywordingFormElement("INVNO", true) };
            Assert.Equal("INVNO", elements["invno"].Caption);
            Assert.Null(elements["other"]);

            MissingPageEntryCollection pages = new MissingPageEntryCollection();
            // AddRange takes null as a no-op, and ToArray returns a copy that still holds the
            // entry after Clear.
            pages.AddRange(null);
            pages.AddRange(new[] { new MissingPageEntry("p1", 7, 1) });
            MissingPageEntry[] copy = pages.ToArray();
            pages.Clear();
            Assert.Single(copy);
            Assert.Equal("DocumentID:=7, PageNumber:=1, CalculatedPath:=p1", copy[0].ToString());

            // A DocumentFile counts as empty until a page file name is added, and an ArchiveDisk
            // becomes valid once a path is added.
            DocumentFile file = new DocumentFile();
            Assert.True(file.IsEmpty());
            file.PageFileNames.Add("page1.tif");
            Assert.False(file.IsEmpty());

            ArchiveDisk disk = new ArchiveDisk();
            Assert.False(disk.IsValid);
            disk.Paths.Add("/mnt/disk1");
            Assert.True(disk.IsValid);
        }
    }
}

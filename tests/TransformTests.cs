/*
 * Runs ExpressionParser2.Transform with a MigrationProfile and a fixed record of field values into
 * a fresh ELOObject. It then checks what lands on the object: texts, dates, file name, user, index
 * fields and repository paths. Placeholders in the profile name record fields, and the provider is
 * passed along for user lookup and for its script hook. The last test validates a hand-built
 * object with the provider's CheckObject.
 */
using System;
using System.Linq;
using Belveza.ECM.Migration.Common;
using Belveza.Parsers.Expressions;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J2: ExpressionParser2.Transform fills an ELOObject as a migrator calls it.</summary>
    public class TransformTests
    {
        /// <summary>
        /// Built anew on each call. Tags holds two values joined by ¶, Nothing is empty and
        /// HasCustomer is false; each of these feeds one structure case.
        /// </summary>
        private static ExpressionDictionary Record()
        {
            return new ExpressionDictionary
            {
                { "Title", "Offer" }, { "Number", 42 }, { "Code", "0815" }, { "Customer", "ACME" },
                { "Written", new DateTime(2001, 2, 3) }, { "Scanned", new DateTime(2002, 3, 4, 5, 6, 7) }, { "Expires", new DateTime(2030, 1, 1) },
                { "Owner", "archivist" }, { "OwnerId", 17 }, { "HasCustomer", false }, { "Nothing", "" }, { "Tags", "red¶blue" }
            };
        }

        private static ELOObject Transform(MigrationProfile profile, ExpressionDictionary dic, IELOProvider provider)
        {
            ELOObject eloObject = new ELOObject();
            new ExpressionParser2().Transform(profile, dic, eloObject, provider);
            return eloObject;
        }

        [Fact]
        public void TransformFillsTextsDatesFileNameAndUser()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            MigrationProfile profile = new MigrationProfile
            {
                Short = "{Title} {Number}", Memo = "[Customer]", MaskName = "Offer", XDate = "{Written}", IDate = "{Scanned}",
                ExpiryDate = "{Expires}", FileName = "{Code}.tif", UserNameID = "{Owner}", CreateUsers = true
            };

            ELOObject eloObject = Transform(profile, Record(), provider);

            Assert.Equal("Offer 42", eloObject.Short);
            Assert.Equal("ACME", eloObject.Memo);
            Assert.Equal("Offer", eloObject.MaskName);
            Assert.Equal(new DateTime(2001, 2, 3), eloObject.XDate);
            Assert.Equal(new DateTime(2002, 3, 4, 5, 6, 7), eloObject.IDate);
            Assert.True(eloObject.IsIDateSet);
            Assert.Equal(new DateTime(2030, 1, 1), eloObject.ExpiryDate);
            Assert.Equal("0815.tif", eloObject.AltFileName);
            // A name in UserNameID is turned into an id through the provider's user lookup. A
            // numeric field such as OwnerId is taken as the id itself (17).
            Assert.Equal(provider.LookupUserName("archivist", false), eloObject.UserID);
            Assert.Same(profile, eloObject.MigrationProfile);

            profile.UserNameID = "{OwnerId}";
            Assert.Equal(17, Transform(profile, Record(), provider).UserID);

            // A date slot fed a non-date value fails with the exact message checked here. An
            // unknown field fails with a message naming it.
            profile.XDate = "{Title}";
            Exception ex = Assert.ThrowsAny<Exception>(() => Transform(profile, Record(), provider));
            Assert.Equal("eloObject::XDate value is no date time", ex.Message);
            profile.XDate = "{Missing}";
            Assert.Contains("Missing", Assert.ThrowsAny<Exception>(() => Transform(profile, Record(), provider)).Message);
        }

        [Fact]
        public void TransformMapsFieldsAndFormatsNumbers()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            MigrationProfile profile = new MigrationProfile();
            profile.FieldMappings.Add(new FieldMapping { TargetName = "TITLE", Value = "{Title}" });
            profile.FieldMappings.Add(new FieldMapping { TargetName = "NUMBER", Value = "{Number}", MapField = true });
            profile.FieldMappings.Add(new FieldMapping { TargetName = "CODE", Value = "{Code}" });

            ELOObject eloObject = Transform(profile, Record(), provider);

            // Index fields keep the order of the mappings and lookup by name ignores case. The
            // number is stored as text, and "0815" keeps its leading zero.
            Assert.Equal(new[] { "TITLE", "NUMBER", "CODE" }, eloObject.Keys.Values.Select(k => k.Name));
            Assert.Equal("Offer", eloObject.Keys["title"].Value);
            Assert.Equal("42", eloObject.Keys["NUMBER"].Value);
            Assert.True(eloObject.Keys["NUMBER"].MapField);
            Assert.False(eloObject.Keys["TITLE"].MapField);
            Assert.Equal("0815", eloObject.Keys["CODE"].Value);
        }

        [Fact]
        public void TransformBuildsStructuresWithConditionsEmptyElementsAndSplits()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            MigrationProfile profile = new MigrationProfile();
            RepositoryStructure structure = new RepositoryStructure();
            // Expected path from these four elements: Offers; Customer dropped because its
            // condition HasCustomer is false; Nothing rendered as "<empty>"; Tags split at ¶ into
            // red and blue. Together they give ¶Offers¶<empty>¶red¶blue.
            structure.Elements.Add(new RepositoryStructureElement("Offers") { SortMode = ElementSortMode.Manual, AlwaysNew = true });
            structure.Elements.Add(new RepositoryStructureElement("{Customer}") { Condition = "{HasCustomer}" });
            structure.Elements.Add(new RepositoryStructureElement("{Nothing}") { ApplyKeywording = true });
            structure.Elements.Add(new RepositoryStructureElement("{Tags}") { SortMode = ElementSortMode.DocumentDateInverse });
            profile.Structures.Add(structure);

            RepositoryStructure result = Transform(profile, Record(), provider).Structures.Single();

            Assert.Equal("¶Offers¶<empty>¶red¶blue", result.ToString("¶"));
            // Element options follow their elements. Once the condition drops Customer, the
            // keywording flag sits at index 1, and the sort mode of Tags ends up on blue at index
            // 3.
            Assert.True(result[0].AlwaysNew);
            Assert.Equal(ElementSortMode.Manual, result[0].SortMode);
            Assert.True(result[1].ApplyKeywording);
            Assert.Equal(ElementSortMode.DocumentDateInverse, result[3].SortMode);
            // The profile's own structure keeps its template unchanged.
            Assert.Equal("{Tags}", structure[3].DisplayName);
        }

        [Fact]
        public void BeforeParseStructuresReachesTheProvidersScript()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            // The provider compiles this script, and its BeforeParseStructures runs before
            // structure templates are evaluated. The path therefore shows the value the script set
            // instead of ACME.
            provider.ScriptCode = @"
                using Belveza.ECM.Migration.Common;
                public class Script
                {
                    public void BeforeParseStructures(IELOObject o) { o.ExpressionDictionary[""Customer""] = ""Globex""; }
                }";
            MigrationProfile profile = new MigrationProfile();
            RepositoryStructure structure = new RepositoryStructure();
            structure.Elements.Add(new RepositoryStructureElement("{Customer}"));
            profile.Structures.Add(structure);

            Assert.Equal("¶Globex", Transform(profile, Record(), provider).Structures[0].ToString("¶"));
        }

        [Fact]
        public void CheckObjectReportsEveryProblemInOneException()
        {
            ELOIXProvider provider = Elo.LoggedIn(Elo.NewConnection());
            // A short name of 129 characters is one over the 128 limit, and the second structure
            // has a whitespace-only element. Both problems come back in one message, one line each
            // after the header, with the structure numbered from 1.
            ELOObject eloObject = new ELOObject { Short = new string('x', 129) };
            foreach (string[] names in new[] { new[] { "A", "B" }, new[] { "A", "B", " ", "C" } })
            {
                RepositoryStructure structure = new RepositoryStructure();
                foreach (string name in names)
                    structure.Elements.Add(new RepositoryStructureElement(name));
                eloObject.Structures.Add(structure);
            }

            Exception ex = Assert.ThrowsAny<Exception>(() => provider.CheckObject(eloObject));

            Assert.Equal("Object validation exception:\r\nShortName of object is longer than allowed 129 > 128\r\nStructure #2 with empty arc path element: ¶A¶B¶ ¶C", ex.Message);
            // With both problems removed, the same object passes.
            eloObject.Short = "fine";
            eloObject.Structures.RemoveAt(1);
            provider.CheckObject(eloObject);
        }
    }
}

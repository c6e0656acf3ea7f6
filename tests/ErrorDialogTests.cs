/*
 * Checks how MigrationException sorts a wrapped cause into a code and builds its extended text,
 * and that FormMigrationError shows that exception and closes with Abort. The dialog test reads
 * the control texts from a Shown handler and then clicks Abort there, so ShowDialog returns
 * without user input.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Belveza.ECM.Migration.Common;
using Belveza.ECM.Migration.Common.Forms;
using Belveza.Imaging;
using Xunit;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>J13: migration exceptions and the error dialog.</summary>
    public class ErrorDialogTests
    {
        [Fact]
        public void MigrationExceptionClassifiesItsCause()
        {
            // Two missing pages give a file stack of length 2, and entries are numbered from zero,
            // so the second page (doc1_p3, page 3) appears as [1].
            MigrationException missing = new MigrationException(new MissingPagesException(new[] { new MissingPageEntry("doc1_p2", 1, 2), new MissingPageEntry("doc1_p3", 1, 3) }));
            Assert.Equal(MigrationExceptionCode.MissingPagesException, missing.Code);
            Assert.Contains("[1]: DocumentID:=1, PageNumber:=3, CalculatedPath:=doc1_p3", missing.ExtendedInformation);
            Assert.StartsWith("File stack [Length := 2]:", missing.ExtendedInformation);

            // The file names follow the message, and the second one, b.tif, is listed as entry [1]
            // of the extended information.
            MigrationException imaging = new MigrationException(new ImagingException("merge failed", "a.tif", "b.tif"));
            Assert.Equal(MigrationExceptionCode.ImagingException, imaging.Code);
            Assert.Contains("[1]: b.tif", imaging.ExtendedInformation);

            Assert.Equal(MigrationExceptionCode.BlankFileException, new MigrationException(new BlankFileException("empty.tif")).Code);
            // A cause outside the known migration exception types is classed as ExternalException,
            // and FormatMessage puts the cause's type name in brackets before its message.
            MigrationException other = new MigrationException(new InvalidOperationException("boom"));
            Assert.Equal(MigrationExceptionCode.ExternalException, other.Code);
            Assert.Equal("[InvalidOperationException]: boom", other.FormatMessage());
        }

        [Fact]
        public void ErrorDialogShowsTheExceptionAndClosesWithAbort()
        {
            MigrationException mex = new MigrationException(new BlankFileException("empty.tif"));
            using (FormMigrationError form = new FormMigrationError(4711, "empty.tif", mex))
            {
                string[] texts = null;
                // Shown fires once the form is visible, so the texts can be read and Abort clicked
                // while ShowDialog is still blocking; Find searches child controls recursively and
                // [0] takes the first match.
                form.Shown += delegate
                {
                    texts = new[] { "lblCaption1", "lblSynopsis", "lblMessage", "txtExtendedInfo" }.Select(name => form.Controls.Find(name, true)[0].Text).ToArray();
                    ((Button)form.Controls.Find("cmdAbort", true)[0]).PerformClick();
                };

                Assert.Equal(DialogResult.Abort, form.ShowDialog());
                Assert.Equal("Migration error for document 4711", texts[0]);
                Assert.Equal(mex.Synopsis, texts[1]);
                Assert.Equal(mex.FormatMessage(), texts[2]);
                // The extended info box puts the file name given to the constructor and a
                // separator line, joined with CRLF, above the exception's own extended
                // information.
                Assert.Equal("FileName := empty.tif\r\n------------------------------------\r\n\r\n" + mex.ExtendedInformation, texts[3]);
                Assert.NotNull(((PictureBox)form.Controls.Find("pbError", true)[0]).Image);
            }
        }
    }
}

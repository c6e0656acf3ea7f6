/*
 * Wraps any exception raised during migration and classifies it into a MigrationExceptionCode with
 * a fixed synopsis. For the imaging exception types that carry file names, those names are
 * extracted. The message and inner exception come straight from the wrapped exception, and
 * ExtendedInformation and FormatMessage build report text from the stored names and that inner
 * exception.
 */
using System;
using System.Text;
using Belveza.Imaging;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationException : Exception
	{
		private MigrationExceptionCode _code;
		private string[] _affectedFileNames = new string[0];
		private string _exceptionTypeName = string.Empty;
		private string _synopsis = string.Empty;

		/// <summary>
		/// innerException must not be null, because its Message is read before the body runs.
		/// </summary>
		public MigrationException(Exception innerException) : base(innerException.Message, innerException)
		{
			// The first matching type test decides the code; any unrecognised type becomes
			// ExternalException with no file names.
			if (innerException is MissingPagesException)
			{
				this._code = MigrationExceptionCode.MissingPagesException;
				this._synopsis = "One or more document pages seem to be missing during the migration process.";
				MissingPagesException mex = (MissingPagesException)innerException;
				// One entry per missing page, each rendered with its ToString.
				string[] names = new string[mex.MissingPages.Count];
				int i = 0;

				foreach(MissingPageEntry entry in mex.MissingPages)
				{
					names[i++] = entry.ToString();
				}

				this._affectedFileNames = names;
			}
			else if (innerException is BlankFileException)
			{
				this._code = MigrationExceptionCode.BlankFileException;
				this._synopsis = "The migrator detected a blank document file. ELO repositories cannot archive files of zero length.";
			}
			else if (innerException is ImagingException)
			{
				this._code = MigrationExceptionCode.ImagingException;
				this._synopsis = "The GDI+ Kernel failed to commit an imaging operation. Likely to occur in case of missing of corrupt TIF-files in an approach of merging them together.";
				this._affectedFileNames = ((ImagingException)innerException).AffectedFileNames;
			}
			else
			{
				this._code = MigrationExceptionCode.ExternalException;
				this._synopsis = "An unknown exception occured";
			}
			this._exceptionTypeName = this.InnerException.GetType().Name;
		}

		public MigrationExceptionCode Code
		{
			get
			{
				return this._code;
			}
		}

		public string ExceptionTypeName
		{
			get
			{
				return this._exceptionTypeName;
			}
		}

		public string ExtendedInformation
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				string sep = "----------------------------------------";

				// The report is a header with the file count and a dash separator, one "[index]:
				// name" line per file, two blank lines, then the inner stack trace; with no files,
				// only the header precedes the trace.
				sb.AppendFormat("File stack [Length := {0}]:\r\n{1}\r\n\r\n", this._affectedFileNames.Length, sep);
				for(int i=0; i<_affectedFileNames.Length; i++)
				{
					sb.AppendFormat("[{0}]: {1}\r\n", i, _affectedFileNames[i]);
				}
				sb.AppendLine("");
				sb.AppendLine("");
				sb.AppendFormat("Stack trace:\r\n{0}\r\n\r\n{1}", sep, this.InnerException.StackTrace);

				return sb.ToString();
			}
		}

		public string FormatMessage()
		{
			return string.Format("[{0}]: {1}", this._exceptionTypeName, this.InnerException.Message);
		}

		public string Synopsis
		{
			get
			{
				return this._synopsis;
			}
		}
	}
}

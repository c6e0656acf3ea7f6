/*
 * Tracks document migration progress in an XPO-mapped store. Repositories are registered or looked
 * up by external id, and per-document records are created, read, bulk-imported from a delimited
 * text file, marked as errors or deleted. Both constructors build a reflection dictionary for the
 * three persistent classes before any query runs. Most reads and writes go through the inherited
 * Session, so objects saved by these methods share it; DeleteRepositoryRecords instead opens its
 * own UnitOfWork on the data layer and commits at once. SyncStatistics recomputes each
 * repository's error count from its document records and returns a text summary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Belveza.ECM.Migration.Common.Schema;

namespace Belveza.ECM.Migration.Common
{
	public class MigrationDatabaseXpo : DatabaseLayerXpo
	{
		public MigrationDatabaseXpo(MigrationDbProfile profile) : base(profile)
		{
			InitRefDict();
		}

		public MigrationDatabaseXpo(string xpoConnectionString) : base(xpoConnectionString)
		{
			InitRefDict();
		}

		protected void InitRefDict()
		{
			ReflectionDictionary dict = new ReflectionDictionary();
			// Collects XPO class metadata for the three persistent classes; the result replaces
			// the inherited _refDictionary.
			dict.GetDataStoreSchema(new Type[]{typeof(MigrationDocument), typeof(MigrationRepository), typeof(MigrationDocumentVersion)});
			_refDictionary = dict;
		}

		/// <summary>
		/// Throws if no repository has this external id, because ReadRepository then returns null
		/// and the overload below reads rep.Oid.
		/// </summary>
		public void DeleteRepositoryRecords(string externalId)
		{
			this.DeleteRepositoryRecords(this.ReadRepository(externalId));
		}

		public void DeleteRepositoryRecords(MigrationRepository rep)
		{
			this.DeleteRepositoryRecords(rep, null);
		}

		public void DeleteRepositoryRecords(MigrationRepository rep, MigrationStatus? status)
		{
			// Filters on the repository key; with a status the filter becomes, for Oid 5 and a
			// status whose value is 2, RepositorySource = 5 And Status = 2, the status compared as
			// its integer value.
			CriteriaOperator crit = CriteriaOperator.Parse("RepositorySource = ?", rep.Oid);
			if (status.HasValue)
			{
				crit = CriteriaOperator.And(crit, CriteriaOperator.Parse("Status = ?", (int) status.Value));
			}
			// A separate UnitOfWork on the data layer runs the delete and commits it before
			// returning, independent of the shared Session.
			using (UnitOfWork uow = new UnitOfWork(this._dataLayer))
			{
				// Only MigrationDocument records match; the repository record itself is kept.
				uow.Delete<MigrationDocument>(crit);
				uow.CommitChanges();
			}
		}

		/// <summary>
		/// Uses a semicolon as the column delimiter.
		/// </summary>
		public void ImportData(MigrationRepository srcRep, MigrationRepository targetRep, string fileName)
		{
			this.ImportData(srcRep, targetRep, fileName, ';');
		}

		/// <summary>
		/// Reads the file line by line. The first line is a header naming one MigrationDocument
		/// property per column. Every later line becomes one new document in Session, linked to
		/// both repositories and stamped Imported with the current time, then filled column by
		/// column and saved.
		/// </summary>
		public void ImportData(MigrationRepository srcRep, MigrationRepository targetRep, string fileName, char delimiter)
		{
			bool first = true;
			List<string> propNames = new List<string>();
			List<PropertyInfo> infos = new List<PropertyInfo>();
			Type type = typeof(MigrationDocument);
			int linecount = 0;
			using (StreamReader reader = new StreamReader(fileName))
			{
				string fileLine;
				while ((fileLine = reader.ReadLine()) != null)
				{
					if (this._statusReceiver != null)
					{
						this._statusReceiver.Status(string.Format("Importing status line {0} ...", linecount));
					}
					// A plain split with no quoting: a delimiter inside a value produces an extra
					// column, and an empty line yields one empty part.
					string[] parts = fileLine.Split(new char[]{delimiter});
					if (first)
					{
						first = false;
						propNames.AddRange(parts);
						for (int i = 0; i < parts.Length; i++)
						{
							// Public instance properties are matched ignoring case; a header name
							// that matches none aborts the import before any data line is read.
							PropertyInfo propInfo = type.GetProperty(parts[i], BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
							if (propInfo != null)
							{
								infos.Add(propInfo);
							}
							else
							{
								throw new Exception("Unknown property " + parts[i] + " for import!");
							}
						}
					}
					else
					{
						MigrationDocument target = new MigrationDocument(this.Session);
						target.RepositoryDest = targetRep;
						target.RepositorySource = srcRep;
						target.Status = MigrationStatus.Imported;
						target.DateCreated = DateTime.Now;
						// Columns map to properties by position, so a data line with fewer parts
						// leaves the remaining properties at their defaults.
						for (int i = 0; i < parts.Length; i++)
						{
							PropertyInfo prop = infos[i];
							object objValue = parts[i];
							// Property names are compared in lower case; a Status column is parsed
							// by Enum.Parse, case-sensitively, and overwrites the Imported default
							// set above.
							if (prop.Name.ToLower() == "timeforconversion")
							{
								objValue = Convert.ToInt64(objValue);
							}
							else if (prop.Name.ToLower() == "status")
							{
								objValue = Enum.Parse(typeof(MigrationStatus), (string) objValue);
							}
							else
							{
								// Other columns go through Convert.ChangeType to the property's
								// type, which uses the current culture for numbers and dates.
								objValue = Convert.ChangeType(parts[i], prop.PropertyType);
							}
							prop.SetValue(target, objValue, null);
						}
						// A destination id is required only while the status is still Imported,
						// and the source id is checked only when that first test passes; either
						// failure throws and stops the import, with earlier rows already passed to
						// Save.
						if (string.IsNullOrEmpty(target.DocDestID) && target.Status == MigrationStatus.Imported)
						{
							throw new Exception("Doc-destination ID is empty");
						}
						else if (string.IsNullOrEmpty(target.DocSourceID))
						{
							throw new Exception("Doc-source ID is empty");
						}
						target.Save();
					}
					linecount++;
				}
			}
		}

		public MigrationRepository RegisterRepository(string repId, string repName, string repType)
		{
			MigrationRepository rep = null;
			// Looks up by type and external id together and creates the repository when absent;
			// the name is overwritten on every call, so registering again renames the existing
			// record rather than adding a second one.
			CriteriaOperator crit = CriteriaOperator.Parse("Type = ? And ExternalId = ?", repType, repId);
			rep = this.Session.FindObject<MigrationRepository>(crit);
			if (rep == null)
			{
				rep = new MigrationRepository(this.Session);
				rep.Type = repType;
				rep.ExternalId = repId;
			}
			rep.Name = repName;
			rep.Save();
			return rep;
		}

		public MigrationRepository ReadRepository(string externalId)
		{
			// Matches on ExternalId alone, without the Type that RegisterRepository also requires;
			// returns null when nothing matches.
			var crit = CriteriaOperator.Parse("ExternalId = ?", externalId);
			return this.Session.FindObject<MigrationRepository>(crit);
		}

		public MigrationDocument ReadRecord(MigrationRepository repSrc, string docId)
		{
			// Ignores the page range, so when one source document has several page-range records,
			// one of them is returned.
			var crit = CriteriaOperator.Parse("RepositorySource = ? And DocSourceID = ?", repSrc.Oid, docId);
			return this.Session.FindObject<MigrationDocument>(crit);
		}

		public MigrationDocument ReadRecord(MigrationRepository repSrc, string docId, int startPage, int endPage)
		{
			// Exact match on all four values; WriteError uses it when both page bounds are known.
			var crit = CriteriaOperator.Parse("RepositorySource = ? And DocSourceID = ? And StartPage = ? And EndPage = ?", repSrc.Oid, docId, startPage, endPage);
			return this.Session.FindObject<MigrationDocument>(crit);
		}

		public string SyncStatistics()
		{
			XPCollection<MigrationRepository> repositories = new XPCollection<MigrationRepository>(this._session);
			StringBuilder stats = new StringBuilder();

			// For each repository, counts documents in either error status, stores the count and
			// saves the repository, even when the count is zero.
			foreach (MigrationRepository rep in repositories)
			{
				// Passes the repository object itself as the parameter, where the other queries
				// pass its Oid.
				var crit = CriteriaOperator.Parse("(Status = ? Or Status = ?) And RepositorySource = ?", MigrationStatus.IntegrityError, MigrationStatus.Error, rep);
				int errorCount = this.CountRecords<MigrationDocument>(crit);
				rep.ErrorCount = errorCount;
				if (errorCount > 0)
				{
					// Only repositories with errors appear, one line each, such as "Scans --> 3";
					// with no errors the result is an empty string.
					stats.AppendFormat("{0} --> {1}\r\n", rep.Name, rep.ErrorCount);
				}
				rep.Save();
			}
			return stats.ToString();
		}

		public void WriteRecord(MigrationDocument doc)
		{
			doc.Save();
		}

		public void WriteRecord(MigrationRepository rep)
		{
			rep.Save();
		}

		/// <summary>
		/// Upserts an error record. It finds the record by page range when both bounds are given,
		/// otherwise by source id alone, and creates one if none is found.
		/// </summary>
		public void WriteError(string docSourceID, int? startPage, int? endPage, MigrationRepository repSrc, MigrationRepository repDst, int errorCode, string errorText)
		{
			MigrationDocument mdoc = null;
			if (startPage.HasValue && endPage.HasValue)
			{
				mdoc = this.ReadRecord(repSrc, docSourceID, startPage.Value, endPage.Value);
			}
			else
			{
				mdoc = this.ReadRecord(repSrc, docSourceID);
			}
			if (mdoc == null)
			{
				mdoc = new MigrationDocument(this._session);
			}
			mdoc.RepositoryDest = repDst;
			mdoc.RepositorySource = repSrc;
			// DateCreated is reset to the current time, even on an existing record.
			mdoc.DateCreated = DateTime.Now;
			mdoc.StartPage = startPage;
			mdoc.EndPage = endPage;
			mdoc.DocSourceID = docSourceID;
			mdoc.ErrorText = errorText;
			mdoc.Status = MigrationStatus.Error;
			mdoc.Save();
		}
	}
}

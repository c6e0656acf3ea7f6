/*
 * Keeps the migration bookkeeping in the info database on top of UniversalDatabaseLayer. Open
 * creates the document, invalid-file, error and repository tables if they are missing, and the
 * other methods read and write rows in them with SQL text built here. Writes follow one pattern:
 * select the row by key, add a new row to the returned DataTable when none exists or edit the
 * found one, then pass the table to Update. String values placed inside quotes go through
 * EscapeSql first, and Open has to run before the other methods so the tables exist.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data.SqlServerCe;
using MySql.Data.MySqlClient;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// This class handles reading from and writing to the info database.
	/// </summary>
	[Obsolete]
	public class MigrationDatabase : UniversalDatabaseLayer
	{

		#region Constructor

		public MigrationDatabase(DBConnectionInfo info) : base(info)
		{
            
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
		/// becomes O''Neil; Convert.ToString turns null into an empty string.
		/// </summary>
		private static string EscapeSql(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Removes only the tblDocuments row; invalid-file rows with the same DocUniqueID stay.
		/// </summary>
		public void DeleteRecord(string docUniqueID)
		{
			string sqlString = String.Format("DELETE FROM tblDocuments WHERE DocUniqueID = '{0}'", EscapeSql(docUniqueID));
            Execute(sqlString);
		}

		/// <summary>
		/// Finds the document id that is the greatest in the source system and still has a 
		/// match in the destination system. This is so the tool will only try to migrate
		/// data from the source system that already exists in the destination system.
		/// </summary>
		/// <param name="archiveid">source archive id</param>
		public Int32 GetLastDocID(string archiveid)
		{
			// Highest source id that already has a destination id; the result stays -1 when the
			// query yields no row.
			string sqlString = String.Format("SELECT MAX(DocSrcID) As MaxValue FROM tblDocuments WHERE DocSrcArc = '{0}' AND NOT (DocDstID IS NULL)", EscapeSql(archiveid));
			DataTable mDt = GetDataTable(sqlString);

			Int32 retValue = -1;
			if (mDt.Rows.Count > 0)
			{
				retValue = (Int32)Utils.NZ(mDt.Rows[0][0], -1);
			}

			// If a source id still lacks a destination id, the lowest such id replaces the first
			// result, so a pending gap wins over the high mark. Example: ids 1 to 3 and 5
			// migrated, 4 and 6 pending; the first query gives 5, the second gives 4, and 4 is
			// returned.
			sqlString = String.Format("SELECT MIN(DocSrcID) As MinValue FROM tblDocuments WHERE DocSrcArc = '{0}' AND DocDstID IS NULL", EscapeSql(archiveid));
			mDt = GetDataTable(sqlString);

			if (mDt.Rows.Count > 0)
			{
				DataRow mRow = mDt.Rows[0];
				if((Int32) Utils.NZ(mRow[0], -1) != -1)
				{
					retValue = (Int32)Utils.NZ(mRow[0], -1);
				}
			}

			return retValue;
		}


		public override void Open()
		{
			// Runs the base Open before the table checks below, which query the database.
			base.Open();

			//now insert my table if its not there
			if (!ContainsTable("tblDocuments"))
			{
				// Tables are created only when absent, so an existing table keeps its old columns
				// and indexes; {0} is replaced with FieldTypeInfo.StringType for every text
				// column.
				Execute(String.Format(
					"CREATE TABLE tblDocuments(DocUniqueID {0}(130) PRIMARY KEY, DocSrcID int, DocDstID {0}(50), DocSrcGUID {0}(40), DocDstGUID {0}(40), DocStartPage int, DocEndPage int, DocSrcArc {0}(50), DocDstArc {0}(50), DateCreated datetime)",
					FieldTypeInfo.StringType));

				// idxdocsearch1 covers the source-side lookup that ReadRecord builds from archive,
				// id and page range.
				Execute(
					"CREATE INDEX idxdocsearch1 ON tblDocuments(DocSrcID, DocSrcArc, DocStartPage, DocEndPage)");

				Execute(
					"CREATE INDEX idxdocsearch2 ON tblDocuments(DocDstArc, DocDstID)");

			}

			if(!ContainsTable("tblInvalidFiles"))
			{
				// No primary key here, so one document can have several invalid file names; the
				// index serves the per-document delete and select in WriteRecord.
				Execute(String.Format("CREATE TABLE tblInvalidFiles(DocUniqueID {0}(130), FileName {0}(255))", FieldTypeInfo.StringType));
				Execute("CREATE INDEX idxifilesdocid ON tblInvalidFiles(DocUniqueID)");
			}

			if (!ContainsTable("tblErrors"))
			{
				// DocUniqueID is the key, so WriteError keeps one error row per source document,
				// page range and destination archive; ErrorText takes FieldTypeInfo.TextBlobType.
				Execute(String.Format(
					"CREATE TABLE tblErrors(DocUniqueID {0}(130) PRIMARY KEY, DocSrcID int, DocDstID {0}(50), DocStartPage int, DocEndPage int, DocSrcArc {0}(50), DocDstArc {0}(50), ErrorCode int, ErrorText {1})", FieldTypeInfo.StringType, FieldTypeInfo.TextBlobType));
			}

			if (!ContainsTable("tblRepositories"))
			{
				Execute(String.Format("CREATE TABLE tblRepositories(RepositoryID {0}(50), RepositoryName {0}(100), RepositoryType {0}(10), RepositorySystem {0}(50))", FieldTypeInfo.StringType));
				// Each RepositoryID and RepositoryType pair may occur only once.
				Execute("CREATE UNIQUE INDEX ixrepositoryid ON tblRepositories(RepositoryID, RepositoryType)");
			}

		}

		/// <summary>
		/// Looks up the record by source archive, source id and page range; the numbers go in
		/// unquoted, and the archive id goes in quoted and escaped.
		/// </summary>
		public MigrationDocumentRecord ReadRecord(string archiveID, Int32 docSourceID, Int32 startPage, Int32 endPage)
		{
            return ReadRecord(new string[] {
                                               "DocSrcArc = '" + EscapeSql(archiveID) + "'",
                                               "DocSrcID = " + docSourceID.ToString(),
                                               "DocStartPage = " + startPage.ToString(), 
                                               "DocEndPage = " + endPage.ToString()
                                           });

		}

        /// <summary>
        /// Reads a record from the info database using the source archive id and the source guid as criteria
        /// </summary>
        public MigrationDocumentRecord ReadRecord(string archiveID, string docGuid)
        {
            return ReadRecord(new string[] 
                                              {
                                                  "DocSrcArc = '" + EscapeSql(archiveID) + "'",
                                                  "DocSrcGUID = '" + EscapeSql(docGuid.ToString()) + "'"
                                              });

        }

        /// <summary>
        /// Joins the given SQL conditions with AND and maps the first matching row onto a record;
        /// null means no match. Callers must supply conditions already escaped, as the two
        /// overloads above do.
        /// </summary>
        public MigrationDocumentRecord ReadRecord(string [] criteria)
        {
            MigrationDocumentRecord retValue = null;
            string sqlString = String.Format("SELECT * FROM tblDocuments WHERE {0}",
                string.Join(" AND ", criteria));

            DataTable mDt = GetDataTable(sqlString);

            if (mDt.Rows.Count > 0)
            {
                DataRow mRow = mDt.Rows[0];
                retValue = new MigrationDocumentRecord();
                retValue.ArchiveDest = (string)Utils.NZ(mRow["DocDstArc"], String.Empty);
                retValue.ArchiveSource = (string)Utils.NZ(mRow["DocSrcArc"], String.Empty);
                retValue.DateCreated = (DateTime)Utils.NZ(mRow["DateCreated"], DateTime.Now);
                retValue.DocDstID = (string)Utils.NZ(mRow["DocDstID"], String.Empty);
                retValue.DocSrcID = (Int32)Utils.NZ(mRow["DocSrcID"], 0);
                retValue.DocSourceGUID = (string)Utils.NZ(mRow["DocSrcGUID"], String.Empty);
                retValue.DocDstGUID = (string)Utils.NZ(mRow["DocDstGUID"], String.Empty);
                retValue.EndPage = (Int32)Utils.NZ(mRow["DocEndPage"], 0);
                retValue.StartPage = (Int32)Utils.NZ(mRow["DocStartPage"], 0);
                retValue.UniqueID = (string)Utils.NZ(mRow["DocUniqueID"], String.Empty);
            }

            return retValue;
        }

		/// <summary>
		/// Builds the key from source archive, source id, pages and destination archive with a
		/// fixed -1 suffix. For example, ARC1, 42, 1, 3 and DST give ARC1_42_1_3_DST_-1, so a later
		/// error for the same document replaces the earlier code and text.
		/// </summary>
		public void WriteError(Int32 docSrcID, Int32 docStartPage, Int32 docEndPage, string docSrcArc, string docDstArc, Int32 errorcode, string errortext)
		{
			string uniqueID = "";

			uniqueID = String.Format("{0}_{1}_{2}_{3}_{4}_{5}", docSrcArc, docSrcID, docStartPage, docEndPage, docDstArc, -1);

			string sqlString = string.Format("SELECT * FROM tblErrors WHERE DocUniqueID = '{0}'", EscapeSql(uniqueID));
			DataTable mDt = GetDataTable(sqlString);

			DataRow mRow = null;

			if (mDt.Rows.Count == 0) 
			{
				mRow = mDt.NewRow();
				mDt.Rows.Add(mRow);
			} 
			else 
			{
				mRow = mDt.Rows[0];
			}


			mRow["DocUniqueID"] = uniqueID;
			mRow["DocSrcArc"] = docSrcArc;
			mRow["DocDstArc"] = docDstArc;
			mRow["DocSrcID"] = docSrcID;
			// Error rows never carry a destination id.
			mRow["DocDstID"] = DBNull.Value;
			mRow["DocStartPage"] = docStartPage;
			mRow["DocEndPage"] = docEndPage;
			mRow["ErrorText"] = errortext;
			mRow["ErrorCode"] = errorcode;

			Update(mDt);

		}

        /// <summary>
        /// Upserts a repository row keyed by id, type and system; the name is overwritten on every
        /// call.
        /// </summary>
        public void WriteRepository(MigrationRepositoryRecord record)
        {
            string strSql = String.Format("SELECT * FROM tblRepositories WHERE " +
                "RepositoryID = '{0}' AND " +
                    "RepositoryType = '{1}' AND " +
                    "RepositorySystem = '{2}'", EscapeSql(record.Id), EscapeSql(record.Type), EscapeSql(record.System));


            DataTable dataTable = GetDataTable(strSql);
            DataRow dataRow = null;

            if (dataTable.Rows.Count == 0) 
            {
                dataRow = dataTable.NewRow();
                dataTable.Rows.Add(dataRow);
            } 
            else 
            {
                dataRow = dataTable.Rows[0];
            }

            dataRow["RepositoryID"] = record.Id;
            dataRow["RepositoryType"] = record.Type;
            dataRow["RepositorySystem"] = record.System;
            dataRow["RepositoryName"] = record.Name;

            Update(dataTable);
        }

		public void WriteRecord(MigrationDocumentRecord record)
		{
			// Without a unique id, one is built from source archive, source id, pages, destination
			// archive and destination id, and written back into the record. For example, ARC1, 42,
			// 1, 3, DST and 900 give ARC1_42_1_3_DST_900, which the caller then sees in UniqueID.
			if(record.UniqueID == "" || record.UniqueID == null)
			{
				record.UniqueID = String.Format("{0}_{1}_{2}_{3}_{4}_{5}", 
					record.ArchiveSource, record.DocSrcID, record.StartPage, record.EndPage, record.ArchiveDest, record.DocDstID);
			}

			string sqlString = string.Format("SELECT * FROM tblDocuments WHERE DocUniqueID = '{0}'", 
                EscapeSql(record.UniqueID));


			DataTable mDt = GetDataTable(sqlString);


			DataRow mRow = null;

            if (mDt.Rows.Count == 0)
            {
                mRow = mDt.NewRow();
                mDt.Rows.Add(mRow);
            }
            else
            {
                mRow = mDt.Rows[0];
            }


			// DateCreated is reset to the current time on every write, including updates of an
			// existing row.
			mRow["DateCreated"] = DateTime.Now;
			mRow["DocEndPage"] = record.EndPage;
			mRow["DocStartPage"] = record.StartPage;
			mRow["DocDstArc"] = record.ArchiveDest;
			mRow["DocSrcArc"] = record.ArchiveSource;
			mRow["DocUniqueID"] = record.UniqueID;
            mRow["DocDstGUID"] = record.DocDstGUID;
            mRow["DocSrcGUID"] = record.DocSourceGUID;
			mRow["DocSrcID"] = record.DocSrcID;
			mRow["DocDstID"] = record.DocDstID;

			//remove the previous entries for the file names and insert the new ones
			sqlString = String.Format("DELETE FROM tblInvalidFiles WHERE DocUniqueID = '{0}'", EscapeSql(record.UniqueID));
			// Old invalid-file rows are deleted even when the new list is empty, so rewriting a
			// record always replaces its list.
			Execute(sqlString);

			if(record.InvalidFileNames.Count > 0)
			{
				sqlString = String.Format("SELECT * FROM tblInvalidFiles WHERE DocUniqueID = '{0}'", EscapeSql(record.UniqueID));
				// Selected only to get a table with tblInvalidFiles' columns; the delete above
				// left no rows for this id.
				DataTable mDt2 = GetDataTable(sqlString);

				for (Int32 i=0; i <record.InvalidFileNames.Count; i++)
				{
					DataRow mRow2 = mDt2.NewRow();
					mRow2["DocUniqueID"] = record.UniqueID;
					mRow2["FileName"] = record.InvalidFileNames[i];
					mDt2.Rows.Add(mRow2);
				}

				// The invalid-file rows are saved before the document row below.
				Update(mDt2);
			}
		
			Update(mDt);

		}

		/// <summary>
		/// Empties tblDocuments only; the error, invalid-file and repository tables keep their
		/// rows.
		/// </summary>
		public void Reset()
		{
			string sqlString = "TRUNCATE TABLE tblDocuments";
			Execute(sqlString);
		}


		#endregion
	}
}

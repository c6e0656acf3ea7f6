/*
 * Declares the profile settings: database providers, source system types, keywording handling and
 * weekday flags.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
	#region enumerations

	public enum MigrationDbProvider
	{
		DB2,
		MSAccess,
		MSSqlServer,
		MSSqlServerCE,
		MySql,
		ODP,
		SQLite
	}

	public enum ELOMigrationProfileType
	{
		Undefined = 0,
		Docuware,
		CanonFile,
		EasyArchive,
		SER,
		IXOS,
		Windream,
		NGX
	}

	public enum KeywordingHandling
	{
		Always = 1,
		Never = 2,
		IfNoFolderKeywording = 3
	}

	[Flags]
	public enum Weekdays
	{
		/// <summary>
		/// All is the zero value, the same as having no day bits set, and Monday | Friday gives 34.
		/// </summary>
		All = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64
	}



	#endregion
}

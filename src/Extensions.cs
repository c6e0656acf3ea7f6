/*
 * Holds two extension helpers. One runs a SQL text on a connection and returns the reader. The
 * other checks an IELOObject and reports every problem it finds in a single exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Belveza.ECM.Migration.Common
{
	public static class Extensions
	{
		/// <summary>
		/// The command object is not disposed here; the caller owns the returned reader and must
		/// close it.
		/// </summary>
		public static IDataReader GetDataReader(this IDbConnection connection, string sql)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			return command.ExecuteReader();
		}

		/// <summary>
		/// Validates short name length and structure paths of the object, throws an exception listing all problems
		/// </summary>
		public static void CheckELOObject(this IELOObject eloObject)
		{
			List<string> problems = new List<string>();

			if (!string.IsNullOrEmpty(eloObject.Short) && eloObject.Short.Length > 128)
			{
				problems.Add(string.Format("ShortName of object is longer than allowed {0} > {1}", eloObject.Short.Length, 128));
			}

			// Each structure is joined with "¶" and split back. Part 0 is skipped, so only empty
			// or whitespace-only parts after the first count. For "A¶¶B" the parts are A, an empty
			// part and B, which records one problem; each empty part adds its own line.
			for (int structureIndex = 0; structureIndex < eloObject.Structures.Count; structureIndex++)
			{
				string path = eloObject.Structures[structureIndex].ToString("¶");
				string[] parts = path.Split('¶');
				for (int partIndex = 1; partIndex < parts.Length; partIndex++)
				{
					if (string.IsNullOrEmpty(parts[partIndex].Trim()))
					{
						problems.Add(string.Format("Structure #{0} with empty arc path element: {1}", structureIndex + 1, path));
					}
				}
			}

			if (problems.Count > 0)
			{
				// Throwing once, after all checks, lets the message list every problem, one per
				// line.
				throw new Exception("Object validation exception:\r\n" + string.Join("\r\n", problems.ToArray()));
			}
		}
	}
}

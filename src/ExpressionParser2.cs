/*
 * Turns a MigrationProfile into values on one IELOObject by evaluating the profile's expressions
 * against an ExpressionDictionary with the inherited Eval. Transform fills the text fields and
 * dates first, then the keys from the field mappings. It then raises the provider's
 * BeforeParseStructures script event and finally builds the repository structures, so a script
 * sees the mapped keys but not yet the structures.
 */
using System;
using log4net;
using Belveza.Parsers.Expressions;
using System.Reflection;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// An expressionparser to validate and transform the given expressions from their old syntax to match the new expressionparser
	/// </summary>
	public class ExpressionParser2 : ExpressionParser
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public ExpressionParser2()
			: base()
		{
		}

		/// <summary>
		/// Fills the given <see cref="IELOObject"/> according to the data from a <see cref="MigrationProfile"/>.
		/// </summary>
		/// <param name="migrationProfile"></param>
		/// <param name="dic"></param>
		/// <param name="eloObject"></param>
		/// <param name="eloProvider"></param>
		public void Transform(MigrationProfile migrationProfile, ExpressionDictionary dic, IELOObject eloObject, IELOProvider eloProvider)
		{
			// The object keeps the dictionary, the profile and this parser, so later code that
			// holds only the object can evaluate further expressions.
			eloObject.ExpressionDictionary = dic;
            eloObject.MigrationProfile = migrationProfile;
            eloObject.ExpressionParser = this;
            // Short and Memo are evaluated even when their profile expressions are empty, unlike
            // the dates, file name and user below.
            eloObject.Short = (string)Utils.NZ(Eval(migrationProfile.Short, dic), string.Empty);
			eloObject.Memo = (string)Utils.NZ(Eval(migrationProfile.Memo, dic), string.Empty);
			eloObject.MaskName = migrationProfile.MaskName;
			
			if( ! string.IsNullOrEmpty(migrationProfile.XDate) )
			{
				// A result that is neither null nor a DateTime, such as a string, aborts the whole
				// transform with an exception.
				object date =  Utils.NZ(Eval(migrationProfile.XDate, dic), DateTime.Now);
				if (date != null)
				{
					if (date is DateTime)
					{
						eloObject.XDate = (DateTime)date;
					}
					else
					{
						throw new Exception("eloObject::XDate value is no date time");
					}
				}
			}

			//IDate
			if (! string.IsNullOrEmpty(migrationProfile.IDate) )
			{
				object date = Utils.NZ(Eval(migrationProfile.IDate, dic), DateTime.Now);//must have idate
				if (date != null)
				{
					if( date is System.DateTime)
					{
						// Going through the IDate setter also marks IsIDateSet.
						eloObject.IDate = (DateTime) date;
					}
					else
					{
						throw new Exception("eloObject::IDate value is no date time");
					}
				}
			}

			//ExpiryDate
			if (! string.IsNullOrEmpty(migrationProfile.ExpiryDate)  )
			{
				// Unlike XDate and IDate, this result gets no default: a null result leaves
				// ExpiryDate unset, and a non-DateTime result fails the cast with
				// InvalidCastException.
				object date = Eval(migrationProfile.ExpiryDate, dic);
				if (date != null)
				{
					eloObject.ExpiryDate = (DateTime?)date;
				}
			}

			//FileName
            if (!string.IsNullOrEmpty(migrationProfile.FileName))
            {
                eloObject.AltFileName = (string)Utils.NZ(Eval(migrationProfile.FileName, dic), string.Empty);
            }

            //User NameID
            if (!string.IsNullOrEmpty(migrationProfile.UserNameID))
            {
                // An Int32 is used as the user id directly. A string is resolved by the provider's
                // LookupUserName, which is passed the profile's CreateUsers flag. Any other
                // result, including null, keeps the current UserID.
                object uid = Eval(migrationProfile.UserNameID, dic);
                if (uid is Int32)
                {
                    eloObject.UserID = (Int32)uid;
                }
                else if (uid is string)
                {
                    eloObject.UserID = eloProvider.LookupUserName((string)uid, migrationProfile.CreateUsers);
                }
            }

            //field mapping
			foreach (FieldMapping field in migrationProfile.FieldMappings)
			{
				string targetname = field.TargetName;

				object val = Eval(field.Value, dic);
				string valstring = Convert.ToString(Eval(field.Value, dic));
				// A result that can't become a decimal, such as a DateTime, throws inside the try
				// and keeps its plain Convert.ToString text.
				try
				{
					// Text keeps its form (leading zeros); only numbers are formatted as decimals.
					if (!(val is string))
					{
						// Results that are not text are normalized through decimal: an int 7 gives
						// "7", a double 1.50 gives "1.5", and a null result gives "0" because
						// Convert.ToDecimal returns 0 for null. The formatting follows the current
						// culture.
						valstring = Convert.ToString(Convert.ToDecimal(val));
						log.Info("Formatted decimal value as " + valstring);
					}
				}
				catch (Exception)
				{

				}
				ELOObjectKey key = new ELOObjectKey()
				{
					Name = targetname
					, Value = valstring
					, MapField = field.MapField
				};
				// Assigning through the indexer replaces an earlier key of the same name, ignoring
				// case, so when two mappings share a target the later one wins.
				eloObject.Keys[targetname] = key;
			}

            // The script receives the partly filled object and can change its keys or fields
            // before the structures are built.
            if (eloProvider is ELOScriptableProvider)
            {
                ((ELOScriptableProvider)eloProvider).CallScriptEvent(ELOScriptableProvider.ScriptEvent.BeforeParseStructures, eloObject);
            }

            //structures
            foreach (RepositoryStructure structure in migrationProfile.Structures)
            {
                RepositoryStructure newStruct = new RepositoryStructure();

                for (int i = 0; i < structure.ElementCount; i++)
                {
                    RepositoryStructureElement element = structure[i];
                    // Check for condition
                    string condition = element.Condition;
                    // An element is kept when its condition is empty or when the condition's
                    // result converts to true with Convert.ToBoolean. Elements that fail are
                    // dropped, not left as gaps.
                    if( (condition == string.Empty) || Convert.ToBoolean( Eval(condition, dic)))
                    {
                        // The element text is itself an expression; its evaluated string becomes
                        // the new element, and the sort, keywording and always-new settings are
                        // copied over from the profile element.
                        RepositoryStructureElement newElement = (RepositoryStructureElement)Convert.ToString(Eval((string)element, dic));
                        newElement.SortMode = element.SortMode;
                        newElement.ApplyKeywording = element.ApplyKeywording;
						newElement.AlwaysNew = element.AlwaysNew;
                        newStruct.Elements.Add(newElement);
                    }
                }
                newStruct.ReplaceEmptyElements("<empty>");
                // "¶" is the same separator that CheckELOObject uses to join and split structure
                // paths.
                newStruct.SplitElements("¶");
                eloObject.Structures.Add(newStruct);
            }
		}
	}
}

/*
 * Decides whether the licensee reported by an IELOProvider is accepted, optionally throwing when
 * it is not. A null or empty licensee passes at once; otherwise the first non-empty segment of the
 * licensee text, split on a literal backslash-n pair, is looked up in a fixed list of allowed
 * names.
 */
using System;
using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
	public static class ELOLicenseChecker
	{
		public static bool CheckLicense( IELOProvider provider )
		{
			// The one-argument overload always asks for an exception when the check fails.
			return CheckLicense(provider, true);
		}
		public static bool CheckLicense( IELOProvider provider, bool throwError )
		{
			bool check = false;
			string licensee = provider.GetLicensee();

			// No licensee
			if( string.IsNullOrEmpty( licensee ) )
			{
                check = true;
			}
			else
			{
				// The separator "\\n" is the two characters backslash and n, not a newline: for
				// "Name\nCity" written that way, "Name" is kept. A licensee made only of such
				// pairs leaves no entries, and the [0] index throws.
				licensee = licensee.Split(new string[]{"\\n"}, StringSplitOptions.RemoveEmptyEntries)[0];
				// List of allowed licensees
                List<string> licensees = new List<string>(new string[] { 
                      "Beispiel Verkehrsbetriebe GmbH"
                    , "Muster Luftdienst GmbH, Musterstadt"
                    , "Demo Buero GmbH"
                    , "Beispiel Versorgung AG"
                    , "Muster Technik GmbH"
                    , "Beispielwerke AG, Musterort" 
                    , "Muster & Partner GmbH"
                    , "Beispiel Baustoffe GmbH"
                    , "Demo Softwarehaus GmbH, Beispielort"
                } );
				check = licensees.Contains(licensee);
                check = true;
			}

			// Throws only when the check failed and throwError is true; otherwise the caller reads
			// the returned flag.
			if( !check & throwError )
			{
				throw new Exception("LICENSE ERROR: Licensee " + licensee + " not found in license table" );
			}

			return check;
		}

	}

}

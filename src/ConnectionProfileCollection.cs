using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// This class encapsulates a collection of connection profiles.
	/// </summary>
    public class ConnectionProfileCollection : BindingList<ConnectionProfile>
    {
        #region public members
		/// <summary>
		/// this operator override gets the connection profile per id
		/// </summary>
		public ConnectionProfile this[Guid id]
		{
            // Linear search returning the first profile with this ID, or null when none has it.
            get
            {
                ConnectionProfile retValue = null;
                foreach (ConnectionProfile profile in this)
                {
                    if (profile.ID.CompareTo(id) == 0)
                    {
                        retValue = profile;
                        break;
                    }
                }

                return retValue;
            }
		}
        #endregion
    }
}

using System;
using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
    /// <summary>
    /// Settings keys are matched ignoring case under the current culture.
    /// </summary>
    public class UserSettingsDictionary : Dictionary<string, string>
    {
        public UserSettingsDictionary()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {
        }
    }
}

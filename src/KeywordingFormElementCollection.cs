/*
 * Bindable list of form elements that adds lookup by element name.
 */
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
    public class KeywordingFormElementCollection : BindingList<KeywordingFormElement>
    {
        /// <summary>
        /// Scans in order and returns the first element whose name matches without regard to case,
        /// or null when none does, so callers must check the result before using it.
        /// </summary>
        public KeywordingFormElement this[string keyName]
        {
            get
            {
                KeywordingFormElement kf = null;
                foreach (KeywordingFormElement elt in this)
                {
                    if (string.Compare(elt.Name, keyName, true) == 0)
                    {
                        kf = elt;
                        break;
                    }
                }
                return kf;
            }
        }
    }
}

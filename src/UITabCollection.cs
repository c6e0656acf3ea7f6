/*
 * List of UITab entries; adds no members.
 */
using System.Collections.Generic;

namespace Belveza.ECM.Migration.Common
{
    public class UITabCollection : List<UITab>
    {
    }
}

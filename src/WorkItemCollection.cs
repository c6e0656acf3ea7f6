/*
 * BindingList of WorkItem, so bound views see additions; adds no members.
 */
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
    public class WorkItemCollection : BindingList<WorkItem>
    {
    }
}

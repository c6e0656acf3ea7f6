/*
 * Serializable BindingList of RepositoryStructure, so bound views see additions; adds no members.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class RepositoryStructureCollection: BindingList<RepositoryStructure>
	{
	}
}

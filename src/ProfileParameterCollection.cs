/*
 * Serializable BindingList of ProfileParameter, so bound views see additions; adds no members.
 */
using System;
using System.ComponentModel;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class ProfileParameterCollection: BindingList<ProfileParameter>
	{
	}
}

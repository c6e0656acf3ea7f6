/*
 * Lets a provider run an optional C# script at named migration events. Assigning ScriptCode
 * compiles the text with CS-Script and creates an instance of the script's type "Script".
 * CallScriptEvent later invokes the method on that instance that is named after the event.
 */
namespace Belveza.ECM.Migration.Common
{
	using System;
	using System.Reflection;
	using CSScriptLibrary;

	public abstract class ELOScriptableProvider
	{
		/// <summary>
		/// Each name is also the method name looked up in the script, ignoring case; for example, a
		/// public instance method beforeparsestructures handles BeforeParseStructures.
		/// </summary>
		public enum ScriptEvent
		{
			BeforeParseStructures = 0
			,BeforeCheckinDocument = 1
			,AfterCheckinDocument = 2
			,SearchMigratedDocuments = 3
		}
		private bool _hasScript;
		private string _scriptCode;
		private Assembly _scriptAssembly;
		private Type _scriptMainType;
		private object _scriptObject;
		/// <summary>
		/// Does nothing when no script is compiled or when the script lacks a matching public
		/// instance method. The parameters must fit that method's signature, or Invoke throws.
		/// </summary>
		public void CallScriptEvent( ScriptEvent ev, params object[] parameters )
		{

			if( _scriptObject != null )
			{
				MethodInfo mi = _scriptMainType.GetMethod(ev.ToString(),
					BindingFlags.InvokeMethod |
					BindingFlags.IgnoreCase |
										  BindingFlags.Instance |
										  BindingFlags.Public);
				if( mi != null )
				{
					mi.Invoke(_scriptObject, parameters);
				}
			}

		}

		/// <summary>
		/// The script must declare a type named exactly "Script" with a parameterless constructor,
		/// because GetType is called with throwOnError true. Empty code clears all script state.
		/// </summary>
		private void compileScript()
		{
			if( !string.IsNullOrEmpty(_scriptCode) )
			{
				_scriptAssembly = CSScript.LoadCode(_scriptCode);
				_scriptMainType  = _scriptAssembly.GetType("Script", true);
				_scriptObject = Activator.CreateInstance(_scriptMainType);
				_hasScript = true;
			}
			else
			{
				_scriptAssembly = null;
				_scriptMainType = null;
				_scriptObject = null;
				_hasScript = false;
			}
		}

		public bool HasScript
		{
			get
			{
				return _hasScript;
			}
		}

		public string ScriptCode
		{
			get
			{
				return _scriptCode;
			}
			set
			{
				// Null and empty count as equal here, so replacing one with the other doesn't
				// recompile.
				string oldValue = _scriptCode == null ? string.Empty : _scriptCode;
				string newValue = value == null ? string.Empty : value;

				if (oldValue.CompareTo(newValue) != 0)
				{
					_scriptCode = value;
					compileScript();
				}
			}
		}
	}
}

/*
 * Declares the full ELO provider contract built on the store-only interface. It adds login,
 * archive metadata, mask lookups, repository path creation and lookup, links, moves, user lookup,
 * delimiter handling and keywording form writing. Logging is supplied through a setter-only
 * repository property.
 */
using log4net;
using log4net.Repository ;
using CYMEVEL.Migration.Common;

namespace Belveza.ECM.Migration.Common 
{
	#region interface definition

	/// <summary>
	/// Because it inherits IELOStoreProvider, StoreDocument is part of this contract as well.
	/// </summary>
	public interface IELOProvider : IELOStoreProvider
	{
		#region properties

		int LastDuration { get; }

		ILoggerRepository LoggerRepository { set; }

		#endregion
		#region methods

		/// <summary>
		/// The second overload links one start object to several targets in a single call.
		/// </summary>
		void AddLink(string startObjectID, string targetObjectID);
		void AddLink(string startObjectID, string[] targetIDs);
		string CreateRepositoryPath(string repositoryPath);
		void CheckObject( IELOObject eloObject ) ;
		string GetArchiveGuid();
		string GetArchiveName();
		string GetDelimiter();

		string[] GetMaskList();
		ELOMaskField[] GetMaskFields(string maskNameOrId);
		int GetMajorVersion();

		string GetRepositoryURL();

		bool Login(string userName, string password, string respositoryName);
		string LookupRepositoryPath(string repositoryPath);
		/// <summary>
		/// The create flag lets the caller ask for the user to be created when the lookup does not
		/// find it.
		/// </summary>
		int LookupUserName(string userName, bool create);

		bool MoveObject(int objectID, int targetID);

		void PollConnection();
		void SetDelimiter(string delimChar);
		void WriteKeywordingForm(KeywordingForm keyForm);
		#endregion
		string GetLicensee();
	}

	#endregion
}

using System;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// a wrapped ELO note class
	/// </summary>
	public class ELONote : IELONote
	{
        #region fields
		#region private
		/// <summary>
		/// note date as new Date
		/// </summary>
		private System.Nullable<System.DateTime> _date = null;
		/// <summary>
		/// note source
		/// </summary>
		private string _sourceID = null;
		/// <summary>
		/// note userid
		/// </summary>
		private string _userID = null;
		/// <summary>
		/// note text
		/// </summary>
		private string _text = null;
		#endregion
		#endregion
        #region properties
		#region public
		#region IELONote Members

		/// <summary>
		/// note date as nullable <see cref="System.DateTime"/>
		/// </summary>
		public System.Nullable<System.DateTime> Date
		{
			// Date stays null until it is assigned, so readers must handle a note without a date.
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}
		/// <summary>
		/// note user id
		/// </summary>
		public string UserID
		{
			get
			{
				return _userID;
			}
			set
			{
				_userID = value;
			}
		}
		/// <summary>
		/// note text
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}
		/// <summary>
		/// note source
		/// </summary>
		public string SourceID
		{
			// SourceID, UserID and Text are stored exactly as given; null is allowed and nothing
			// is checked here.
			get
			{
				return _sourceID;
			}
			set
			{
				_sourceID = value;
			}
		}
		#endregion
		#endregion
		#endregion
	}

}

namespace Belveza.ECM.Migration.Common {
    /// <summary>
	/// Utility class for credentials
	/// </summary>
	public class Credentials {
        /// <summary>
        /// Get or sets the username
        /// </summary>
        public string UserName {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// Get or sets the password.
        /// </summary>
        public string Password {
            get {  return _password; }
            set { _password = value; }
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Credentials() { }
        /// <summary>
        /// Constructor for specific username and password
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
		public Credentials(string userName,string password) {
			// Null arguments are stored as given, so this constructor can yield null where the
			// default one yields empty strings.
			_userName = userName;
			_password = password;
		}

        /// <summary>
        /// Holder for the username and password variables.
        /// </summary>
        private string _userName = string.Empty;
        /// <summary>
        /// Both fields start empty rather than null.
        /// </summary>
        private string _password = string.Empty;
	}
}

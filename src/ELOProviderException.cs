/*
 * Exception raised for provider failures, optionally tagged with an ELOExceptionTopic that callers
 * can read or change.
 */
using System;
using Belveza.ECM.Migration.Common;
using System.Xml.Serialization;

namespace Belveza.ECM.Migration.Common
{
	public class ELOProviderException : System.Exception
	{
        /// <summary>
        /// Left at the enum's default value when the message-only constructor is used.
        /// </summary>
        private ELOExceptionTopic m_exceptionTopic;

		public ELOProviderException(string message)
			: base(message)
		{
		}
        /// <summary>
        /// message is a composite format string filled from param, so "Object {0} missing" with 7
        /// gives "Object 7 missing". A placeholder that has no matching argument makes
        /// string.Format throw.
        /// </summary>
        public ELOProviderException(string message, ELOExceptionTopic topic, params object[] param)
            : base(string.Format(message, param))
        {
            this.m_exceptionTopic = topic;
        }

        public ELOExceptionTopic Topic
        {
            get { return m_exceptionTopic; }
            set { m_exceptionTopic = value; }
        }
	}

} // End of namespace Belveza.ECM.Migration.Common

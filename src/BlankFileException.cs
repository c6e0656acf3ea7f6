/*
 * Exception carrying the name of the file it concerns, readable through FileName; the message is
 * left at the base default.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
    public class BlankFileException : Exception
    {
        #region private data
        private string _fileName = string.Empty;
        #endregion

        public BlankFileException(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }
    }
}

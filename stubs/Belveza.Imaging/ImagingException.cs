// Stand-in for Belveza.Imaging (the maker's imaging library, not served): the exception it throws
// when an imaging operation on one or more files fails.
using System;

namespace Belveza.Imaging
{
    public class ImagingException : Exception
    {
        public ImagingException(string message, params string[] affectedFileNames)
            : base(message)
        {
            AffectedFileNames = affectedFileNames ?? new string[0];
        }

        public string[] AffectedFileNames { get; private set; }
    }
}

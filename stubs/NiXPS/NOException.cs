// Stands in for the NiXPS library's exception (the library can't be had): carries the library's error code.
using System;

namespace NiXPSObjects
{
    public class NOException : Exception
    {
        private readonly int m_error;

        public NOException(int error) : base("NiXPS error 0x" + error.ToString("X"))
        {
            m_error = error;
        }

        public int getError()
        {
            return m_error;
        }
    }
}

/*
 * Groups four unsigned 32-bit words as a value type copied on assignment.
 */
namespace MD5
{
    internal struct ABCDStruct
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;
    }
}

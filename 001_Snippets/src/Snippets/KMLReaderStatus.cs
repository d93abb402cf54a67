namespace Snippets
{
    public enum KMLReaderStatus
    {
        KMLR_OK = 0,
        KMLR_EOF = 1,

        KMLR_WRONG_EOF = 2,
        KMLR_ERROR = 3,
        KMLR_KEY_TOO_BIG = 4,
        KMLR_LENGTH_TOO_BIG = 5,

        /// <summary>
        /// These aliases share values with the KMLR_ names, so both compare equal. ToString may
        /// return either name.
        /// </summary>
        Ok = KMLR_OK,
        Eof = KMLR_EOF,
        WrongEOF = KMLR_WRONG_EOF,
        Error = KMLR_ERROR,
        KeyTooBig = KMLR_KEY_TOO_BIG,
        LengthTooBig = KMLR_LENGTH_TOO_BIG,

        /// <summary>
        /// Names the callers compare: a property was read, the end of the data, bad data, no
        /// stream to read.
        /// </summary>
        Success = KMLR_OK,
        OK = KMLR_OK,
        DONE_OK = KMLR_OK,
        NO_ERROR = KMLR_OK,
        RS_OK = KMLR_OK,
        KEY_SUCCESSFULLY_READ = KMLR_OK,
        NewPropertyRead = KMLR_OK,
        EOF = KMLR_EOF,
        EOB_REACHED = KMLR_EOF,
        ERROR = KMLR_ERROR,
        DONE_ERROR = KMLR_ERROR,
        FileNotFound = 6
    }
}

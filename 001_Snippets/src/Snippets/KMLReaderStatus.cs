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
        LengthTooBig = KMLR_LENGTH_TOO_BIG
    }
}

/*
 * Status codes from KMLReader.readHeader; KMLTree stops at KMLR_EOF and rejects its data on any
 * other non-OK code.
 */
namespace Snippets
{
    public enum KMLReaderStatus
    {
        KMLR_OK = 0,
        KMLR_EOF = 1,

        KMLR_WRONG_EOF = 2,
        /// <summary>
        /// Returned when a length has no digits, lacks its colon, or runs past the data.
        /// </summary>
        KMLR_ERROR = 3,
        KMLR_KEY_TOO_BIG = 4,
        KMLR_LENGTH_TOO_BIG = 5,

        /// <summary>
        /// No stream to read.
        /// </summary>
        KMLR_FILE_NOT_FOUND = 6
    }
}

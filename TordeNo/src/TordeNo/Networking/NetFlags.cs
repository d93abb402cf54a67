/*
 * Options for a network message, each a single bit so that several can be combined.
 */
namespace TordeNo.Networking {
	public enum NetFlags {
		IsImportant = 0x01,
		DownloadFile = 0x04,
		MinimizeDataSent = 0x08,
		FirstInLine = 0x10
	}
}

/*
 * Converts in-memory streams to and from gzip, judging by the stream's first three bytes. Each
 * converter returns a fresh stream on success, and hands back the input stream when there is
 * nothing to convert or the conversion fails.
 */
using System;
using System.IO;

namespace Snippets
{
	public static class GZipTools
	{
		static byte[] header = new byte[3];
		public static bool isCompressedStream(MemoryStream ms)
		{
			if (ms == null)
				return (false);
			ms.Seek(0,SeekOrigin.Begin);
			// Clearing the shared buffer first means a stream shorter than three bytes fails the
			// check instead of matching bytes left over from an earlier call.
			Array.Clear(header,0,3);
			ms.Read(header,0,3);
			ms.Seek(0,SeekOrigin.Begin);
			if (header[0]!=31)
				return(false);
			if (header[1]!=139)
				return(false);
			if (header[2]!=8)
				return(false);
			return (true);
		}
		public static MemoryStream getCompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			if (isCompressedStream(ms))
				return (ms);
			MemoryStream msRet = new MemoryStream();
			try
			{
				ms.Seek(0,SeekOrigin.Begin);
				using (var gs = new Ionic.Zlib.GZipStream(msRet,Ionic.Zlib.CompressionMode.Compress))
				{
					ms.CopyTo(gs);
				}
				// Disposing the GZipStream closes msRet and flushes the last compressed bytes;
				// ToArray still works on a closed MemoryStream, so the result is copied into a new
				// open stream.
				return (new MemoryStream(msRet.ToArray()));
			}
			catch (Exception)
			{
				return (ms);
			}
		}
		
		public static MemoryStream getDecompressedStream(MemoryStream ms, bool throwOnError = false)
		{
			if (!isCompressedStream(ms))
				return (ms);
			MemoryStream msRet = new MemoryStream();
			try
			{
				ms.Seek(0,SeekOrigin.Begin);
				// Passing true keeps ms open, because ms is returned unchanged if decompression
				// fails.
				using (var gs = new Ionic.Zlib.GZipStream(ms,Ionic.Zlib.CompressionMode.Decompress,true))
				{
					gs.CopyTo(msRet);
				}
				return (new MemoryStream(msRet.ToArray()));
			}
			catch (Exception)
			{
				if (throwOnError)
					throw new Exception("Wrong uncompressiong");
				return (ms);
			}
		}
	}
}

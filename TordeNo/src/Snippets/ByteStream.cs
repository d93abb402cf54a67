namespace Snippets
{
	/// <summary>
	/// Reads little-endian values from a byte array, in order.
	/// </summary>
	class ByteStream
	{
		byte[] data;
		int pos = 0;

		public ByteStream(byte[] _data)
		{
			data = _data;
		}

		public byte readU8()
		{
			return data[pos++];
		}

		public ushort readU16()
		{
			ushort ret = (ushort)(data[pos] | (data[pos + 1] << 8));
			pos += 2;
			return ret;
		}
	}
}

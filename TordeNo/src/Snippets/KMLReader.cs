using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Snippets
{
	/// <summary>
	/// Reads what KMLWriter writes, a property at a time: readHeader gives the key and the length
	/// of its value, then one read takes the value. A value left unread is passed over by the next
	/// readHeader.
	/// </summary>
	public class KMLReader
	{
		byte[] data;
		int pos;
		int valueStart;
		int valueLength;
		bool valuePending;
		int sectionDepth;

		public KMLReader()
		{
		}

		/// <summary>
		/// Whether the key just read came with a value; a key alone opens or closes a section.
		/// </summary>
		internal bool hasValue
		{
			get { return valuePending; }
		}

		public KMLReader(MemoryStream stream)
		{
			setInputStream(stream);
		}

		/// <summary>
		/// Reads the whole stream from its start.
		/// </summary>
		public void setInputStream(Stream stream)
		{
			data = null;
			pos = 0;
			valuePending = false;
			sectionDepth = 0;
			if (stream == null)
				return;
			MemoryStream ms = new MemoryStream();
			if (stream.CanSeek)
				stream.Seek(0, SeekOrigin.Begin);
			stream.CopyTo(ms);
			data = ms.ToArray();
		}

		static bool isBlank(byte b)
		{
			return b == ' ' || b == '\t' || b == '\r' || b == '\n';
		}

		public KMLReaderStatus readHeader(ref string key, ref int valueLength)
		{
			if (data == null)
				return KMLReaderStatus.KMLR_FILE_NOT_FOUND;
			skip();
			while (pos < data.Length && isBlank(data[pos]))
				pos++;
			if (pos >= data.Length)
				return KMLReaderStatus.KMLR_EOF;

			int start = pos;
			while (pos < data.Length && !isBlank(data[pos]))
				pos++;
			key = Encoding.UTF8.GetString(data, start, pos - start);
			valueLength = 0;
			this.valueLength = 0;
			if (pos >= data.Length || data[pos] != ' ')
			{
				// A key alone opens a section, or closes one.
				sectionDepth += key.StartsWith("/") ? -1 : 1;
				return KMLReaderStatus.KMLR_OK;
			}

			pos++;
			int length = 0;
			int digits = 0;
			while (pos < data.Length && data[pos] >= '0' && data[pos] <= '9' && digits < 10)
			{
				length = length * 10 + (data[pos++] - '0');
				digits++;
			}
			if (digits == 0 || pos >= data.Length || data[pos] != ':' || length > data.Length - pos - 1)
				return KMLReaderStatus.KMLR_ERROR;
			pos++;
			valueStart = pos;
			this.valueLength = valueLength = length;
			valuePending = true;
			return KMLReaderStatus.KMLR_OK;
		}

		public KMLReaderStatus readHeader(out string key)
		{
			key = null;
			int length = 0;
			return readHeader(ref key, ref length);
		}

		byte[] takeValue()
		{
			if (!valuePending)
				return new byte[0];
			byte[] ret = new byte[valueLength];
			Array.Copy(data, valueStart, ret, 0, valueLength);
			skip();
			return ret;
		}

		public string readString()
		{
			return Encoding.UTF8.GetString(takeValue());
		}

		public int readInteger()
		{
			return cpp.atoi(readString());
		}

		public float readFloat()
		{
			return cpp.atof(readString(), 0f);
		}

		public bool readBool()
		{
			return parseBool(readString());
		}

		/// <summary>
		/// "1" or "true", in any case, is true; anything else false.
		/// </summary>
		internal static bool parseBool(string str)
		{
			str = str.Trim();
			return str == "1" || str.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		public byte[] readBinaryData()
		{
			return takeValue();
		}

		/// <summary>
		/// Copies up to length bytes of the value into buffer.
		/// </summary>
		public void readBinaryData(byte[] buffer, int length)
		{
			byte[] value = takeValue();
			Array.Copy(value, buffer, Math.Min(length, value.Length));
		}

		/// <summary>
		/// The object stored by writeSerializedProperty, or null when it cannot be read.
		/// </summary>
		public object readSerializedProperty(Type type)
		{
			try
			{
				return new XmlSerializer(type).Deserialize(new MemoryStream(takeValue()));
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Passes over the value of the property just read; a section's members are then read one
		/// by one.
		/// </summary>
		public void skip()
		{
			if (!valuePending)
				return;
			pos = valueStart + valueLength;
			valuePending = false;
		}

		/// <summary>
		/// Passes to the end of the section being read, its closing key included.
		/// </summary>
		public void ignoreUntilEndOfProperty()
		{
			int depth = sectionDepth;
			string key = "";
			int length = 0;
			while (sectionDepth >= depth && depth > 0)
			{
				if (readHeader(ref key, ref length) != KMLReaderStatus.KMLR_OK)
					return;
			}
		}
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Snippets
{
	/// <summary>
	/// Writes keyed properties as text, one a line: "key length:value", where length counts the
	/// value's bytes, so a value may hold any bytes, spaces and line breaks among them. A key
	/// written with no value opens a section, and "/key" closes it.
	/// </summary>
	public class KMLWriter
	{
		Stream output;
		int tabLevel = 0;

		public KMLWriter() : this(new MemoryStream())
		{
		}

		public KMLWriter(Stream stream)
		{
			setOutputStream(stream);
		}

		public void setOutputStream(Stream stream)
		{
			output = stream;
		}

		public Stream getStream()
		{
			return output;
		}

		public MemoryStream getOutputBuffer()
		{
			return output as MemoryStream;
		}

		public void incTabLevel()
		{
			tabLevel++;
		}

		public void decTabLevel()
		{
			if (tabLevel > 0)
				tabLevel--;
		}

		void write(byte[] bytes)
		{
			output.Write(bytes, 0, bytes.Length);
		}

		void writeKey(string key)
		{
			write(Encoding.UTF8.GetBytes(new string('\t', tabLevel) + key));
		}

		/// <summary>
		/// A key alone: it opens a section, or closes one when it starts with '/'.
		/// </summary>
		public void writeProperty(string key)
		{
			writeKey(key);
			write(new byte[] { (byte)'\n' });
		}

		public void writeProperty(string key, string value)
		{
			writeBinaryProperty(key, value ?? "");
		}

		public void writeProperty(string key, int value)
		{
			writeProperty(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void writeProperty(string key, float value)
		{
			writeProperty(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public void writeBinaryProperty(string key, byte[] value)
		{
			writeKey(key);
			write(Encoding.UTF8.GetBytes(" " + value.Length.ToString(CultureInfo.InvariantCulture) + ":"));
			write(value);
			write(new byte[] { (byte)'\n' });
		}

		public void writeBinaryProperty(string key, float[] value)
		{
			writeBinaryProperty(key, Tools.toByteArray(value));
		}

		public void writeBinaryProperty(string key, string value)
		{
			writeBinaryProperty(key, Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// Stores the whole object, by its public fields, as XML.
		/// </summary>
		public void writeSerializedProperty(string key, object value)
		{
			MemoryStream ms = new MemoryStream();
			new XmlSerializer(value.GetType()).Serialize(ms, value);
			writeBinaryProperty(key, ms.ToArray());
		}
	}
}

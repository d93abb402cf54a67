using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Snippets
{
	/// <summary>
	/// The text KMLWriter writes, read whole into a tree: a key alone opens a section that holds
	/// the properties up to its "/key".
	/// </summary>
	public class KMLTree
	{
		string key;
		byte[] value;
		List<KMLTree> children = new List<KMLTree>();

		/// <summary>
		/// Null when the data cannot be read or a section is left open.
		/// </summary>
		public static KMLTree createKMLTree(MemoryStream stream)
		{
			if (stream == null)
				return null;
			KMLReader reader = new KMLReader(stream);
			Stack<KMLTree> open = new Stack<KMLTree>();
			open.Push(new KMLTree());
			string key = "";
			int length = 0;
			while (true)
			{
				KMLReaderStatus status = reader.readHeader(ref key, ref length);
				if (status == KMLReaderStatus.KMLR_EOF)
					break;
				if (status != KMLReaderStatus.KMLR_OK)
					return null;
				KMLTree node = new KMLTree();
				node.key = key;
				if (key.StartsWith("/"))
				{
					if (open.Count == 1 || open.Peek().key != key.Substring(1))
						return null;
					open.Pop();
					continue;
				}
				open.Peek().children.Add(node);
				if (!reader.hasValue)
					open.Push(node);
				else
					node.value = reader.readBinaryData();
			}
			return open.Count == 1 ? open.Peek() : null;
		}

		public KMLTree getSubtree(string name)
		{
			foreach (KMLTree child in children)
				if (child.key == name)
					return child;
			return null;
		}

		public List<KMLTree> findAll(string name)
		{
			return children.FindAll(child => child.key == name);
		}

		public byte[] getBytes(string name)
		{
			KMLTree child = getSubtree(name);
			return child == null ? null : child.value;
		}

		public string getString(string name, string def)
		{
			byte[] bytes = getBytes(name);
			return bytes == null ? def : Encoding.UTF8.GetString(bytes);
		}

		public int getInt(string name, int def)
		{
			return cpp.atoi(getString(name, null), def);
		}

		public bool getBool(string name, bool def)
		{
			string str = getString(name, null);
			return str == null ? def : KMLReader.parseBool(str);
		}

		/// <summary>
		/// This node's value as text; null for a section.
		/// </summary>
		public object getValue()
		{
			return value == null ? null : Encoding.UTF8.GetString(value);
		}
	}
}

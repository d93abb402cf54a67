/*
 * Parses a TextureAtlas XML content file into an array of named sprite rectangles, optionally
 * loads the atlas texture, and answers lookups by name or index. Each AtlasInfo points back to its
 * pack, so a name search across packs also tells which pack owns the sprite. initialize must run
 * before any lookup, because spriteArray is assigned only there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Snippets
{
	[System.Diagnostics.DebuggerDisplayAttribute("{name} {rect}")]
	public class AtlasInfo
	{
		public TexturePack texturePack;
		public string name;
		public Rectangle rect;
		public Rectangle originalRect;
	}

	public class TexturePack
	{
		AtlasInfo[] spriteArray;
		public Texture2D tex;

		public TexturePack() { }

		public TexturePack(string fn, string texFn = null)
		{
			initialize(fn, texFn);
		}

		/// <summary>
		/// A call with only a file name binds here rather than to the optional-parameter overload,
		/// so no texture is loaded and tex stays null.
		/// </summary>
		public TexturePack(string fn)
		{
			initialize(fn);
		}

		public void initialize(string fn, string texFn)
		{
			initialize(fn);
			if (texFn != null)
				tex = Tools.safeLoadTexture2D(texFn);
		}

		public void initialize(string fn)
		{
			List<AtlasInfo> tsl = new List<AtlasInfo>();

			try
			{
				MemoryStream fs = FileIO.readContentFile(fn);
				// Throwing here sends a missing file to the same fatal-error report as malformed
				// XML.
				if (fs == null) throw new FileNotFoundException(fn);
				byte[] barr = fs.ToArray();
				string xmldata = System.Text.Encoding.UTF8.GetString(barr, 0, barr.Length);

				XDocument doc = XDocument.Parse(xmldata);

				foreach (XElement isprite in doc.Descendants("TextureAtlas").Descendants("sprite"))
				{
					AtlasInfo si = new AtlasInfo();
					si.texturePack = this;
					si.name = isprite.Attribute("n").Value.ToString();
					si.rect = new Rectangle();
					si.rect.X = cpp.atoi(isprite.Attribute("x").Value.ToString());
					si.rect.Y = cpp.atoi(isprite.Attribute("y").Value.ToString());
					si.rect.Width = cpp.atoi(isprite.Attribute("w").Value.ToString());
					si.rect.Height = cpp.atoi(isprite.Attribute("h").Value.ToString());

					si.originalRect = new Rectangle();
					// Only oX is tested; if oY, oW or oH is then missing, .Value throws and the
					// load takes the fatal-error path.
					if (isprite.Attribute("oX") != null)
					{
						si.originalRect.X = cpp.atoi(isprite.Attribute("oX").Value.ToString());
						si.originalRect.Y = cpp.atoi(isprite.Attribute("oY").Value.ToString());
						si.originalRect.Width = cpp.atoi(isprite.Attribute("oW").Value.ToString());
						si.originalRect.Height = cpp.atoi(isprite.Attribute("oH").Value.ToString());
					}
					else
					{
						// An untrimmed sprite, e.g. w=32 h=16, gets an original rect of
						// (0,0,32,16).
						si.originalRect = new Rectangle(0, 0, si.rect.Width, si.rect.Height);
					}

					tsl.Add(si);
				}
			}
			catch (Exception e)
			{
				Tools.fatalError("Error loading " + fn + ":\n" + CrashReportHelper.getStackTrace(e), null);
			}

			spriteArray = tsl.ToArray();
		}

		public Rectangle getSpriteRectangleByName(string name)
		{
			// The name comparison is culture-sensitive; a miss returns an empty rectangle, which
			// looks the same as a zero-sized sprite at the origin.
			foreach (AtlasInfo info in spriteArray)
				if (info.name.CompareTo(name) == 0)
					return info.rect;

			return new Rectangle();
		}

		public AtlasInfo getAtlasInfoByName(string name)
		{
			foreach (AtlasInfo info in spriteArray)
				if (info.name.CompareTo(name) == 0)
					return info;

			return null;
		}

		public AtlasInfo getAtlasInfoByIndex(int index)
		{
			if (index < 0 || index >= spriteArray.Length)
				return null;

			return spriteArray[index];
		}

		public int getNumSprites()
		{
			return spriteArray.Length;
		}
	}
}

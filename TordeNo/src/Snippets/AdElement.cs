using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// One house ad: game ID, image name or URL, and link. It owns tex, which unloadImage disposes.
	/// </summary>
	[System.Diagnostics.DebuggerDisplayAttribute("{gameID} {gameLink}")]
	public class AdElement
	{
		public int gameID = -1;
		public string mediaFile = "";
		public string gameLink = "";

		public Texture2D tex;
		bool loadingImage = false;

		/// <summary>
		/// Game can only be filled in on the homepage by its full path. 
		/// </summary>
		public string mediaFileOnContent
		{
			get
			{
				string s = mediaFile;
				int idx = s.LastIndexOf('/');
				if (idx != -1) s = s.Substring(idx + 1);	// Remove path. Just take the last file name.
				return string.Format("Content/builtInAds/{0}", s);
			}
		}

		public bool loadImage()
		{
			if (loadingImage) return false; // Thread must have been blocked or very slow. Wait until done.
			else if (FileIO.contentFileExists(mediaFileOnContent))
			{
				return loadImage(mediaFileOnContent);
			}
			else if (FileIO.localFileExists(mediaFile))
			{
				return loadImage(mediaFile);
			}
			else return false;
		}

		bool loadImage(string fn)
		{
			MemoryStream fs;
			if (fn.StartsWith("Content/"))
				fs = FileIO.readContentFile(fn);
			else fs = FileIO.readLocalFile(fn);
			if (fs == null)
				return false;
			// The old texture is released only after the new file was read, so a failed read keeps
			// the previous image.
			unloadImage();
			tex = Tools.safeLoadFromStream(fs);
			return true;
		}

		public void unloadImage()
		{
			if (tex != null)
			{
				tex.Dispose();
				tex = null;
			}
		}

		public bool isTextureFileAvailable()
		{
			if (FileIO.contentFileExists(mediaFileOnContent))
				return true;
			else if (FileIO.localFileExists(mediaFile))
				return true;
			else return false;
		}

		public bool checkMediaExists()
		{
			if (FileIO.contentFileExists(mediaFileOnContent))
				return true;
			else if (FileIO.localFileExists(mediaFile))
				return true;
			else return false;
		}
	}
}

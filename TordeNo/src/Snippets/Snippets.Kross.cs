/*
 * Loads and plays sprite animations, eases a point between positions, and stores tile layers whose
 * cells carry property bits. Animation2D.loadSpriteData parses a tagged sprite file in two loops:
 * bitmaps and macro sprites up to the first /macroSpriteList tag, then frame sequences.
 * AnimatedCharacter steps through one sequence by elapsed time and maps the current frame to a
 * MacroSprite. TileLayer keeps a row-major grid of TileData and reads solidity and other bits
 * through the global map's TileBmpInfo list, where each 8x8 cell of a bitmap has one packed uint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Snippets
{
	/// <summary>
	/// Each Start call runs the stored delegate once on a new task from Task.Factory; setName has
	/// an empty body and keeps no name.
	/// </summary>
	class KThread
	{
		KThreadStart startFunc;
		public KThread (KThreadStart _startFunc)
		{
			startFunc = _startFunc;
		}
		public void Start ()
		{
			System.Threading.Tasks.Task.Factory.StartNew( () =>
				{
					startFunc();
				});
		}
		public void setName (string name) {}
	}
	/// <summary>
	/// Moves currentPosition from the point it held at setNewTarget to the target over totalTime
	/// milliseconds, with the eased step applied to both axes alike.
	/// </summary>
	class VectorInterpolator
	{
		public Vector2 currentPosition = new Vector2(0.0f, 0.0f);
		Vector2 targetPosition = new Vector2(0.0f, 0.0f);
		Vector2 startPosition = new Vector2(0.0f, 0.0f);
		int currentTime;
		int totalTime;
		/// <summary>
		/// The move starts from wherever currentPosition is now, so retargeting mid-move continues
		/// from the current point; a totalTime of 0 makes the next update land exactly on the
		/// target.
		/// </summary>
		public void setNewTarget (Vector2 newPos, int totalTime)
		{
			this.startPosition = currentPosition;
			this.targetPosition = newPos;
			this.currentTime = 0;
			this.totalTime = totalTime;
		}
		public bool isAtTarget()
		{
			// Exact equality is reliable here because update assigns targetPosition itself once
			// the time has run out.
			return currentPosition == targetPosition;
		}
		public Vector2 getTarget () {
			return targetPosition;
		}
		public void update (int milisThisFrame)
		{
			currentTime += milisThisFrame;
			if (currentTime >= totalTime) {
				currentPosition = targetPosition;
			}
			else {
				// f is the elapsed fraction, for example 100 of 250 ms gives 0.4; it is reshaped
				// by fastStartStep and the same factor is then used to lerp X and Y.
				float f = currentTime / (float)totalTime;
				float fd = InterpolatorFunc.fastStartStep(f);
				float x0 = Tools.lerp(startPosition.X, targetPosition.X, fd);
				float y0 = Tools.lerp(startPosition.Y, targetPosition.Y, fd);
				currentPosition = new Vector2(x0, y0);
			}
		}
	}
	class AnimatedCharacter
	{
		public Animation2D animation;
		public int nSeq;
		public int offseq;	// posici— actual de frames per a la seq…ncia actual
		public int accTime;	// temps passat
		public int lastFrameFlag;
		bool endSeqThisFrame; // per a utilitzar amb el myFlags que vulguem 
		public AnimatedCharacter()
		{
		}
		public int getAnimationFlags ()
		{
			return lastFrameFlag;
		}
		public void setAnimation (Animation2D anim)
		{
			this.animation = anim;
		}
		public bool setAnimation (string filename) {
			this.animation = new Animation2D();
			bool retValue = animation.loadSpriteData(filename);
			setSeq(0);
			return retValue;
		}
		public void setSeq (int _nSeq) {
			this.nSeq = _nSeq;
			this.offseq = 0;
			this.accTime = 0;
		}
		public bool endSeq () {
			return endSeqThisFrame;
		}
		/// <summary>
		/// Frames change only when accTime strictly exceeds the frame's timeToNext, and leftover
		/// time is dropped, not carried over: with timeToNext 100 and calls of 60, the second call
		/// reaches 120 and moves to the next frame with accTime 0. It returns false when no
		/// animation is set or when the sequence wraps to frame 0, and in the wrap case endSeq() is
		/// true until the next call. lastFrameFlag holds a frame's flags only on the call that
		/// enters it, otherwise 0.
		/// </summary>
		public bool avancaSeq (int microseconds)
		{
			//return true si hem de redibuixar

			if (animation == null)
				return false;

			Sequence seq = animation.seqList[nSeq];
			lastFrameFlag = 0;
			endSeqThisFrame = false;
			// Both are 0 only after setSeq or a wrap and before any time has been added, so frame
			// 0 reports its flags once on entry.
			if (offseq == 0 && accTime == 0)
				lastFrameFlag = seq.frame[offseq].flags;
			accTime += microseconds;
			if (accTime > seq.frame[offseq].timeToNext) {
				accTime = 0;
				offseq++;
				if (offseq >= seq.frame.Count()) {
					offseq = 0;
					endSeqThisFrame = true;
					return false;
				}
				lastFrameFlag = seq.frame[this.offseq].flags;
			}

			return true;
		}
		/// <summary>
		/// The frame stores an index into spriteList, not a sprite; getMacroSpriteIndex returns
		/// that same index.
		/// </summary>
		public MacroSprite getMacroSprite ()
		{
			Sequence seq = animation.seqList[this.nSeq];
			int n = seq.frame[this.offseq].nSprite;
			return animation.spriteList[n];
		}
		public int getMacroSpriteIndex () {
			Sequence seq = animation.seqList[this.nSeq];
			return seq.frame[this.offseq].nSprite;
		}

	}
	class Animation2D
	{
		public List<MacroSprite> spriteList;
		public List<Sequence> seqList;
		public List<Texture2DWithIndex> bmpList;
		public Animation2D()
		{
			this.spriteList = new List<MacroSprite>();
			this.bmpList = new List<Texture2DWithIndex>();
			this.seqList = new List<Sequence>();
		}
		/// <summary>
		/// Tags are read in file order; Name and subSprite attach to the latest macroSprite, and
		/// name and frame to the latest seq, so each must follow its opening tag. Entries are
		/// appended to the existing lists, so a second call on one instance adds to them. True is
		/// returned only when the closing /macroSpriteList is found in the second loop.
		/// </summary>
		public bool loadSpriteData (string filename)
		{
			KMLReader reader = new KMLReader();
			string name = "";
			string instruction;
			int value = 0;
			Texture2DWithIndex bmp;
			KMLReaderStatus status;

			int bitsPerPixel = 0;
			MacroSprite currentSprite = null;
			Sequence currentSeq = null;
			// A missing file returns false before any list is touched.
			MemoryStream dades = FileIO.readContentFile(filename);
			if (dades == null)
				return false;
			reader.setInputStream(dades);
			while (true)
			{
				status = reader.readHeader(ref name, ref value);
				if (status == KMLReaderStatus.KMLR_FILE_NOT_FOUND)
					return false;
				else if (status == KMLReaderStatus.KMLR_EOF)
					break;
				else if (status == KMLReaderStatus.KMLR_ERROR)//don't parse errors for now
					return false;
				if (name == "/macroSpriteList")
					break;
				switch (name)
				{
				case "version":
					// Any version other than 2 throws instead of returning false.
					if (reader.readInteger() != 2)
						throw new Exception("La versio del fitxer .sas no es la 2. Convertir!");
					break;
				case "bitmap":
					bitsPerPixel = reader.readInteger();
					break;
				case "filename":
					instruction = reader.readString();
					// Either known drive prefix is cut off and the extension removed, giving a
					// content-relative name; 19 and 3 are the exact lengths of the two prefixes.
					if (instruction.StartsWith("O:/ppcfiles/krusty/"))
					{
						instruction = instruction.Substring(19);
						instruction = Tools.removeExtension(instruction);
					}
					if (instruction.StartsWith("T:/"))
					{
						instruction = instruction.Substring(3);
						instruction = Tools.removeExtension(instruction);
					}
					// bmp is a struct, so every field is assigned before the add and the list
					// stores a copy.
					bmp.tex = Snippets.Tools.safeLoadTexture2D(instruction);
					bmp.filename = instruction;
					bmp.batchTexIndex = -1;
					bmpList.Add(bmp);
					break;
				case "macroSprite":
					// The integer after a macroSprite tag is read and discarded.
					reader.readInteger();
					currentSprite = new MacroSprite();
					break;
				case "/macroSprite":
					this.spriteList.Add(currentSprite);
					break;
				case "Name":
					currentSprite.name = reader.readString();
					break;
				case "subSprite":
				{
					// The value holds eight space-separated integers, x, y, w, h, tx, ty, flipInfo
					// and a bmpList index; fewer fields throw IndexOutOfRangeException.
					string[] cellsStr = reader.readString().Split(' ');
					SubSprite ss = new SubSprite();
					ss.x = cpp.atoi(cellsStr[0]);
					ss.y = cpp.atoi(cellsStr[1]);
					ss.w = cpp.atoi(cellsStr[2]);
					ss.h = cpp.atoi(cellsStr[3]);
					ss.tx = cpp.atoi(cellsStr[4]);
					ss.ty = cpp.atoi(cellsStr[5]);
					ss.flipInfo = cpp.atoi(cellsStr[6]);
					int bmpIndex = cpp.atoi(cellsStr[7]);
					ss.texIndex = bmpIndex;
					currentSprite.subspriteList.Add(ss);
				}
					break;
				default:
					reader.skip();
					break;
				}
			}
			////now read sequences
			while (true)
			{
				status = reader.readHeader(ref name, ref value);
				// Unlike the first loop, reaching end of file here is a failure, because the list
				// was never closed.
				if (status == KMLReaderStatus.KMLR_EOF)
					return false;
				if (name == "/macroSpriteList")
					return true;
				if (status == KMLReaderStatus.KMLR_FILE_NOT_FOUND)
					return false;
				if (status == KMLReaderStatus.KMLR_ERROR)
					return false;
				switch (name)
				{
				case "seq":
					currentSeq = new Sequence();
					reader.readInteger();
					break;
				case "/seq":
					this.seqList.Add(currentSeq);
					break;
				// Sequences use the lowercase tag name; the capitalised Name tag belongs to macro
				// sprites.
				case "name":
					currentSeq.name = reader.readString();
					break;
				case "frame":
				{
					// Three integers per frame: sprite index, time before the next frame, and
					// flags.
					string[] cellsStr = reader.readString().Split(' ');
					FrameData fr;
					fr.nSprite = cpp.atoi(cellsStr[0]);
					fr.timeToNext = cpp.atoi(cellsStr[1]);
					fr.flags = cpp.atoi(cellsStr[2]);
					currentSeq.frame.Add(fr);
				}
					break;
				default:
					reader.skip();
					break;
				}
			}
		}
	}
	class SubSprite
	{
		public int x;	// posici— horizontal en el bitmap
		public int y;	// posici— vertical en el bitmap
		public int w;	// ampla
		public int h;	// alt
		public int tx;	// |
		public int ty;	// |-> dins d'aquest requadre es dibuixar… el subsprite
		public int flipInfo;	// |
		public int texIndex;
	}
	class MacroSprite
	{
		public string name;
		public List<SubSprite> subspriteList;
		public MacroSprite()
		{
			this.subspriteList = new List<SubSprite>();
		}
	}
	class Sequence
	{
		public string name;
		public List<FrameData> frame;
		public Sequence()
		{
			this.frame = new List<FrameData>();
		}
	}
	/// <summary>
	/// Describes one tile bitmap, its named subtile rectangles and one packed property word per 8x8
	/// cell.
	/// </summary>
	class TileBmpInfo
	{
		public int index;
		public string filename;
		public Microsoft.Xna.Framework.Graphics.Texture2D tex;
		public int originalWidth;
		public int originalHeight;
		public List<TileBmpSubtileInfo> subtileList = new List<TileBmpSubtileInfo>();
		public bool isLightmap = false;
		uint[] tileProperties;
		/// <summary>
		/// Finds the first subtile whose half-open rectangle contains the point, so with x 16 and w
		/// 32 the column range is 16 to 47; overlaps resolve by list order and no match gives null.
		/// </summary>
		public TileBmpSubtileInfo buscaBlocContinent (int x, int y)
		{
			for (int n = 0; n < subtileList.Count(); n++) {
				if (subtileList[n].x > x)
					continue;
				if (subtileList[n].y > y)
					continue;
				if (subtileList[n].x + subtileList[n].w <= x)
					continue;
				if (subtileList[n].y + subtileList[n].h <= y)
					continue;
				return subtileList[n];
			}
			return null;
		}
		/// <summary>
		/// originalWidth and originalHeight must be set first, since they size the array at one
		/// entry per 8x8 cell, for example 64 by 32 gives 8 times 4, 32 entries. Two 4-byte words
		/// are skipped, then each cell is read row by row as a little-endian 32-bit value. A
		/// missing file leaves the array all zeros, so every property then reads 0.
		/// </summary>
		public void loadTileProperties (string filename)
		{
			int nElements = this.originalWidth / 8 * (this.originalHeight / 8);
			this.tileProperties = new uint[nElements];
			byte[] buff = new byte[4];
			System.IO.Stream f = FileIO.readContentFile(filename);
			if (f == null)
				return;
			f.Read(buff, 0, 4);
			f.Read(buff, 0, 4);
			for (int n = 0; n < nElements; n++) {
				f.Read(buff, 0, 4);
				this.tileProperties[n]  = buff[0];
				this.tileProperties[n] += (uint)(buff[1]) * 256;
				this.tileProperties[n] += (uint)(buff[2]) * 256 * 256;
				this.tileProperties[n] += (uint)(buff[3]) * 256 * 256 * 256;
			}
		}
		public uint getTileProperty (int x, int y, int nbit)
		{
			return getTileProperty(x, y, nbit, 1);
		}
		/// <summary>
		/// x and y are cell coordinates; outside the bitmap the result is 0. The field of nBits
		/// bits starting at bit nbit is extracted, so a value of 0xB0 with nbit 4 and nBits 2
		/// shifts to 0xB and masks to 3.
		/// </summary>
		public uint getTileProperty (int x, int y, int nbit, int nBits)
		{
			if (x < 0 || x >= (this.originalWidth >> 3))
				return 0;
			if (y < 0 || y >= (this.originalHeight >> 3))
				return 0;
			int mapWidth = (this.originalWidth >> 3);
			uint val = this.tileProperties[x + y * mapWidth];
			int mask = (1 << nBits) - 1;
			val >>= nbit;
			val &= (uint)mask;
			return val;
		}
	}
	class TileBmpSubtileInfo
	{
		public string name;
		public int x;
		public int y;
		public int w;
		public int h;
		/// <summary>
		/// tx and ty are the position of an 8-pixel cell inside this subtile; each flag says
		/// whether that cell is on the top row, left column, bottom row or right column, so with x
		/// 16 and w 32 right is set at tx 40.
		/// </summary>
		public void getLimitingData (int tx, int ty, ref bool up, ref bool down, ref bool left, ref bool right)
		{
			up = down = left = right = false;
			if (ty == this.y)
				up = true;
			if (tx == this.x)
				left = true;
			if (ty == this.y + this.h - 8)
				down = true;
			if (tx == this.x + this.w - 8)
				right = true;
		}
	}

	/// <summary>
	/// Holds a sizeX by sizeY row-major grid of TileData placed at posX, posY; bmpID 255 stands for
	/// no tile, both for empty cells and for any cell outside the grid.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("id:{id} name:{name} ZVal:{zValue}")]
	class TileLayer
	{
		public int id;
		public string name;
		public int posX;
		public int posY;
		public int sizeX;
		public int sizeY;
		public int speedX;	//* 65536
		public int speedY;	//* 65536
		public int zValue;
		int color;
		public TileData[] data = null;
		public TileLayer ()
		{
		}
		/// <summary>
		/// Scalar fields are copied, but the clone shares the same data array, so setTile or
		/// loadFromBinary on either layer changes both.
		/// </summary>
		public TileLayer clone ()
		{
			TileLayer L = new TileLayer();
			L.id = this.id;
			L.name = this.name;
			L.posX = this.posX;
			L.posY = this.posY;
			L.sizeX = this.sizeX;
			L.sizeY = this.sizeY;
			L.speedX = this.speedX;
			L.speedY = this.speedY;
			L.zValue = this.zValue;
			L.color = this.color;
			L.data = this.data;
			return L;
		}
		/// <summary>
		/// New cells are zeroed, so they have bmpID 0, not the 255 that the lookups skip.
		/// </summary>
		public bool create(int x, int y, int sx, int sy)
		{
			this.posX = x;
			this.posY = y;
			this.sizeX = sx;
			this.sizeY = sy;
			this.data = new TileData[sx*sy];
			return true;
		}
		public TileData getTileAt(int x, int y)
		{
			if (x < 0 || y < 0 || (x >= this.sizeX) || (y >= this.sizeY))
			{
				TileData ret;
				ret.bmpID = 255;
				ret.flags = 0;
				ret.index = 0;
				return ret;
			}
			else
				return this.data[x + y * this.sizeX];
		}
		public void setTile(int x, int y, TileData td)
		{
			if (x < 0 || y < 0 || (x >= this.sizeX) || (y >= this.sizeY))
				return;
			else
			{
				this.data[x + y * this.sizeX].bmpID = td.bmpID;
				this.data[x + y * this.sizeX].flags = td.flags;
				this.data[x + y * this.sizeX].index = td.index;
			}
		}
		/// <summary>
		/// create must run first so that data exists and the sizes match; the length must be
		/// exactly four bytes per cell or it throws. Each cell reads a flags byte with only its low
		/// two bits kept, a bmpID byte and a 16-bit index, row by row.
		/// </summary>
		public bool loadFromBinary(Byte[] binaryData)
		{
			if (binaryData.Count() != this.sizeX * this.sizeY * 4)
				throw new Exception("Error loading binary data from layers");

			ByteStream stream = new ByteStream(binaryData);
			for (int y = 0; y < this.sizeY; y++)
				for (int x = 0; x < this.sizeX; x++)
				{
					this.data[x + y * this.sizeX].flags = (byte)(stream.readU8() & 3);
					this.data[x + y * this.sizeX].bmpID = stream.readU8();
					this.data[x + y * this.sizeX].index = stream.readU16();
				}
			return true;
		}
		public uint getTileProperty (int x, int y, int nBit)
		{
			return getTileProperty(x, y, nBit, 1);
		}
		/// <summary>
		/// The tile index packs the cell column in the low byte and the cell row in the next byte,
		/// so 0x0305 reads cell 5, 3 of the bitmap.
		/// </summary>
		public uint getTileProperty (int x, int y, int nBit, int nBits)
		{
			TileData td = this.getTileAt(x, y);
			if (td.bmpID == 255)
				return 0;
			TileBmpInfo tbi = TordeNo.g.map.bmpList[td.bmpID];
			int cellX = (td.index & 255);
			int cellY = (td.index >> 8) & 255;
			uint ret = tbi.getTileProperty(cellX, cellY, nBit, nBits);
			return ret;
		}
		/// <summary>
		/// Returns true when the box from x1,y1 to x2,y2, in the same units as posX, overlaps no
		/// blocking tile; shifting by 11 turns units into tiles, one tile per 2048. Negative
		/// offsets shift to -1, which getTileAt treats as empty. oldY is the previous Y used for
		/// the one-way rule.
		/// </summary>
		public bool checkSpace (int x1, int y1, int x2, int y2, int oldX, int oldY)
		{
			// Making the far edges exclusive keeps a box ending exactly on a boundary, such as x2
			// 4096, inside tile 1 instead of also testing tile 2.
			x2--;y2--;
			x1 -= posX;
			x2 -= posX;
			y1 -= posY;
			y2 -= posY;
			x1 >>= 11;
			x2 >>= 11;
			y1 >>= 11;
			y2 >>= 11;
			for (int y = y1; y <= y2; y++)
			{
				for (int x = x1; x <= x2; x++)
				{
					TileData td = this.getTileAt(x, y);
					if (td.bmpID == 255)
						continue;
					int cellX = (td.index & 255);
					int cellY = (td.index >> 8) & 255;
					TileBmpInfo tbi = TordeNo.g.map.bmpList[td.bmpID];
					uint val = tbi.getTileProperty(cellX, cellY, (int)TordeNo.TileProp.SOLID, 1);
					if (val == 0)
						continue;
					// Flag bit 128 blocks even on a one-way tile.
					if ((td.flags & 128) != 0)
						return false;

					// VERTICAL_PASSAGE marks a one-way platform: it blocks only if the previous Y was not
					// below the top of that tile row.
					if (tbi.getTileProperty(cellX, cellY, (int)TordeNo.TileProp.VERTICAL_PASSAGE, 1) != 0 && oldY > y * 2048)
						continue;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// One list instance is cleared and returned by every call, so the next call overwrites a
		/// caller's earlier result.
		/// </summary>
		List<TileListItem> gtl_workList = new List<TileListItem>();
		/// <summary>
		/// Layers whose speed on either axis is other than 65536 give an empty list. Otherwise
		/// every tile the rectangle overlaps is listed with this layer's whoami as nLayer, for
		/// example px 1000 and w 2048 cover tile columns 0 to 1; empty tiles are listed only when
		/// includeVoidTiles is set.
		/// </summary>
		public List<TileListItem> getTileList (int px, int py, int w, int h, int whoami, bool includeVoidTiles)
		{
			gtl_workList.Clear();
			if (speedX != 65536)
				return gtl_workList;
			if (speedY != 65536)
				return gtl_workList;

			px -= posX;
			py -= posY;
			//x1 = tile x més extrem esquerre, y1 = tile y més extrem superior. Es fa abans d'haver convertit a píxels
			int x1 = px >> 11;
			int y1 = py >> 11;
			//x2 = tile x més extrem dret, y2 = tile y més extrem inferior
			int x2 = (px + w - 1) >> 11;
			int y2 = (py + h - 1) >> 11;
			for (int y = y1; y <= y2; y++)
				for (int x = x1; x <= x2; x++)
				{
					TileData td = getTileAt(x, y);
					if (includeVoidTiles == false && td.bmpID == 255)
						continue;
					TileListItem tli;
					tli.nLayer = whoami;
					tli.posX = x;
					tli.posY = y;
					gtl_workList.Add(tli);
				}
			return gtl_workList;
		}
	}
}

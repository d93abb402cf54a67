/*
 * Draws text from a bitmap font with an XNA SpriteBatch: each glyph is a source rectangle in one
 * texture, and the rectangles come from a KML file next to that texture. print splits text at '\n'
 * and hands each line to printLine, which measures it with getTextWidth, narrows the horizontal
 * scale if it is too wide, moves it for alignment and draws it glyph by glyph with printCharacter.
 * Measuring and drawing add up the same per-glyph advance, so a measured width matches the drawn
 * width. The with* calls set overrides that the following print reads and clears, so they belong
 * directly before that print. splitText wraps text at spaces into lines that fit a width.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

namespace Snippets
{
	public class KFont4
	{
		public delegate string TextTranslatorFunc(string str);

		/// <summary>
		/// Only set here; used for vCenter offsets and getFontHeight.
		/// </summary>
		private int fontHeight= 8;

		private Texture2D fontTex;
	
		/// <summary>
		/// Stays null until a glyph file parses; while null, print and width queries return 0.
		/// </summary>
		protected Dictionary<char, CharacterInfo> charDict = null;
		
		/// <summary>
		/// Only the print(String, ...) overloads apply it; the StringBuilder print and the width
		/// queries see text untranslated.
		/// </summary>
		private TextTranslatorFunc textTranslator = null;
		
		/// <summary>
		/// Lines wider than this are narrowed in printLine unless NoZoom is set.
		/// </summary>
		public  int maxTextWidth;
		
		/// <summary>
		/// Subtracted from the y of every drawn line.
		/// </summary>
		protected int yCut;
		
		private Color defaultColor = Color.White;
		private Color actualPrintColor = Color.White;
		private float alphaValue = 1f;

		/// <summary>
		/// Font scale, used only when the Scale flag is set; otherwise measuring and drawing use 1.
		/// </summary>
		private Vector2 scale = new Vector2(1f, 1f);
		
		public int  interletterSpace = 0;
		/// <summary>
		/// Unscaled advance for ' '; a space needs no glyph in the font.
		/// </summary>
		public int  spaceWidth = 8;
		public float fixedFontSize = 12f;
		/// <summary>
		/// Line step for '\n', multiplied by the vertical scale in use.
		/// </summary>
		public int CRsize = 8;

        /// <summary>
        /// Scratch buffers: the string overloads copy into them, so every path runs on a
        /// StringBuilder; their contents are replaced on each call.
        /// </summary>
        StringBuilder sbPrintWork = new StringBuilder(4096);
        StringBuilder sbWidthWork = new StringBuilder(4096);
		
		public KFont4(int _yCut, int _maxWidth)
		{
			yCut = _yCut;
			maxTextWidth = _maxWidth;
		}
		
		/// <summary>
		/// Each "char" entry gives a code, "rect" as "x y w h", "shad" as "x1 x2" and "dy".
		/// charDict is replaced only after every entry has parsed, so a null tree or a missing
		/// charList leaves it as it was. A duplicate code throws from Dictionary.Add. Fewer fields
		/// than expected in rect or shad throws when the missing index is read.
		/// </summary>
		void extractCharacterInformationFromFile(MemoryStream ms)
		{
			Dictionary<char, CharacterInfo> dict = new Dictionary<char, CharacterInfo>();
			
			if (GZipTools.isCompressedStream(ms))
				ms = GZipTools.getDecompressedStream(ms, false);
			
			KMLTree tree = KMLTree.createKMLTree(ms);
			if (tree == null)
				return;
				
			KMLTree charList = tree.getSubtree("charList");
			if (charList == null)
				return;
			
			List<KMLTree> chars = charList.findAll("char");
			foreach (KMLTree tr in chars)
			{
				int code = tr.getInt("code", 0);
				String rectStr = tr.getString("rect", "0 0 0 0");
				String shadStr = tr.getString("shad", "0 0");
				
				CharacterInfo info = new CharacterInfo();
				
				String[] nums = rectStr.Split(' ');
				
				info.rect = new Rectangle();
				info.rect.X = cpp.atoi(nums[0]);
				info.rect.Y = cpp.atoi(nums[1]);
				info.rect.Width = cpp.atoi(nums[2]);
				info.rect.Height = cpp.atoi(nums[3]);
				
				nums = shadStr.Split(' ');
				
				info.shadowX1 = cpp.atoi(nums[0]);
				info.shadowX2 = cpp.atoi(nums[1]);
				
				info.deltaY = tr.getInt("dy", 0);
				
				dict.Add((char)code, info);
			}
			
			charDict = dict;
			return;
		}
		
		/// <summary>
		/// Glyph data is read from the same name with its extension changed, e.g. "fonts/main.png"
		/// gives "fonts/main.fd4". Only texture loading is guarded by the try. The result is true
		/// whenever charDict is non-null, which includes a dictionary left by an earlier load.
		/// </summary>
		public bool loadDorrarenFont(String resourceName)
		{
			try
			{
				fontTex = Tools.safeLoadTexture2D(resourceName);
				if (fontTex == null)
					return false;	
			}
			catch
			{
				return false;
			}
			
			String xmlName = Path.ChangeExtension(resourceName, "fd4");
			MemoryStream ms = FileIO.readContentFile(xmlName);
			extractCharacterInformationFromFile(ms);

			return charDict != null;
		}
	
		public float print(SpriteBatch batch, float x, float y, String text)
		{
			return print(batch, x, y, text, PrintFlags.None);
		}
		
		public float print(SpriteBatch batch, float x, float y, StringBuilder text)
		{
			return print(batch, x, y, text, PrintFlags.None);
		}
		
		/// <summary>
		/// The translated text is copied into sbPrintWork, so the overload below draws from that
		/// shared buffer.
		/// </summary>
		public float print(SpriteBatch batch, float x, float y, String text, PrintFlags printFlags)
		{
            if (textTranslator != null)
                text = textTranslator(text);

            sbPrintWork.Clear();
            sbPrintWork.Append(text);

            return print(batch, x, y, sbPrintWork, printFlags);
		}

        private int getIndexOfCR(StringBuilder sb, int startPos)
        {
            for (int i = startPos; i < sb.Length; i++)
            {
                if (sb[i] == '\n')
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the widest line drawn. The order of steps decides the precedence of the options.
        /// Colorize picks defaultColor, withColor overrides it, and Alpha then rewrites the alpha
        /// of whichever color was chosen. For scale, Scale picks the font scale and withScale
        /// overrides it. ScaleDiv2 overrides both with half the font scale, so after setScale(2) it
        /// gives (1,1).
        /// </summary>
        public float print(SpriteBatch batch, float x, float y, StringBuilder text, PrintFlags printFlags)
        {
            if (text == null)
                return 0;

            if (charDict == null)
                return 0;

            float result;
            float totalResult = 0;

            actualPrintColor = Color.White;
            if ((printFlags & PrintFlags.Colorize) != 0)
                actualPrintColor = defaultColor;

            if (WD_withColor)
            {
                actualPrintColor = WD_color;
                WD_withColor = false;
                printFlags |= PrintFlags.Colorize;
            }

            if ((printFlags & PrintFlags.Alpha) != 0)
                actualPrintColor.A = (byte)(alphaValue * 255);

            Vector2 escala;

            if ((printFlags & PrintFlags.Scale) != 0)
                escala = new Vector2(scale.X, scale.Y);
            else
                escala = Vector2.One;

            if (WD_withScale)
            {
                WD_withScale = false;
                escala = WD_scale;
                printFlags |= PrintFlags.Scale;
            }

            // ScaleDiv2 draws at half the font's scale.
            if ((printFlags & PrintFlags.ScaleDiv2) != 0)
            {
                escala = scale / 2;
                printFlags |= PrintFlags.Scale;
            }

            // Every line starts at the same x. For "ab\ncd" the first pass draws indices 0 to 2,
            // scanIndex becomes 3, y moves down CRsize*escala.Y, and the second pass draws 3 to 5.
            // A trailing '\n' ends the loop without an empty extra line.
            int scanIndex = 0;

            while (true)
            {
                int endLinePos = getIndexOfCR(text, scanIndex);
                if (endLinePos == -1)
                {
                    result = printLine(batch, x, y, text, scanIndex, text.Length, printFlags, escala);

                    if (result > totalResult)
                        totalResult = result;

                    break;
                }
                else
                {
                    result = printLine(batch, x, y, text, scanIndex, endLinePos, printFlags, escala);

                    if (result > totalResult)
                        totalResult = result;

                    scanIndex = endLinePos + 1;

                    if (scanIndex >= text.Length)
                        break;

                    y += CRsize * escala.Y;
                }
            }

            // The max-width override is cleared only after the loop, so it applies to every line
            // of this call.
            WD_withMaxWidth = false;

            return totalResult;
        }

		private float printLine(SpriteBatch batch, float x, float y, StringBuilder text, int startIndex, int endIndex, PrintFlags printFlags, Vector2 escala)
		{
			int i;
			float result;
			
			float textWidth = getTextWidth(text, startIndex, endIndex, printFlags, escala);
			
			// getTextWidth uses escala only when the Scale flag is set, so the flag is forced
			// below. Only X shrinks. For example, a width of 300 with a limit of 200 gives a
			// factor of 0.667, and the remeasured width is about 200.
			if ((printFlags & PrintFlags.NoZoom) == 0 && (WD_withMaxWidth || (textWidth > maxTextWidth)))
			{
				int maxWordWidth;
				
				if (WD_withMaxWidth)
					maxWordWidth = WD_width;
				else
					maxWordWidth = maxTextWidth;
				
				if (textWidth > maxWordWidth)
                {
                    printFlags |= PrintFlags.Scale;

					float factor = maxWordWidth / textWidth;
					escala.X = escala.X * factor;
					textWidth = getTextWidth(text, startIndex, endIndex, printFlags, escala);
				}
			}

			// vCenter raises the line by a further half of the scaled font height.
			y -= yCut;

			if ((printFlags & PrintFlags.vCenter) != 0)
				y -= fontHeight * escala.Y / 2;

			// Alignment uses the narrowed width. Centered wins if both flags are set.
			if ((printFlags & PrintFlags.Centered) != 0)
				x -= (textWidth / 2);
			else if ((printFlags & PrintFlags.RightAlign) != 0)
				x -= textWidth;
			
			result = 0;

			for(i= startIndex; i < endIndex; i++)
			{
				char c = text[i];
				
				// Characters below 32, including any '\n' or tab, are skipped and add no advance.
				if (c < 32)
					continue;
				
				if (c == ' ')
				{
					if ((printFlags & PrintFlags.FixedFont) != 0)
						result += fixedFontSize * escala.X;			
					else
						result += (spaceWidth) * escala.X;
				}
				else
				{
					float cw = printCharacter(batch, c, x + result, y, escala, printFlags);
					result += cw;
				}
			}
			
			// Each glyph advance includes interletterSpace, so one is removed to drop the gap
			// after the last glyph.
			result -= interletterSpace * escala.X;
			
			return result;
		}
		
		public float getTextWidth(string text, PrintFlags flags)
		{
            return getTextWidth(text, flags, scale);
		}
		
		public float getTextWidth(StringBuilder text, PrintFlags flags)
		{
			return getTextWidth(text, flags, scale);
		}
		
		public float getTextWidth(string text, PrintFlags flags, Vector2 scale)
		{
            sbWidthWork.Clear();
            sbWidthWork.Append(text);
            return getTextWidth(sbWidthWork, flags, scale);
		}
		
		public float getTextWidth(StringBuilder text, PrintFlags flags, Vector2 scale)
		{
			return getTextWidth(text, 0, text.Length, flags, scale);
		}
				 
		/// <summary>
		/// Follows the same advance rules as printLine. The scale argument counts only when flags
		/// has Scale, so the public overloads that pass the font scale still measure at 1 without
		/// that flag.
		/// </summary>
		private float getTextWidth(StringBuilder text, int startIndex, int endIndex, PrintFlags flags, Vector2 scale)
		{
			float result;
			int i;
			
			if (text == null)
				return 0;
			
			if (charDict == null)
				return 0;
			
			Vector2 escala;
			
			if ((flags & PrintFlags.Scale) != 0)
				escala = new Vector2(scale.X, scale.Y);
			else
				escala = Vector2.One;
			
			result = 0;

			for(i = startIndex; i < endIndex; i++)
			{
				char c = text[ i ];
				
				if (c < 32)
					continue;
				
				if (c == ' ')
				{
					if ((flags & PrintFlags.FixedFont) != 0)
						result += fixedFontSize * escala.X;			
					else
						result += (spaceWidth) * escala.X;
				}
				else
					result += getCharacterWidth(c, escala, flags);
				
			}
			
			result -= interletterSpace * escala.X;
			
			return result;
		}

		/// <summary>
		/// Cuts the last word off, at the last space, until the text fits, then returns the
		/// position of the first '\n' in what remains, or its length. For "aa bb cc", where only
		/// "aa bb" fits, it returns 5. A single word that is too wide is returned whole and
		/// overflows.
		/// </summary>
		private int getFittingIndex(String text, int width, Vector2 textScale)
		{
			while (true)
			{
				float textSize = getTextWidth(text, PrintFlags.Scale, textScale);
				
				if (textSize <= width)
				{
					int index = text.IndexOf("\n");
					if (index == -1)
					{
						return text.Length;
					}
					else 
						return index;
				}
				
				int pos = text.LastIndexOf(' ');
				if (pos == -1)
					return text.Length;
				
				text = text.Substring(0, pos);
			}
		}
		
		/// <summary>
		/// Each part is the prefix that fits. Substring(index+1) then skips the space or '\n' it
		/// stopped at. For example, "aa bb cc" gives ["aa bb", "cc"], and an empty string gives an
		/// empty array.
		/// </summary>
		public string[] splitText(String text, int width, Vector2 textScale)
		{
			List<string> result = new List<string>();
			
			while(true)
			{
				int index = getFittingIndex(text, width, textScale);
				// A second space left at the start after a cut is dropped; a '\n' there gives an
				// empty line. Only empty text ends the loop here.
				if (index == 0 && text.StartsWith(" "))
				{
					text = text.Substring(1);
					continue;
				}
				if (text.Length == 0)
					break;
				
				String part = text.Substring(0, index);
				result.Add(part);
				
				if (index == text.Length)
					break;
				
				text = text.Substring(index+1);
			}

			return result.ToArray();
		}
		
		/// <summary>
		/// Every character must have a glyph, spaces and '\n' included, so text with a space is
		/// false unless the font defines ' '. Null gives false and empty gives true.
		/// </summary>
		public bool allCharactersPrintable(String str)
		{	
			if (str==null)
				return false;
				
			for (int i=0; i < str.Length; i++)
			{
				CharacterInfo ch = getCharacterInfo(str[i]);
				if (ch == null)
					return false;
			}
			
			return true;
		}
		
		protected float getCharacterWidth(char c, Vector2 escala, PrintFlags printFlags)
		{
			CharacterInfo ch = getCharacterInfo(c);
			if (ch == null)
				return 0;
			
			return getCharacterWidth(ch, escala, printFlags);
		}
		
		/// <summary>
		/// The advance is (rect.Width + interletterSpace − leftDelta − shadowX1 − rightDelta −
		/// shadowX2) × scale.X, and FixedFont replaces width + space with fixedFontSize. Width 10,
		/// spacing 1 and shadows 1 and 1 give 9. This must stay equal to the advance printCharacter
		/// returns.
		/// </summary>
		protected float getCharacterWidth(CharacterInfo ch, Vector2 escala, PrintFlags printFlags)
		{
			float realX = 0;
			
			realX -= ch.leftDelta * escala.X;
			
			realX -= ch.shadowX1 * escala.X;
			
			if ((printFlags & PrintFlags.FixedFont) != 0)
				realX += (fixedFontSize) * escala.X;			
			else
				realX += (ch.rect.Width+interletterSpace) * escala.X;
			
			realX -= ch.rightDelta * escala.X;
			
			realX -= ch.shadowX2 * escala.X;
			
			return realX;			
		}
		
		protected float printCharacter(SpriteBatch batch, char c, float x, float y, Vector2 escala, PrintFlags printFlags)
		{
			CharacterInfo ch = getCharacterInfo(c);
			if (ch == null)
				return 0;
			
			return printCharacter(batch, ch, x, y, escala, printFlags);
		}
		
        /// <summary>
        /// The glyph is drawn at x − (leftDelta + shadowX1)·scale.X and lowered by deltaY·scale.Y +
        /// 0.5. With FixedFont it is centred in the fixed cell: fixed 12 with width 8 shifts it by
        /// 2.
        /// </summary>
        public float printCharacter(SpriteBatch batch, CharacterInfo ch, float x, float y, Vector2 escala, PrintFlags printFlags)
		{
			float realX = 0;
			Vector2 vect;
			
			realX -= ch.leftDelta * escala.X;
			
			realX -= ch.shadowX1 * escala.X;
			
			vect.X = x + realX;
			vect.Y = y + (ch.deltaY * escala.Y) + 0.5f;
			
			if ((printFlags & PrintFlags.FixedFont) != 0)
				vect.X += ((fixedFontSize*escala.X) - ((ch.rect.Width+interletterSpace) * escala.X))/2;
			
			// Shadow draws a black copy one pixel (scaled) down and right first.
			if ((printFlags & PrintFlags.Shadow) != 0)
				batch.Draw(fontTex, vect + escala, ch.rect, new Color((byte)0, (byte)0, (byte)0, actualPrintColor.A), 0, Vector2.Zero, escala, SpriteEffects.None, 0);
			batch.Draw(fontTex, vect, ch.rect, actualPrintColor, 0, Vector2.Zero, escala, SpriteEffects.None, 0);

			if ((printFlags & PrintFlags.FixedFont) != 0)
				realX += (fixedFontSize) * escala.X;			
			else
				realX += (ch.rect.Width + interletterSpace) * escala.X;
			
			realX -= ch.rightDelta * escala.X;
			
			realX -= ch.shadowX2 * escala.X;
			
			return realX;
		}

		/// <summary>
		/// Overrides for the next print only: color and scale are cleared as print reads them, and
		/// max width is cleared when print ends.
		/// </summary>
		private bool WD_withColor = false;
		private Color WD_color;

		private bool WD_withMaxWidth = false;
		private int WD_width;

		private bool WD_withScale = false;
		private Vector2 WD_scale;

		/// <summary>
		/// Returns this so calls chain, e.g. font.withColor(c).withScale(2).print(...).
		/// </summary>
		public KFont4 withColor(Color color)
		{
			WD_color = color;
			WD_withColor = true;

			return this;
		}

		public KFont4 withMaxWidth(int width)
		{
			WD_withMaxWidth = true;
			WD_width = width;
			return this;
		}

		public KFont4 withScale(float scale)
		{
			WD_withScale = true;
			WD_scale = new Vector2(scale, scale);
			return this;
		}

		public KFont4 withScale(Vector2 scale)
		{
			WD_withScale = true;
			WD_scale = scale;
			return this;
		}

		public void setDefaultColor(Color col)
		{
			defaultColor = col;
		}
		
		/// <summary>
		/// Clamped to 0..1 and used only with the Alpha flag, as (byte)(alpha*255), so 0.5 gives
		/// 127.
		/// </summary>
		public void setAlpha(float _alphaValue)
		{
			alphaValue = _alphaValue;
			
			if (alphaValue < 0)
				alphaValue = 0;
			
			if (alphaValue > 1)
				alphaValue = 1;
		}
		
		public void setScale(float scaleX, float scaleY)
		{
			scale.X = scaleX;
			scale.Y = scaleY;
		}
	
		public void setScale(Vector2 vect)
		{
			scale = vect;
		}
	
		public Vector2 getScale()
		{
			return scale;
		}
	
		public void setScale(float _scale)
		{
			scale.X = scale.Y = _scale;
		}
		
		public void setTextTranslator(TextTranslatorFunc func)
		{
			textTranslator = func;
		}
		
		/// <summary>
		/// Uses scale.X and truncates; 8 × 1.5 gives 12.
		/// </summary>
		public int getFontHeight(Vector2 scale)
		{			
			return (int)(fontHeight*scale.X);
		}
		
		public int getFontHeight()
		{
			return getFontHeight(Vector2.One);
		}
		
		/// <summary>
		/// Null for a character the font does not have, or before any glyph data is loaded.
		/// </summary>
		public CharacterInfo getCharacterInfo(char ch)
		{
            CharacterInfo result = null;
            bool thereIs = charDict != null && charDict.TryGetValue(ch, out result);

			if (!thereIs)
			{
				return null;
			}
			 
			return result;
		}
		
		/// <summary>
		/// Changes the shared glyph entry, so every later measure and draw of that character moves
		/// by the new deltas. Larger values pull its neighbours closer.
		/// </summary>
		public void setCharacterDelta(char ch, int left, int right)
		{
			if (charDict == null)
				return;
			
			// An unknown character has no info, so nothing is set for it.
			CharacterInfo ci = getCharacterInfo(ch);
				
			if (ci == null)
				return;
			
			ci.leftDelta = left;
			ci.rightDelta = right;
		}
	}
}

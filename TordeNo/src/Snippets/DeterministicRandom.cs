namespace Snippets
{
	public class DeterministicRandom
	{
		/// <summary>
		/// The state is always the last returned value, so each output depends only on the seed and
		/// on how many values came before it.
		/// </summary>
		uint randSeed = 1898399284;
		
		public uint getUInt()
		{
			uint x=randSeed;
			x = x ^ 61 ^ (x >> 16);
			x = x + (x << 3);
			x = x ^ (x >> 4);
			x*=0x27d4eb2d;
			x = x ^ (x >> 15);
			randSeed=x;
			return randSeed;
		}
		
		public int getInt()
		{	
			return (int) (getUInt());
		}
		
		public float getFloat()	// in range 0-1
		{
			// Only the low 24 bits are used, divided by 2^24, so the result is in [0, 1) and never
			// reaches 1: 0x00FFFFFF gives 16777215/16777216.
			uint u=getUInt();
			/**
			 * Bug that "me aparecio" while converting code betwen python and js.
			 * 
			 * in js: Xorshift even returns a signed integer
			 * in python: Xorshift return an positive. Diferent from js implementation!
			 * In c#: unsigned int -> need to be bit masked so it produces the same values as js
			 */
			float t= (u & 0x00FFFFFF) / 16777216.0f;
			return t;
		}
		
		public float getFloatBetween(float f1, float f2)
		{
			return f1 + (f2-f1) * getFloat();
		}
		
		public int getIntBetween(int v1, int v2)
		{
			// The int cast truncates toward zero, so getIntBetween(0,100) yields 0..99 and v2
			// itself is never returned.
			return v1 + (int) ((v2-v1)* getFloat());
		}
		
		//------------------ aliases ------------
		public int	randBetween(int v1, int v2){return getIntBetween(v1,v2);}
		public float fRandBetween(float v1, float v2){return getFloatBetween(v1,v2);}
		
		public bool chance(int percentage0100)
		{
			// chance(30) is true for v in 0..29, which is 30 of the 100 possible values.
			int v=getIntBetween(0,100);
			if (v<percentage0100) return true;
			return false;
		}
		
		public bool chance(float percentage0100)
		{
			int v=getIntBetween(0,100);
			if (v<percentage0100) return true;
			return false;
		}

		public bool getBool()
		{
			return chance(50);
		}
		
		/// <summary>
		/// Setting the same seed repeats the same sequence. Returning this allows chaining.
		/// </summary>
		public DeterministicRandom srand(uint rs)
		{
			randSeed=rs;
			return this;
		}
	}
}

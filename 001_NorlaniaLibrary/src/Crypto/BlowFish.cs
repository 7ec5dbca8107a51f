using System;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Norlania.Library.Crypto
{
	/// <summary>
	/// Blowfish (64-bit blocks, key of 4 to 56 bytes) in ECB mode, used to read strings that were
	/// encrypted by the legacy formats 0 and 1 of StringEncryption: the cipher text is written as
	/// hexadecimal digits and the plain text is padded with zero bytes to whole blocks.
	/// </summary>
	public class BlowFish
	{
		private const int _rounds = 16;
		private static readonly uint[] _piWords = ComputePiWords(18 + 4 * 256);

		private readonly uint[] _p = new uint[18];
		private readonly uint[][] _s = new uint[4][];

		public BlowFish(byte[] key)
		{
			if (key == null || key.Length == 0) { throw new ArgumentException("Blowfish needs a key.", nameof(key)); }

			Array.Copy(_piWords, _p, 18);
			for (int box = 0; box < 4; box++)
			{
				_s[box] = new uint[256];
				Array.Copy(_piWords, 18 + box * 256, _s[box], 0, 256);
			}

			int keyIndex = 0;
			for (int i = 0; i < 18; i++)
			{
				uint word = 0;
				for (int b = 0; b < 4; b++)
				{
					word = (word << 8) | key[keyIndex];
					keyIndex = (keyIndex + 1) % key.Length;
				}
				_p[i] ^= word;
			}

			uint left = 0, right = 0;
			for (int i = 0; i < 18; i += 2)
			{
				EncryptBlock(ref left, ref right);
				_p[i] = left;
				_p[i + 1] = right;
			}
			for (int box = 0; box < 4; box++)
			{
				for (int i = 0; i < 256; i += 2)
				{
					EncryptBlock(ref left, ref right);
					_s[box][i] = left;
					_s[box][i + 1] = right;
				}
			}
		}

		public string DecryptStringASCII(string hexCipherText)
		{
			return Encoding.ASCII.GetString(Decrypt(hexCipherText)).TrimEnd('\0');
		}

		public string DecryptStringUTF8(string hexCipherText)
		{
			return Encoding.UTF8.GetString(Decrypt(hexCipherText)).TrimEnd('\0');
		}

		private byte[] Decrypt(string hexCipherText)
		{
			byte[] data = Enumerable.Range(0, hexCipherText.Length / 2)
				.Select(i => Convert.ToByte(hexCipherText.Substring(i * 2, 2), 16))
				.ToArray();
			for (int offset = 0; offset + 8 <= data.Length; offset += 8)
			{
				uint left = ReadWord(data, offset);
				uint right = ReadWord(data, offset + 4);
				DecryptBlock(ref left, ref right);
				WriteWord(data, offset, left);
				WriteWord(data, offset + 4, right);
			}
			return data;
		}

		private uint F(uint x)
		{
			return ((_s[0][x >> 24] + _s[1][(x >> 16) & 0xff]) ^ _s[2][(x >> 8) & 0xff]) + _s[3][x & 0xff];
		}

		private void EncryptBlock(ref uint left, ref uint right)
		{
			for (int i = 0; i < _rounds; i++)
			{
				left ^= _p[i];
				right ^= F(left);
				uint swap = left; left = right; right = swap;
			}
			uint last = left; left = right; right = last;
			right ^= _p[_rounds];
			left ^= _p[_rounds + 1];
		}

		private void DecryptBlock(ref uint left, ref uint right)
		{
			for (int i = _rounds + 1; i > 1; i--)
			{
				left ^= _p[i];
				right ^= F(left);
				uint swap = left; left = right; right = swap;
			}
			uint last = left; left = right; right = last;
			right ^= _p[1];
			left ^= _p[0];
		}

		private static uint ReadWord(byte[] data, int offset)
		{
			return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteWord(byte[] data, int offset, uint word)
		{
			data[offset] = (byte)(word >> 24);
			data[offset + 1] = (byte)(word >> 16);
			data[offset + 2] = (byte)(word >> 8);
			data[offset + 3] = (byte)word;
		}

		/// <summary>
		/// Blowfish's initial P-array and S-boxes are the hexadecimal digits of the fraction of pi.
		/// They are computed here with Machin's formula, pi = 16 atan(1/5) - 4 atan(1/239), in
		/// fixed point with some guard bits.
		/// </summary>
		private static uint[] ComputePiWords(int count)
		{
			int bits = count * 32 + 64;
			BigInteger one = BigInteger.One << bits;
			BigInteger pi = 16 * ArcTanInverse(5, one) - 4 * ArcTanInverse(239, one);
			BigInteger fraction = pi - ((pi >> bits) << bits);
			BigInteger digits = fraction >> 64;
			uint[] words = new uint[count];
			for (int i = count - 1; i >= 0; i--)
			{
				words[i] = (uint)(digits & uint.MaxValue);
				digits >>= 32;
			}
			return words;
		}

		private static BigInteger ArcTanInverse(int x, BigInteger one)
		{
			BigInteger xSquared = x * x;
			BigInteger term = one / x;
			BigInteger sum = term;
			for (int n = 3, sign = -1; !term.IsZero; n += 2, sign = -sign)
			{
				term /= xSquared;
				sum += sign * (term / n);
			}
			return sum;
		}
	}
}

// Part of the Spire.PDF stand-in: a font resolver for PDFsharp 6 that asks fontconfig (libfontconfig, as
// System.Drawing under Mono does) for a family and style, so the PDF gets the very face file that the layout
// was measured with. A face that PDFsharp cannot embed (not TrueType, e.g. CFF OpenType) gives way to the
// TrueType face fontconfig finds closest; a missing bold or italic face is simulated.
using System;
using System.IO;
using System.Runtime.InteropServices;
using PdfSharp.Fonts;

namespace Spire.Pdf
{
	internal class SystemFontResolver : IFontResolver
	{
		private const string FontConfig = "libfontconfig.so.1";
		private const int WeightBold = 200;
		private static readonly object Lock = new object();

		/// <summary>Sets this resolver for PDFsharp unless one was set already.</summary>
		internal static void Register()
		{
			lock (Lock)
			{
				if (GlobalFontSettings.FontResolver == null)
				{
					GlobalFontSettings.FontResolver = new SystemFontResolver();
				}
			}
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			lock (Lock)
			{
				int weight, slant;
				string file = Match(familyName, isBold, isItalic, false, out weight, out slant);
				if (file != null && !IsTrueType(file))
				{
					file = Match(familyName, isBold, isItalic, true, out weight, out slant);
				}
				return file == null ? null : new FontResolverInfo(file, isBold && weight < WeightBold, isItalic && slant == 0);
			}
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(faceName);
		}

		/// <summary>The file of fontconfig's best match, with its weight and slant.</summary>
		private static string Match(string family, bool bold, bool italic, bool trueType, out int weight, out int slant)
		{
			weight = slant = 0;
			string name = (family ?? string.Empty).Replace("\\", "\\\\").Replace("-", "\\-").Replace(":", "\\:").Replace(",", "\\,")
				+ (bold ? ":bold" : string.Empty) + (italic ? ":italic" : string.Empty) + (trueType ? ":fontformat=TrueType" : string.Empty);
			IntPtr pattern = FcNameParse(name);
			if (pattern == IntPtr.Zero)
			{
				return null;
			}
			FcConfigSubstitute(IntPtr.Zero, pattern, 0);
			FcDefaultSubstitute(pattern);
			int result;
			IntPtr match = FcFontMatch(IntPtr.Zero, pattern, out result);
			FcPatternDestroy(pattern);
			if (match == IntPtr.Zero)
			{
				return null;
			}
			IntPtr file;
			string path = FcPatternGetString(match, "file", 0, out file) == 0 ? Marshal.PtrToStringAnsi(file) : null;
			FcPatternGetInteger(match, "weight", 0, out weight);
			FcPatternGetInteger(match, "slant", 0, out slant);
			FcPatternDestroy(match);
			return path;
		}

		private static bool IsTrueType(string file)
		{
			byte[] tag = new byte[4];
			using (FileStream stream = File.OpenRead(file))
			{
				stream.Read(tag, 0, 4);
			}
			uint version = (uint)(tag[0] << 24 | tag[1] << 16 | tag[2] << 8 | tag[3]);
			return version == 0x00010000 || version == 0x74727565; // 'true'
		}

		[DllImport(FontConfig)]
		private static extern IntPtr FcNameParse(string name);

		[DllImport(FontConfig)]
		private static extern bool FcConfigSubstitute(IntPtr config, IntPtr pattern, int kind);

		[DllImport(FontConfig)]
		private static extern void FcDefaultSubstitute(IntPtr pattern);

		[DllImport(FontConfig)]
		private static extern IntPtr FcFontMatch(IntPtr config, IntPtr pattern, out int result);

		[DllImport(FontConfig)]
		private static extern int FcPatternGetString(IntPtr pattern, string property, int index, out IntPtr value);

		[DllImport(FontConfig)]
		private static extern int FcPatternGetInteger(IntPtr pattern, string property, int index, out int value);

		[DllImport(FontConfig)]
		private static extern void FcPatternDestroy(IntPtr pattern);
	}
}

// Part of the Spire.PDF stand-in: a font resolver for PDFsharp 6 over the TrueType files installed
// on this machine (/usr/share/fonts and the like on Linux, the Fonts folder on Windows), reading
// each file's family and style from its 'name' table. A family that isn't installed gets a
// metric-compatible or similar one (Liberation, DejaVu); a missing bold or italic face is simulated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Fonts;

namespace Spire.Pdf
{
	internal class SystemFontResolver : IFontResolver
	{
		private static readonly object Lock = new object();

		private class Face
		{
			public string File;
			public string Family;
			public bool Bold;
			public bool Italic;
		}

		private static readonly string[][] Substitutes =
		{
			new[] { "arial", "helvetica", "calibri", "verdana", "tahoma", "segoe ui", "microsoft sans serif", "sans-serif", "sans serif" },
			new[] { "times new roman", "times", "georgia", "cambria", "garamond", "book antiqua", "serif" },
			new[] { "courier new", "courier", "consolas", "lucida console", "monospace" },
		};
		private static readonly string[][] SubstituteTargets =
		{
			new[] { "liberation sans", "dejavu sans", "freesans" },
			new[] { "liberation serif", "dejavu serif", "freeserif" },
			new[] { "liberation mono", "dejavu sans mono", "freemono" },
		};

		private readonly Dictionary<string, List<Face>> _families;

		private SystemFontResolver(Dictionary<string, List<Face>> families)
		{
			_families = families;
		}

		/// <summary>Sets this resolver for PDFsharp unless one was set already.</summary>
		internal static void Register()
		{
			lock (Lock)
			{
				if (GlobalFontSettings.FontResolver == null)
				{
					GlobalFontSettings.FontResolver = new SystemFontResolver(ScanFonts());
				}
			}
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			List<Face> faces = FindFamily(familyName);
			if (faces == null)
			{
				return null;
			}
			Face exact = faces.FirstOrDefault(f => f.Bold == isBold && f.Italic == isItalic);
			if (exact != null)
			{
				return new FontResolverInfo(exact.File);
			}
			Face regular = faces.FirstOrDefault(f => !f.Bold && !f.Italic)
				?? faces.FirstOrDefault(f => f.Bold == isBold)
				?? faces[0];
			return new FontResolverInfo(regular.File, isBold && !regular.Bold, isItalic && !regular.Italic);
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(faceName);
		}

		private List<Face> FindFamily(string familyName)
		{
			string name = (familyName ?? string.Empty).Trim().ToLowerInvariant();
			List<Face> faces;
			if (_families.TryGetValue(name, out faces))
			{
				return faces;
			}
			int group = Array.FindIndex(Substitutes, names => names.Contains(name));
			IEnumerable<string> targets = group >= 0
				? SubstituteTargets[group].Concat(SubstituteTargets[0])
				: SubstituteTargets[0].Concat(SubstituteTargets[1]);
			foreach (string target in targets)
			{
				if (_families.TryGetValue(target, out faces))
				{
					return faces;
				}
			}
			return _families.Values.FirstOrDefault();
		}

		private static Dictionary<string, List<Face>> ScanFonts()
		{
			List<string> folders = new List<string>
			{
				Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
				"/usr/share/fonts",
				"/usr/local/share/fonts",
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/fonts"),
			};
			Dictionary<string, List<Face>> families = new Dictionary<string, List<Face>>();
			foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)).Distinct())
			{
				foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories)
					.Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal))
				{
					Face face = ReadFace(file);
					if (face == null)
					{
						continue;
					}
					List<Face> faces;
					if (!families.TryGetValue(face.Family, out faces))
					{
						faces = new List<Face>();
						families.Add(face.Family, faces);
					}
					if (!faces.Any(f => f.Bold == face.Bold && f.Italic == face.Italic))
					{
						faces.Add(face);
					}
				}
			}
			return families;
		}

		/// <summary>Family and style from the font's 'name' table (IDs 1 and 2), or null for a file
		/// that isn't a plain TrueType font or whose style is no plain regular, bold or italic.</summary>
		private static Face ReadFace(string file)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
				{
					uint version = ReadUInt32(reader);
					if (version != 0x00010000 && version != 0x74727565) // 'true'
					{
						return null;
					}
					int numTables = ReadUInt16(reader);
					reader.BaseStream.Position = 12;
					long nameOffset = -1;
					for (int i = 0; i < numTables; i++)
					{
						uint tag = ReadUInt32(reader);
						ReadUInt32(reader);
						uint offset = ReadUInt32(reader);
						ReadUInt32(reader);
						if (tag == 0x6E616D65) // 'name'
						{
							nameOffset = offset;
						}
					}
					if (nameOffset < 0)
					{
						return null;
					}
					reader.BaseStream.Position = nameOffset;
					ReadUInt16(reader);
					int count = ReadUInt16(reader);
					int stringOffset = ReadUInt16(reader);
					string family = null, subfamily = null;
					int familyRank = -1, subfamilyRank = -1;
					for (int i = 0; i < count; i++)
					{
						reader.BaseStream.Position = nameOffset + 6 + i * 12;
						int platform = ReadUInt16(reader);
						int encoding = ReadUInt16(reader);
						int language = ReadUInt16(reader);
						int nameId = ReadUInt16(reader);
						int length = ReadUInt16(reader);
						int offset = ReadUInt16(reader);
						if (nameId != 1 && nameId != 2)
						{
							continue;
						}
						int rank;
						Encoding textEncoding;
						if (platform == 3 && (encoding == 1 || encoding == 0))
						{
							rank = language == 0x409 ? 3 : 2;
							textEncoding = Encoding.BigEndianUnicode;
						}
						else if (platform == 1 && encoding == 0)
						{
							rank = language == 0 ? 1 : 0;
							textEncoding = Encoding.GetEncoding("ISO-8859-1");
						}
						else
						{
							continue;
						}
						reader.BaseStream.Position = nameOffset + stringOffset + offset;
						string text = textEncoding.GetString(reader.ReadBytes(length));
						if (nameId == 1 && rank > familyRank)
						{
							family = text;
							familyRank = rank;
						}
						else if (nameId == 2 && rank > subfamilyRank)
						{
							subfamily = text;
							subfamilyRank = rank;
						}
					}
					if (string.IsNullOrEmpty(family))
					{
						return null;
					}
					string style = (subfamily ?? "Regular").ToLowerInvariant();
					bool bold = style.Contains("bold");
					bool italic = style.Contains("italic") || style.Contains("oblique");
					string rest = style.Replace("bold", "").Replace("italic", "").Replace("oblique", "").Replace(" ", "");
					if (rest != "" && rest != "regular" && rest != "book" && rest != "normal" && rest != "roman")
					{
						return null;
					}
					return new Face { File = file, Family = family.Trim().ToLowerInvariant(), Bold = bold, Italic = italic };
				}
			}
			catch (IOException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}

		private static uint ReadUInt32(BinaryReader reader)
		{
			byte[] b = reader.ReadBytes(4);
			if (b.Length < 4)
			{
				throw new EndOfStreamException();
			}
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		private static int ReadUInt16(BinaryReader reader)
		{
			byte[] b = reader.ReadBytes(2);
			if (b.Length < 2)
			{
				throw new EndOfStreamException();
			}
			return b[0] << 8 | b[1];
		}
	}
}

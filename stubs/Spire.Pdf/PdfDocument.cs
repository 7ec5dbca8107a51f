// Stand-in for Spire.PDF (not served): the document and page members that Norlania.Library's
// DocumentPdfGenerator calls, written from that caller and handing on to PDFsharp 6.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Spire.Pdf.Graphics;

namespace Spire.Pdf
{
	/// <summary>A new PDF document, or one loaded from a file whose pages can become templates.</summary>
	public class PdfDocument
	{
		private readonly PdfSharp.Pdf.PdfDocument _document;

		public PdfPageCollection Pages { get; }

		public PdfDocument()
		{
			SystemFontResolver.Register();
			_document = new PdfSharp.Pdf.PdfDocument();
			Pages = new PdfPageCollection(_document, null);
		}

		/// <summary>Loads an existing PDF file; its pages serve as templates (backgrounds).</summary>
		public PdfDocument(string filename)
		{
			SystemFontResolver.Register();
			_document = PdfReader.Open(filename, PdfDocumentOpenMode.Import);
			Pages = new PdfPageCollection(_document, Path.GetFullPath(filename));
		}

		public void SaveToFile(string filename)
		{
			// The content drawn on a page is written into it when its graphics are closed.
			foreach (PdfPageBase page in Pages)
			{
				page.Canvas.Close();
			}
			// PDFsharp leaves the Adler-32 checksum off its Flate streams; they get it before the file is written.
			MemoryStream written = new MemoryStream();
			_document.Save(written);
			PdfSharp.Pdf.PdfDocument complete = PdfReader.Open(written, PdfDocumentOpenMode.Modify);
			foreach (PdfObject item in complete.Internals.GetAllObjects())
			{
				PdfDictionary dictionary = item as PdfDictionary;
				if (dictionary != null && dictionary.Stream != null && dictionary.Elements.GetName("/Filter") == "/FlateDecode")
				{
					dictionary.Stream.Value = WithChecksum(dictionary.Stream.Value);
				}
			}
			complete.Save(filename);
		}

		/// <summary>The zlib stream with the Adler-32 checksum of its inflated data at its end, where it is missing.</summary>
		private static byte[] WithChecksum(byte[] zlib)
		{
			MemoryStream inflated = new MemoryStream();
			using (DeflateStream inflater = new DeflateStream(new MemoryStream(zlib, 2, zlib.Length - 2), CompressionMode.Decompress))
			{
				inflater.CopyTo(inflated);
			}
			uint a = 1, b = 0;
			foreach (byte x in inflated.ToArray())
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			byte[] checksum = { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a };
			return zlib.Skip(zlib.Length - 4).SequenceEqual(checksum) ? zlib : zlib.Concat(checksum).ToArray();
		}
	}

	public class PdfPageCollection : IEnumerable<PdfPageBase>
	{
		private readonly PdfSharp.Pdf.PdfDocument _document;
		private readonly string _sourceFile;
		private readonly List<PdfPageBase> _pages = new List<PdfPageBase>();

		internal PdfPageCollection(PdfSharp.Pdf.PdfDocument document, string sourceFile)
		{
			_document = document;
			_sourceFile = sourceFile;
			for (int i = 0; i < document.PageCount; i++)
			{
				_pages.Add(new PdfPageBase(document.Pages[i], sourceFile, i));
			}
		}

		public int Count
		{
			get { return _pages.Count; }
		}

		public PdfPageBase this[int index]
		{
			get { return _pages[index]; }
		}

		/// <summary>Adds a page of the given size in points; landscape swaps width and height.
		/// The margins move the canvas origin.</summary>
		public PdfPageBase Add(SizeF size, PdfMargins margins, PdfPageRotateAngle rotation, PdfPageOrientation orientation)
		{
			PdfSharp.Pdf.PdfPage page = _document.AddPage();
			bool landscape = orientation == PdfPageOrientation.Landscape;
			page.Width = XUnit.FromPoint(landscape ? size.Height : size.Width);
			page.Height = XUnit.FromPoint(landscape ? size.Width : size.Height);
			PdfPageBase result = new PdfPageBase(page, _sourceFile, _pages.Count);
			result.Canvas.TranslateOrigin(margins.Left, margins.Top);
			_pages.Add(result);
			return result;
		}

		public IEnumerator<PdfPageBase> GetEnumerator()
		{
			return _pages.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class PdfPageBase
	{
		private readonly PdfSharp.Pdf.PdfPage _page;
		private readonly string _sourceFile;
		private readonly int _index;
		private PdfCanvas _canvas;

		internal PdfPageBase(PdfSharp.Pdf.PdfPage page, string sourceFile, int index)
		{
			_page = page;
			_sourceFile = sourceFile;
			_index = index;
		}

		public PdfCanvas Canvas
		{
			get
			{
				if (_canvas == null)
				{
					_canvas = new PdfCanvas(_page);
				}
				return _canvas;
			}
		}

		/// <summary>The page as a form that can be drawn onto another document's pages.</summary>
		public PdfTemplate CreateTemplate()
		{
			if (_sourceFile == null)
			{
				throw new InvalidOperationException("Only pages of a PDF document loaded from a file can be made into a template.");
			}
			// Each template has a form of its own, because a form shows one page number at a time.
			XPdfForm form = XPdfForm.FromFile(_sourceFile);
			form.PageIndex = _index;
			return new PdfTemplate(form);
		}
	}

	public static class PdfPageSize
	{
		/// <summary>A4 in points (210 x 297 mm).</summary>
		public static readonly SizeF A4 = new SizeF(595f, 842f);
	}

	public enum PdfPageRotateAngle
	{
		RotateAngle0
	}

	public enum PdfPageOrientation
	{
		Portrait,
		Landscape
	}
}

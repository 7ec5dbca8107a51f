/*
 * Writes one or more printable documents into a single PDF file using Spire.Pdf. GeneratePdfFile
 * validates the settings and loads an optional background PDF as templates. It then creates one
 * PDF page per document page, draws the background, and prints each object through a
 * PdfCanvasPrintingFunctions wrapper with that document's styles. The templates and the document
 * under construction are instance state, so one instance builds one file at a time.
 */
using Spire.Pdf;
using Spire.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Norlania.Library.Printing
{
	public class DocumentPdfGenerator
	{
		private PdfDocument _newPdfDocument = null;
		private StyleDefinitions _styles = null;
		private PdfTemplate _templateFirstPage = null;
		private PdfTemplate _templateFollowingPages = null;
		private PdfTemplate _currentTemplate = null;

		public IEnumerable<PrintableDocument> Documents { get; set; }
		public string OutputFile { get; set; }
		public bool OverwriteOutputFile { get; set; }
		public bool Landscape { get; set; }

		/// <summary>
		/// Validation must run before the templates are loaded, because InitializePdfTemplates
		/// reads the first document's background and relies on the checks that it exists and is
		/// shared by all documents.
		/// </summary>
		public void GeneratePdfFile()
		{
			ThrowExceptionIfNotInValidState();
			InitializePdfTemplates();

			_newPdfDocument = new PdfDocument();
			foreach (PrintableDocument document in Documents)
			{
				AddDocumentToFile(document);
			}
			_newPdfDocument.SaveToFile(OutputFile);
			// Clearing the document marks the instance as idle again, and the busy check in
			// ThrowExceptionIfNotInValidState reads this field.
			_newPdfDocument = null;
		}

		private void AddDocumentToFile(PrintableDocument document)
		{
			_styles = document.Styles;
			foreach (PrintableDocument.PageStruct page in document.Pages)
			{
				AddPageToFile(page);
			}
		}
		private void AddPageToFile(PrintableDocument.PageStruct page)
		{
			PdfCanvas canvas = NewPdfPage().Canvas;
			DrawBackground(canvas);
			foreach (PrintableObject obj in page.Objects)
			{
				AddObjectToCanvas(canvas, obj);
			}
		}

		private void DrawBackground(PdfCanvas canvas)
		{
			// Without a background file, pages have nothing underneath their objects.
			if (_currentTemplate == null)
			{
				return;
			}

			// The switch happens once per generated file, so only the first page across all
			// documents gets the first-page background.
			canvas.DrawTemplate(_currentTemplate, PointF.Empty);
			_currentTemplate = _templateFollowingPages; // Pages after the first one use the following pages background.
		}
		private void AddObjectToCanvas(PdfCanvas canvas, PrintableObject obj)
		{
			// Saving and restoring around each object stops transforms or other state set by one
			// object from carrying over to the next.
			PdfGraphicsState state = canvas.Save();
			PdfCanvasPrintingFunctions functions = new PdfCanvasPrintingFunctions(canvas);
			obj.Print(functions, _styles);
			canvas.Restore(state);
		}

		private PdfPageBase NewPdfPage()
		{
			// Pages are always A4 with no margins, and Landscape only changes the orientation.
			SizeF pageSize = PdfPageSize.A4;
			PdfMargins margins = new PdfMargins(0);
			PdfPageRotateAngle rotateAngle = PdfPageRotateAngle.RotateAngle0;
			PdfPageOrientation orientation = Landscape ? PdfPageOrientation.Landscape : PdfPageOrientation.Portrait;

			return _newPdfDocument.Pages.Add(pageSize, margins, rotateAngle, orientation);

		}

		private void ThrowExceptionIfNotInValidState()
		{
			if (Documents == null)
			{
				throw new InvalidOperationException("DocumentPdfGenerator: Documents is not set.");
			}
			if (!Documents.Any())
			{
				throw new InvalidOperationException("DocumentPdfGenerator: Documents should contain at least one document.");
			}

			if (string.IsNullOrEmpty(OutputFile))
			{
				throw new InvalidOperationException("DocumentPdfGenerator: OutputFile is not set.");
			}
			if (!OverwriteOutputFile && File.Exists(OutputFile))
			{
				throw new InvalidOperationException("DocumentPdfGenerator: File OutputFile already exists. Delete file or set OverwriteOutputFile true.");
			}
			if (_newPdfDocument != null)
			{
				throw new InvalidOperationException("DocumentPdfGenerator: Busy generating a PDF file. Make a new instance or wait till finished.");
			}

			// Distinct treats null and an empty string as different values, so mixing them across
			// documents fails this check even though both mean no background.
			IEnumerable<string> pdfBackgroundFile = Documents
				.Select(doc => doc.PdfBackground)
				.Distinct();
			if (pdfBackgroundFile.Count() > 1)
			{
				throw new InvalidOperationException("DocumentPdfGenerator: All provided documents should contain same PDF background.");
			}

			string file = pdfBackgroundFile.FirstOrDefault();
			if (!string.IsNullOrEmpty(file) && !File.Exists(file))
			{
				throw new InvalidOperationException("DocumentPdfGenerator: Cannot find PDF background file '" + file + "'.");
			}
		}
		private void InitializePdfTemplates()
		{
			string pdfBackground = Documents.First().PdfBackground;
			if (string.IsNullOrEmpty(pdfBackground))
			{
				_templateFirstPage = null;
				_templateFollowingPages = null;
				_currentTemplate = null;
			}
			else
			{
				PdfDocument pdfTemplateDocument = new PdfDocument(pdfBackground);
				int nrOfPages = pdfTemplateDocument.Pages.Count;
				_templateFirstPage = pdfTemplateDocument.Pages[0].CreateTemplate();
				// A one-page background is reused for all following pages.
				_templateFollowingPages = nrOfPages > 1 ? pdfTemplateDocument.Pages[1].CreateTemplate() : _templateFirstPage;
				_currentTemplate = _templateFirstPage;
			}
		}
	}
}

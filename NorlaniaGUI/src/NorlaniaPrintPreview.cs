/*
 * A scrollable print preview. It renders DocumentList into page bitmaps through DocumentPrinter,
 * caches them in _imageList, and shows the current page in an auto-sizing PictureBox. Pages are
 * always rendered at MAX_RESOLUTION; zooming only scales the cached bitmap by _resolution /
 * MAX_RESOLUTION. Setting DocumentList or calling RefreshPreview drops the cache, and the next
 * SetPageImage or GotoPage renders it again. The PictureBox is created in OnCreateControl, so
 * SetPageImage does nothing before then. The mouse wheel scrolls the page, or zooms when Ctrl is
 * held.
 */
using System;

using Norlania.Library;
using Norlania.GUI;
using System.Windows.Forms;
using System.Drawing;
using Norlania.Library.Printing;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Norlania.GUI
{
	public class NorlaniaPrintPreview: IxmemexControl
	{
		/// <summary>
		/// All three resolution limits are computed in the constructor with DpiAwareX, and
		/// _resolution starts at the default.
		/// </summary>
		private readonly float DEFAULT_RESOLUTION;
        /// <summary>
        /// Each zoom step multiplies or divides _resolution by 1.25.
        /// </summary>
        private readonly float ZOOM_FACTOR = 1.25f;

        // sehr große Bilder (besser für Drucker, aber schlechtere Performance) und kleine Bilder (schneller, aber evtl schlechter für den Drucker)
        private readonly float MAX_RESOLUTION;
        private readonly float MIN_RESOLUTION;

		private PictureBox _picture;

        private IEnumerable<PrintableDocument> _documentList;
        private IList<BitmapInMemory> _imageList;

		private float _resolution;

		/// <summary>
		/// The page number is 1-based, and SetPageImage clamps it to the range 1 to the page count.
		/// </summary>
		int _currentPage = 1;

		public NorlaniaPrintPreview()
		{
			BackColor = Color.FromArgb(233, 233, 233);

            DEFAULT_RESOLUTION = DpiAwareX(100);
            MAX_RESOLUTION = DpiAwareX(160);
            MIN_RESOLUTION = DpiAwareX(30);

            _resolution = DEFAULT_RESOLUTION;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			_picture = new PictureBox();
			_picture.MouseEnter += new EventHandler(OnPictureMouseEnter);
            _picture.SizeMode = PictureBoxSizeMode.AutoSize;
            Controls.Add(_picture);
            AutoScroll = true;
		}

        public IEnumerable<PrintableDocument> DocumentList
        {
            get
            {
                return _documentList;
            }
            set
            {
                _documentList = value;
                DisposeImageCollection();
            }
        }

        private void DisposeImageCollection()
        {
            // Setting the list to null is what makes the next LoadImageList render the pages
            // again.
            if(_imageList != null)
            {
                _imageList.Clear();
                _imageList = null;
            }
        }

		/// <summary>
		/// call this when some DataSource changed so that the Preview is updated by reloading the bitmaps
		/// </summary>
		public void RefreshPreview()
        {
            DisposeImageCollection();
            SetPageImage();
		}

		private void SetPageImage()
		{
			if (_documentList == null)
				return;
			if (_picture == null)
				return;

			LoadImageList();

			// With no document list, no PictureBox or no pages, the displayed image stays as it
			// was.
			if (_imageList.Count == 0) // Keine Bilder ==> Abbruch
				return;
			
			// Clamps the page number when a new document list has fewer pages than the old one.
			if (_currentPage > _imageList.Count)
				_currentPage = _imageList.Count;

			if (_currentPage < 1)
				_currentPage = 1;

			_picture.Image = GetZoomedImage(_currentPage);
		}

		private void LoadImageList()
		{
			if (_imageList != null)
				return;

			// The message is connected to the printer as its ProgressMessenger before rendering
			// starts.
			OnTopProgressMessage message = new OnTopProgressMessage();
            var documentPrinter = new DocumentPrinter();
            documentPrinter.Documents = _documentList;
            message.ProgressMessenger = documentPrinter;

			// Rendering always uses MAX_RESOLUTION, whatever the zoom, so that zooming never needs
			// to render again.
			_imageList = documentPrinter.CreatePrintPreview(MAX_RESOLUTION);
		}

		public bool GotoNextPage()	
		{
			return GotoPage(_currentPage + 1);
		}

		public bool GotoLastPage()
        {
			return GotoPage(PageCount);
		}

		public bool GotoPreviousPage()
        {
			return GotoPage(_currentPage - 1);
		}

		public bool GotoFirstPage()
        {
			return GotoPage(1);
		}

		/// <summary>
		/// Loads the pages first if a document list is set and they are not loaded yet.
		/// </summary>
		public bool GotoPage(int pageNumber)
        {
			// The pages must load first so that PageCount is real; otherwise it is 0 and every
			// page number is rejected.
			if (_imageList == null && _documentList != null)
				LoadImageList();
			if (pageNumber > PageCount)
				return false;
			if (pageNumber < 1)
				return false;

			_currentPage = pageNumber;
			SetPageImage();

			// PageChanged is raised only on success, including when the requested page is already
			// the current one.
			if (PageChanged != null)
			{
				PageChanged(this, new EventArgs());
			}

			return true;
		}

		public bool HasNextPage()
        {
			if (_imageList == null)
				return false;
			return (_currentPage < _imageList.Count);
		}

		public bool HasPreviousPage()
        {
			if (_imageList == null)
				return false;
			return (_currentPage > 1);
		}

		public int CurrentPage
        {
			get
            {
				return _currentPage;
			}
		}

		public int PageCount
        {
			get
            {
				if (_imageList == null)
					return 0;
				return _imageList.Count;
			}
		}

        /// <summary>
        /// returns the ID of the document on the page
        /// </summary>
        public Guid CurrentSourceId => _imageList[_currentPage - 1].Id;

        /// <summary>
        /// resetet zoom. Muss refreshed werden, weil auch die Bilder resetet werden
        /// </summary>
        public void ZoomDefault()
		{
			// RefreshPreview renders every page again, so it is skipped when the zoom is already
			// at the default.
			if (_resolution == DEFAULT_RESOLUTION)
				return;

			_resolution = DEFAULT_RESOLUTION;
            RefreshPreview();
		}

		public bool ZoomIn()
		{
			// For example, at 96 DPI with a default of 100 and a maximum of 160, zooming in goes
			// 100, then 125, then 156.25; the next step, 195.3, is refused and the method returns
			// false.
			if (_resolution * ZOOM_FACTOR > MAX_RESOLUTION)
				return false;
			_resolution *= ZOOM_FACTOR;
			SetPageImage();
			return true;
		}

		public bool ZoomOut()
		{
			// For example, zooming out from 100 goes 80, 64, 51.2, 40.96 and 32.77; the next step,
			// 26.2, is below 30 and is refused.
			if (_resolution / ZOOM_FACTOR < MIN_RESOLUTION)
				return false;
			_resolution /= ZOOM_FACTOR;
			SetPageImage();
			return true;
		}

        /// <summary>
        /// Values outside the limits are rejected without any change; a valid value renders all
        /// pages again.
        /// </summary>
        public bool SetResolution(float value)
        {
            if (value < MIN_RESOLUTION || value > MAX_RESOLUTION)
                return false;

            _resolution = value;
            RefreshPreview();
            return true;
        }

        /// <summary>
        /// Reports whether another ZoomIn step would stay below MAX_RESOLUTION, for example to
        /// enable a button.
        /// </summary>
        public bool CanZoomIn()
		{
			return _resolution * ZOOM_FACTOR < MAX_RESOLUTION;
		}

		public bool CanZoomOut()
		{
			return _resolution / ZOOM_FACTOR > MIN_RESOLUTION;
		}

		/// <summary>
		/// Scales the cached page by _resolution / MAX_RESOLUTION; at the default 100 of 160, a
		/// page 1600 px wide is shown 1000 px wide. A new Bitmap is created on every call.
		/// </summary>
		private Image GetZoomedImage(int page)
		{
			Image image = _imageList[_currentPage - 1].GetBitmap();
			float factor = _resolution / MAX_RESOLUTION;
			Size newSize = new Size((int)(factor * image.Width), (int)(factor * image.Height));
			return new Bitmap(image, newSize);
		}

        public EventHandler PageChanged;

		protected override void OnMouseEnter(EventArgs e)
		{
			// Taking focus on hover lets wheel events reach this control; the picture's own
			// MouseEnter is forwarded here too.
			base.Select();
			base.OnMouseEnter(e);
		}

		private void OnPictureMouseEnter(object sender, EventArgs e)
		{
			OnMouseEnter(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// The comparison requires Ctrl to be the only modifier held; with Ctrl+Shift, the
			// wheel scrolls instead.
			if (ModifierKeys == Keys.Control)
			{
				if (e.Delta > 0)
				{
					ZoomIn();
				}
				else if (e.Delta < 0)
				{
					ZoomOut();
				}
				return;
			}

			int max = 0;
			// min is the negative offset that lines up the picture's bottom with the client area's
			// bottom; it is capped at 0 when the picture is shorter. For example, with a client
			// height of 500 and a picture of 1200, min is -700; a top of -650 plus a delta of -120
			// gives -770, which is clamped to -700.
			int min = ClientSize.Height - _picture.Height;
            if (min > max) min = max;

			int value = _picture.Top;
			value += e.Delta;

			if (value > max)
            {
				// Scrolling up past the top snaps the picture back to offset 0.
				value = 0;
			}
            else if (value < min)
            {
				value = min;
			}
			_picture.Top = value;
		}
	}
}

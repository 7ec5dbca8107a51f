/*
 * Keeps a bitmap as PNG bytes in memory, rewinds the stream and decodes a new Bitmap from those
 * bytes on each GetBitmap call.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Norlania.Library.Printing
{
	public class BitmapInMemory
	{
		public System.Guid Id { get; set; }

		private MemoryStream _memoryStream;
		
		public BitmapInMemory(Bitmap bitmap)
		{
			_memoryStream = new MemoryStream();
			bitmap.Save(_memoryStream, ImageFormat.Png);
		}
		public Bitmap GetBitmap()
		{
			_memoryStream.Seek(0, SeekOrigin.Begin);
			return new Bitmap(_memoryStream);
		}
	}
}

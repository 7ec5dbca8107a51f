namespace Norlania.Library.Converters
{
    public static class UnitConverter
    {
        /// <summary> Converts the specified inch to a pixel value. </summary>
        /// <param name="inch">The inch.</param>
        public static double FromInchToPixel(double inch)
        {
            // Uses a fixed 96 pixels per inch, the standard logical DPI, regardless of the actual
            // screen.
            return inch * 96d;
        }

        /// <summary> Converts the specified cm to a pixel value. </summary>
        /// <param name="cm">The cm.</param>
        public static double FromCmToPixel(double cm)
        {
            // 2.54 cm per inch, so 2.54 cm gives 96 pixels.
            return (FromInchToPixel(cm / 2.54));
        }
    }
}

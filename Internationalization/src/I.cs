namespace Internationalization
{
    /// <summary>
    /// Short names for Translator, used wherever the code shows Dutch text: I.T("tekst"),
    /// I.T("tekst {0}", arg), I.P("enkelvoud", "meervoud", aantal) and "tekst".T().
    /// </summary>
    public static class I
    {
        public static string T(this string dutch)
        {
            return Translator.Translate(dutch);
        }

        /// <summary>
        /// Under "using static Internationalization.I" a call T("tekst") binds here, without arguments:
        /// it is translated as "tekst".T() is, without formatting.
        /// </summary>
        public static string T(string dutch, params object[] args)
        {
            return args.Length == 0 ? Translator.Translate(dutch) : Translator.Translate(dutch, args);
        }

        public static string P(string single, string plural, object n)
        {
            return Translator.TranslatePlural(single, plural, n);
        }
    }
}

/*
 * Converts System.Drawing colors to and from hex text ("#AARRGGBB" or "#RRGGBB") and gives a color
 * a Dutch name by matching it to the nearest entry of a fixed table. The table is a static
 * dictionary from ARGB integer to name. InitializeColorDictionary fills it once, on first use,
 * from framework named colors and then from hex strings parsed by HexArgbToIntArgb. GetColorName
 * builds the table and asks FindNearestKnownColor for either an exact key or the key with the
 * smallest EuclideanDistance over red, green and blue. It then looks up that key's name. The table
 * is never reset, so all later lookups reuse it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Norlania.Library.DataTypes
{
    /// <summary>
    /// This class contains tools for handling colours.
    /// </summary>
    public static class ColorTools
    {
        #region Constants

        // Maps ARGB values to their color names.
        private static Dictionary<int, string> _colorNames;

        #endregion

        #region Public methods

        /// <summary>
        /// This changes the color to a text string. This is a long string like this: #FF00FF00.
        /// This string contains the alpha, red, green and blue as hexadecimal numbers.
        /// </summary>
        /// <param name="color">This contains the color that you like to convert.</param>
        /// <returns>This returns a "#FF00FF00" as string.</returns>
        public static string ColorToHexArgb(Color color)
        {
            // Each channel is written as two uppercase hex digits, padded with a leading zero, in
            // alpha, red, green, blue order. For example, alpha 255, red 0, green 255, blue 0
            // gives "#FF00FF00", and red 10 gives "0A" rather than "A". The result is therefore
            // always nine characters, and HexArgbToIntArgb can read it back unchanged.
            return "#" + color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// This changes a string like "#FF00FF00" to a color struct.
        /// </summary>
        /// <param name="argb">This contains the color that you like convert.</param>
        /// <returns>This returns a color struct</returns>
        public static Color HexArgbToColor(string argb)
        {
            // Parsing is left to HexArgbToIntArgb, so its rules apply here too: "#" and spaces are
            // dropped, six digits get an opaque alpha, and bad text throws from int.Parse. The
            // Color built from the int is not a named color even when its value equals one.
            // Parsing "#FFFF0000" gives the same ToArgb as Color.Red, but IsNamedColor is false.
            return Color.FromArgb(HexArgbToIntArgb(argb));
        }

        /// <summary>
        /// This changes a string like "#FF00FF00" to a color argb number.
        /// </summary>
        /// <param name="hex">This contains the color that you like convert.</param>
        /// <returns>This returns a int representation of the color.</returns>
        public static int HexArgbToIntArgb(string hex)
        {
            // With AllowHexSpecifier, int.Parse accepts only hex digits and no prefix, so the
            // leading "#" has to go before parsing. The helper is called with "#" as the start
            // text to drop.
            hex = StringTools.RemoveStart(hex, "#");
            // Spaces anywhere in the text are removed too, because the hex number style allows no
            // whitespace. "FF 00 FF 00" becomes "FF00FF00".
            hex = hex.Replace(" ", "");

            // Checks if alpha is included
            if (hex.Length == 6)
            {
                // Six digits mean RRGGBB only, so an opaque alpha of FF is put in front: "d53032"
                // becomes "FFd53032". Eight digits are kept as given. Any other length is parsed
                // unchanged, so "F00" gives 0x00000F00, whose alpha is zero.
                hex = "FF" + hex;
            }

            // Hex parsing reads the digits as the raw 32 bits, so any alpha of 80 or more yields a
            // negative int. "FFFF0000" gives -65536, the same value Color.Red.ToArgb() returns,
            // which is what lets parsed keys and framework keys land on the same table entry.
            // Empty text or non-hex characters throw FormatException. More than eight significant
            // digits throw OverflowException.
            return int.Parse(hex, NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// This changes the color to a text string. This is a short string like this: #00FF00.
        /// This string contains the red, green and blue as hexadecimal numbers.
        /// </summary>
        /// <param name="color">This contains the color that you like to convert.</param>
        /// <returns>This returns a "#00FF00" as string.</returns>
        public static string ColorToHexRgb(Color color)
        {
            // Alpha is left out, so a half-transparent red and an opaque red both give "#FF0000".
            // Reading this text back through HexArgbToIntArgb yields an opaque color with alpha
            // FF, not the original alpha.
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// This returns the name of the nearest know color from the list of known colors.
        /// </summary>
        /// <param name="argb">This changes to int ARGB to the name.</param>
        /// <returns>This changes to name of the nearest color.</returns>
        public static string GetColorName(int argb)
        {
            // The table must exist before the nearest search and the TryGetValue below read it. On
            // every call after the first, this returns at once.
            InitializeColorDictionary();

            // The nearest color is either the input itself, when its exact ARGB is a key, or a
            // color rebuilt from one of the keys. Example: 0xFFFF0001 is not a key. Its distance
            // to ff0000 is 1 and to fe0000 about 1.41, so pure red wins and "rood" comes back.
            var color = FindNearestKnownColor(Color.FromArgb(argb));
            // The lookup uses the full ARGB, alpha included. Every key carries alpha FF, because
            // the framework colors added are opaque and six-digit hex text gets FF prepended.
            if (_colorNames.TryGetValue(color.ToArgb(), out string colorName))
            {
                // Names are values, not keys, so several keys can return the same text; both
                // 006400 and 008000 give "donkergroen".
                return colorName;
            }

            // When no name is held for the key, the input's own value is returned as "#AARRGGBB"
            // text instead of a name.
            return ColorToHexArgb(Color.FromArgb(argb));
        }

        /// <summary>
        /// This returns the name of the nearest know color from the list of known colors.
        /// </summary>
        /// <param name="color">This changes the color to the nearest color name.</param>
        /// <returns>This changes to name of the nearest color found in the list.</returns>
        public static string GetColorName(Color color)
        {
            // ToArgb packs the channels into the same int the table keys use, so both overloads
            // share one lookup and return the same name for equal ARGB values. A named color such
            // as Color.Red gives its table name, not its framework name.
            return GetColorName(color.ToArgb());
        }


        /// <summary>
        /// Calculates the Euclidean distance between two RGB colors.
        /// </summary>
        /// <param name="color1">First color.</param>
        /// <param name="color2">Second color.</param>
        /// <returns>This returns the Euclidean distance between two colors.</returns>
        public static double EuclideanDistance(Color color1, Color color2)
        {
            // Channels are bytes, so each difference lies between -255 and 255. Squaring removes
            // the sign. Alpha is never compared.
            double redDiff = Math.Pow(color1.R - color2.R, 2);
            // Green is weighted the same as red and blue: this is plain distance in RGB space,
            // with no perceptual weighting.
            double greenDiff = Math.Pow(color1.G - color2.G, 2);
            double blueDiff = Math.Pow(color1.B - color2.B, 2);

            // The result ranges from 0 for equal RGB to about 441.67 for black against white, the
            // square root of 3 × 255². Example: pure red against black gives √(255²) = 255.
            return Math.Sqrt(redDiff + greenDiff + blueDiff);
        }

        #endregion


        #region Private methods

        /// <summary>
        /// This returns the nearest know color from the list of known colors.
        /// </summary>
        /// <param name="color">This changes the color to the closest known color.</param>
        /// <returns>This changes the return the nearest know color.</returns>
        private static Color FindNearestKnownColor(Color color)
        {
            // Called again because this method reads the table directly and must not depend on its
            // caller having built it.
            InitializeColorDictionary();

            // An exact ARGB match returns the input and skips the scan. Since all keys have alpha
            // FF, a color with any other alpha never matches here. It goes to the scan, where
            // alpha is ignored, so 0x80FF0000 ends at red with distance 0.
            if (_colorNames.ContainsKey(color.ToArgb()))
            {
                return color;
            }

            // Color.Empty would come back only if the table had no keys. After initialization it
            // has entries, so the loop below assigns a real key at least once.
            Color closestColor = Color.Empty;
            // Starting at double.MaxValue makes the first key's distance, at most about 441.67,
            // smaller in every case, so the first key seeds the search.
            double closestDistance = double.MaxValue;

            // Each key is rebuilt as a Color to read its channels. Every call without an exact
            // match scans all entries.
            foreach (Color namedColor in _colorNames.Keys.Select(argb => Color.FromArgb(argb)))
            {
                double distance = EuclideanDistance(namedColor, color);
                // Strict less-than keeps the earlier of two keys at equal distance, in the order
                // the dictionary enumerates them. A later key at the same distance does not
                // replace it.
                if (distance < closestDistance)
                {
                    // The color and its distance are kept together, so each next comparison is
                    // made against the best distance found so far.
                    closestColor = namedColor;
                    closestDistance = distance;
                }
            }

            // The color returned was rebuilt from a key, so its ToArgb finds an entry when
            // GetColorName calls TryGetValue.
            return closestColor;
        }

        
        /// <summary>
        /// Builds the shared name table on first use. Later calls see a non-null field and leave
        /// the table as it is.
        /// </summary>
        private static void InitializeColorDictionary()
        {
            // A non-null field means the table was already built, so no entry is added twice
            // across calls.
            if (_colorNames != null)
            {
                return;
            }
            
            // Keys are compared as plain ints, so two colors share an entry exactly when all four
            // channels match.
            _colorNames = new Dictionary<int, string>();

            // The first block uses Add with framework named colors. Add throws on a repeated key,
            // so each color here must have a distinct ARGB value. This block runs before the hex
            // block, so its keys already exist when the hex block runs.
            _colorNames.Add(Color.Red.ToArgb(), "rood");
            _colorNames.Add(Color.IndianRed.ToArgb(), "indisch rood");
            _colorNames.Add(Color.LightCoral.ToArgb(), "lichtkoraal");
            _colorNames.Add(Color.Salmon.ToArgb(), "zalm");
            _colorNames.Add(Color.DarkSalmon.ToArgb(), "donkerzalm");
            // Crimson is stored as "vermiljoen", and the same value, dc143c, comes back in the hex
            // block with that same name.
            _colorNames.Add(Color.Crimson.ToArgb(), "vermiljoen");
            _colorNames.Add(Color.Firebrick.ToArgb(), "vuursteen");
            _colorNames.Add(Color.DarkRed.ToArgb(), "donkerrood");
            // Pinks follow the reds. HotPink's value reappears as "ff69b4" further down under the
            // same name.
            _colorNames.Add(Color.Pink.ToArgb(), "roze");
            _colorNames.Add(Color.LightPink.ToArgb(), "lichtroze");
            _colorNames.Add(Color.HotPink.ToArgb(), "acaciaroze");
            _colorNames.Add(Color.DeepPink.ToArgb(), "dieproze");
            _colorNames.Add(Color.MediumVioletRed.ToArgb(), "middenvioletrood");
            // Yellows: Gold, FFD700, reappears as "ffd700" further down with the same name "goud".
            _colorNames.Add(Color.Yellow.ToArgb(), "geel");
            _colorNames.Add(Color.LightYellow.ToArgb(), "lichtgeel");
            _colorNames.Add(Color.Khaki.ToArgb(), "kaki");
            _colorNames.Add(Color.Gold.ToArgb(), "goud");
            _colorNames.Add(Color.DarkKhaki.ToArgb(), "donkerkaki");
            // Blues and cyans follow. The framework's Cyan and Aqua share one value; only Cyan is
            // added, since adding both would repeat a key and make Add throw.
            _colorNames.Add(Color.Blue.ToArgb(), "blauw");
            _colorNames.Add(Color.LightCyan.ToArgb(), "lichtcyaan");
            _colorNames.Add(Color.PaleTurquoise.ToArgb(), "lichtturquoise");
            _colorNames.Add(Color.Cyan.ToArgb(), "cyaan");
            _colorNames.Add(Color.Aquamarine.ToArgb(), "aquamarijn");
            _colorNames.Add(Color.Turquoise.ToArgb(), "turquoise");
            _colorNames.Add(Color.DarkTurquoise.ToArgb(), "donkerturquoise");
            _colorNames.Add(Color.LightSteelBlue.ToArgb(), "staalblauw");
            _colorNames.Add(Color.SteelBlue.ToArgb(), "donkerstaalblauw");
            _colorNames.Add(Color.LightBlue.ToArgb(), "lichtblauw");
            _colorNames.Add(Color.SkyBlue.ToArgb(), "hemelsblauw");
            _colorNames.Add(Color.LightSkyBlue.ToArgb(), "lichthemelsblauw");
            _colorNames.Add(Color.DeepSkyBlue.ToArgb(), "diephemelsblauw");
            _colorNames.Add(Color.CornflowerBlue.ToArgb(), "korenbloemblauw");
            _colorNames.Add(Color.RoyalBlue.ToArgb(), "koningsblauw");
            _colorNames.Add(Color.MediumBlue.ToArgb(), "middenblauw");
            _colorNames.Add(Color.DarkBlue.ToArgb(), "donkerblauw");
            _colorNames.Add(Color.Navy.ToArgb(), "marine");
            _colorNames.Add(Color.MidnightBlue.ToArgb(), "midnachtsblauw");
            // Oranges. Coral, Tomato and OrangeRed all reappear in the hex block under the same
            // names.
            _colorNames.Add(Color.Orange.ToArgb(), "oranje");
            _colorNames.Add(Color.LightSalmon.ToArgb(), "lichtzalm");
            _colorNames.Add(Color.DarkOrange.ToArgb(), "donkeroranje");
            _colorNames.Add(Color.Coral.ToArgb(), "koraal");
            _colorNames.Add(Color.Tomato.ToArgb(), "tomaat");
            _colorNames.Add(Color.OrangeRed.ToArgb(), "oranjerood");
            // Color.Green is the framework's 008000, not pure green, and is stored as
            // "donkergroen". Chartreuse, 7FFF00, is the entry stored as "groen". Pure 00FF00 (the
            // framework's Lime) appears only in the hex block.
            _colorNames.Add(Color.Green.ToArgb(), "donkergroen");
            _colorNames.Add(Color.GreenYellow.ToArgb(), "groengeel");
            _colorNames.Add(Color.Chartreuse.ToArgb(), "groen");
            _colorNames.Add(Color.LawnGreen.ToArgb(), "grasgroen");
            _colorNames.Add(Color.PaleGreen.ToArgb(), "bleekgroen");
            _colorNames.Add(Color.LightGreen.ToArgb(), "lichtgroen");
            _colorNames.Add(Color.MediumSpringGreen.ToArgb(), "midlentegroen");
            _colorNames.Add(Color.SpringGreen.ToArgb(), "lentegroen");
            _colorNames.Add(Color.SeaGreen.ToArgb(), "zeegroen");
            _colorNames.Add(Color.ForestGreen.ToArgb(), "bosgroen");
            _colorNames.Add(Color.Olive.ToArgb(), "olijfgroen");
            _colorNames.Add(Color.DarkOliveGreen.ToArgb(), "donkerolijfgroen");
            _colorNames.Add(Color.DarkSeaGreen.ToArgb(), "donkerzeegroen");
            _colorNames.Add(Color.LightSeaGreen.ToArgb(), "lichtzeegroen");
            _colorNames.Add(Color.DarkCyan.ToArgb(), "donkercyaan");
            // Purples and violets. The framework's Magenta and Fuchsia share one value; only
            // Magenta is added, so no key repeats.
            _colorNames.Add(Color.Purple.ToArgb(), "purper");
            _colorNames.Add(Color.Lavender.ToArgb(), "lavendel");
            _colorNames.Add(Color.Thistle.ToArgb(), "distel");
            _colorNames.Add(Color.Plum.ToArgb(), "pruim");
            _colorNames.Add(Color.Violet.ToArgb(), "violet");
            _colorNames.Add(Color.Magenta.ToArgb(), "magenta");
            _colorNames.Add(Color.Orchid.ToArgb(), "orchidee");
            _colorNames.Add(Color.BlueViolet.ToArgb(), "blauwviolet");
            _colorNames.Add(Color.DarkViolet.ToArgb(), "donkerviolet");
            _colorNames.Add(Color.DarkMagenta.ToArgb(), "donkermagenta");
            _colorNames.Add(Color.Indigo.ToArgb(), "indigo");
            // Browns. Maroon, 800000, is named "kastanjebruin" here and again in the hex block.
            _colorNames.Add(Color.Brown.ToArgb(), "bruin");
            _colorNames.Add(Color.Chocolate.ToArgb(), "chocoladebruin");
            _colorNames.Add(Color.Sienna.ToArgb(), "sienna");
            _colorNames.Add(Color.Maroon.ToArgb(), "kastanjebruin");
            // Whites and off-whites. Several differ from each other by only a few units per
            // channel, so near-white input can land on any of them.
            _colorNames.Add(Color.White.ToArgb(), "wit");
            _colorNames.Add(Color.Snow.ToArgb(), "sneeuwwit");
            _colorNames.Add(Color.Azure.ToArgb(), "azuur");
            _colorNames.Add(Color.WhiteSmoke.ToArgb(), "rookwit");
            _colorNames.Add(Color.SeaShell.ToArgb(), "schelp");
            _colorNames.Add(Color.Beige.ToArgb(), "beige");
            _colorNames.Add(Color.OldLace.ToArgb(), "kant");
            _colorNames.Add(Color.Ivory.ToArgb(), "ivoor");
            _colorNames.Add(Color.Linen.ToArgb(), "linnen");
            // LightGray, Silver, DarkGray and Gray are distinct values, D3D3D3, C0C0C0, A9A9A9 and
            // 808080. In the framework, DarkGray is lighter than Gray. The hex block lists all
            // four again.
            _colorNames.Add(Color.LightGray.ToArgb(), "lichtgrijs");
            _colorNames.Add(Color.Silver.ToArgb(), "zilver");
            _colorNames.Add(Color.DarkGray.ToArgb(), "donkergrijs");
            _colorNames.Add(Color.Gray.ToArgb(), "grijs");
            _colorNames.Add(Color.LightSlateGray.ToArgb(), "lichtleigrijs");
            _colorNames.Add(Color.SlateGray.ToArgb(), "leigrijs");
            _colorNames.Add(Color.DarkSlateGray.ToArgb(), "donkerleigrijs");
            // Black closes the framework block. Once Add has run for every line without throwing,
            // the table holds 90 entries.
            _colorNames.Add(Color.Black.ToArgb(), "zwart");

            // The hex block is ordered by name and written as six-digit RGB text, so each string
            // passes through HexArgbToIntArgb and gets alpha FF. That helper does not read the
            // table, so calling it during the build does not re-enter initialization. These
            // entries go through DictionaryTools.AddOrUpdate instead of Add because many of their
            // values already exist from the block above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d53032"), "aardbeirood");
            // ff69b4 is Color.HotPink's value, already added above under the same name, so this
            // call meets an existing key.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff69b4"), "acaciaroze");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b5b8b1"), "agaatgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("293133"), "antracietgrijs");
            // 7fffd4 is Color.Aquamarine's value, already present above with the same name
            // "aquamarijn".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7fffd4"), "aquamarijn");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("025669"), "azuurblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4e5754"), "bazaltgrijs");
            // f5f5dc is Color.Beige's value, already present above with the same name.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f5f5dc"), "beige");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("79553d"), "beigebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6d6552"), "beigegrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c1876b"), "beigerood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("686c5e"), "betongrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a5a5a5"), "blank");
            // 0000ff is Color.Blue's value. With alpha FF it is the same int the first block added
            // as "blauw".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("0000ff"), "blauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("474b4e"), "blauwgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1f3a3d"), "blauwgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6c4675"), "blauwlila");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8a2be2"), "blauwviolet");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("755c48"), "bleekbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("89ac76"), "bleekgroen");
            // 89ac76 and 98fb98 share the name "bleekgroen", which is allowed because names are
            // values. 98fb98 is Color.PaleGreen's value from the block above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("98fb98"), "bleekgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e63244"), "bleekrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("641c34"), "bordeauxpaars");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("228b22"), "bosgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d6ae01"), "bremgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffa420"), "briljant lichtoranje");
            // fe0000 differs from the ff0000 entry only in red, by 1, so input near pure red can
            // land on either, depending on which is closer.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fe0000"), "briljant lichtrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff2301"), "briljant oranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3e5f8a"), "briljantblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00bb2d"), "briljantgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f80000"), "briljantrood");
            // a52a2a is Color.Brown's value, named "bruin" in both blocks.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a52a2a"), "bruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("25221b"), "bruin olijfgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8a6642"), "bruinbeige");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("464531"), "bruingrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("39352a"), "bruingroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("781f19"), "bruinrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1b5583"), "capriblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7d8471"), "cementgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("45322e"), "chocoladebruin");
            // 45322e and d2691e both carry "chocoladebruin". d2691e is Color.Chocolate's value
            // from the block above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d2691e"), "chocoladebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2e3a23"), "chroom");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c7b446"), "citroengeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00ffff"), "cyaan");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f3a505"), "dahliageel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("31372b"), "dennegroen");
            // 00bfff is Color.DeepSkyBlue's value. Here the name has a space, "diep hemelsblauw";
            // above it is "diephemelsblauw". The text held afterwards is whatever
            // DictionaryTools.AddOrUpdate leaves for this key.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00bfff"), "diep hemelsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ec7c26"), "dieporanje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff1493"), "dieproze");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d8bfd8"), "distel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00008b"), "donkerblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("008b8b"), "donkercyaan");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a9a9a9"), "donkergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("006400"), "donkergroen");
            // 006400 and 008000 both map to "donkergroen". 008000 is Color.Green's value, so this
            // call meets the key added above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("008000"), "donkergroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("bdb76b"), "donkerkaki");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2f4f4f"), "donkerleigrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8b008b"), "donkermagenta");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("556b2f"), "donkerolijfgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff8c00"), "donkeroranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8b0000"), "donkerrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4682b4"), "donkerstaalblauw");
            // 00ced1 is Color.DarkTurquoise's value. The spelling here, "donkerturkoois", differs
            // from "donkerturquoise" above, so the stored text depends on what
            // DictionaryTools.AddOrUpdate does with an existing key.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00ced1"), "donkerturkoois");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("9400d3"), "donkerviolet");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e9967a"), "donkerzalm");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8fbc8f"), "donkerzeegroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("606e8c"), "duifblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("343b29"), "flessegroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c51d34"), "framboosrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("47402e"), "geel olijfgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8f8b66"), "geelgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("57a639"), "geelgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("0e294b"), "gentiaanblauw");
            // 0a0a0a is about 17.32 from pure black, the square root of 3 × 10², so very dark
            // input can name either "gitzwart" or "zwart".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("0a0a0a"), "gitzwart");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffd700"), "goud");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cda434"), "goudgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("474a51"), "grafietgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1c1c1c"), "grafietzwart");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2f353b"), "granietgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7cfc00"), "grasgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("35682d"), "grasgroen");
            // 808080 is Color.Gray's value, named "grijs" in both blocks.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("808080"), "grijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8f8f8f"), "grijs aluminiumkleurig");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3e3b32"), "grijs olijfgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("9e9764"), "grijsbeige");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("26252d"), "grijsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("403a3a"), "grijsbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e7ebda"), "grijswit");
            // 7fff00 is Color.Chartreuse's value. Both blocks store it as "groen".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7fff00"), "groen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1f3438"), "groenblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("adff2f"), "groengeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4d5645"), "groengrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("de4c8a"), "heidepaars");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("87ceeb"), "hemelsblauw");
            // 87ceeb (Color.SkyBlue) and 2271b3 share "hemelsblauw", so two quite different blues
            // return the same text.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2271b3"), "hemelsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a98307"), "honinggeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("434b4d"), "iJzergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4b0082"), "indigo");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cd5c5c"), "indisch rood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fffff0"), "ivoor");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e1cc4f"), "ivoorkleurig");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f0e68c"), "kaki");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6a5f31"), "kakigrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fdf5e6"), "kant");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a2231d"), "karmijnrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("633a34"), "kastanjebruin");
            // 633a34 and 800000 both map to "kastanjebruin". 800000 is Color.Maroon's value from
            // the block above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("800000"), "kastanjebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("9d9101"), "kerriegeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b8b799"), "kiezelgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1e213d"), "kobaltblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4169e1"), "koningsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f3da0b"), "koolzaadgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8e402a"), "koperbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff7f50"), "koraal");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b32821"), "koraalrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6495ed"), "korenbloemblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6c6960"), "kwartsgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e6e6fa"), "lavendel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("734222"), "leembruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("708090"), "leigrijs");
            // 708090 (Color.SlateGray) and 434750 share the name "leigrijs".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("434750"), "leigrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00ff7f"), "lentegroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e6d690"), "licht ivoorkleurig");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f75e25"), "licht roodoranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3b83bd"), "lichtblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("add8e6"), "lichtblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e0ffff"), "lichtcyaan");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffffe0"), "lichtgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d3d3d3"), "lichtgrijs");
            // d3d3d3 and d7d7d7 are both "lichtgrijs" and lie √(3 × 4²) ≈ 6.93 apart.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d7d7d7"), "lichtgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("84c3be"), "lichtgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("90ee90"), "lichtgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("87cefa"), "lichthemelsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f08080"), "lichtkoraal");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("778899"), "lichtleigrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffb6c1"), "lichtroze");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ea899a"), "lichtroze");
            // afeeee is Color.PaleTurquoise's value. It is spelled "lichtturkoois" here and
            // "lichtturquoise" above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("afeeee"), "lichtturkoois");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffa07a"), "lichtzalm");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("20b2aa"), "lichtzeegroen");
            // 00ff00 is the framework's Lime, which the first block does not add, so this key is
            // new here. It is stored as "limoen", not "groen".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00ff00"), "limoen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("32cd32"), "limoengroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("faf0e6"), "linnen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2d572c"), "loofgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4c2f27"), "mahoniebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e4a010"), "maisgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("000080"), "marine");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4c9141"), "meigroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f4a900"), "meloengeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("0000cd"), "middenblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c71585"), "middenvioletrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("00fa9a"), "midlentegroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("191970"), "midnachtsblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("20603d"), "mintgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("497e76"), "mintturquoise");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6c7059"), "mosgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2f4538"), "mosgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("646b63"), "muisgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("252850"), "nachtblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("dc9d00"), "narcissengeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("5b3a29"), "notebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1d334a"), "oceaanblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("955f20"), "okerbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("aea04b"), "okergeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6f4f28"), "olijfbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("999950"), "olijfgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7e7b52"), "olijfgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("808000"), "olijfgroen");
            // 808000 (Color.Olive) and 424632 share "olijfgroen", so a bright and a dark olive
            // return the same text.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("424632"), "olijfgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("332f2c"), "ombergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("015d52"), "opaalgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffa500"), "oranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a65e2e"), "oranjebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff4500"), "oranjerood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("da70d6"), "orchidee");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b32428"), "oriëntrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d36e70"), "oudroze");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("642424"), "oxyderood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2a6478"), "parelmoerblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("705335"), "parelmoergoud");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6a5d4d"), "parelmoergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("763c28"), "parelmoerkoper");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c35831"), "parelmoeroranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("eae6ca"), "parelwit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("5d9b9b"), "pastelblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("efa94a"), "pastelgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff7514"), "pasteloranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7fb5b5"), "pastelturquoise");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a18594"), "pastelviolet");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2c5545"), "pijnboomgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7f7679"), "platinagrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("dda0dd"), "pruim");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("800080"), "purper");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("75151e"), "purperrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4a192c"), "purperviolet");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("59351f"), "reebruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("587246"), "resedagroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6c7156"), "rietgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("9b111e"), "robijnrood");
            // ff0000 equals Color.Red.ToArgb() once alpha FF is prepended, so this meets the key
            // added above with the same name "rood".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff0000"), "rood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("592321"), "roodbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c93c20"), "roodoranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("922b3e"), "roodpaars");
            // f5f5f5 is Color.WhiteSmoke's value, named "rookwit" in both blocks.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f5f5f5"), "rookwit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffc0cb"), "roze");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1d1e33"), "saffierblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f5d033"), "saffraangeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fff5ee"), "schelp");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("382c1e"), "sepiabruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a0522d"), "sienna");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1e2460"), "signaalblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("6c3b2a"), "signaalbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e5be01"), "signaalgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("969992"), "signaalgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("317f43"), "signaalgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d84b20"), "signaaloranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a52019"), "signaalrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("924e7d"), "signaalviolet");
            // f4f4f4, f5f5f5 ("rookwit") and f6f6f6 ("verkeerswit") are each √3 ≈ 1.73 from their
            // neighbour, so near-white greys split finely among these names.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f4f4f4"), "signaalwit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("282828"), "signaalzwart");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("287233"), "smaragdgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fffafa"), "sneeuwwit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b0c4de"), "staalblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("231a24"), "staalblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8b8c7a"), "steengrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("7d7f7d"), "stofgrijs");
            // The three "telegrijs" entries are distinct keys and carry a number in their text,
            // which is returned as written.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("909090"), "telegrijs 1");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("82898f"), "telegrijs 2");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d0d0d0"), "telegrijs 4");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cf3476"), "telemagenta");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4e3b31"), "terrabruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ff6347"), "tomaat");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a12312"), "tomaatrood");
            // 40e0d0 is Color.Turquoise's value. It is spelled "turkoois" here and "turquoise"
            // above.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("40e0d0"), "turkoois");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3f888f"), "turkooisblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1e5945"), "turkooisgroen");
            // f0ffff is Color.Azure's value, named "azuur" above and "ultramarijn" here. Which
            // text ends up held depends on DictionaryTools.AddOrUpdate.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f0ffff"), "ultramarijn");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("20214f"), "ultramarijnblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3d642d"), "varengroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("9da1aa"), "venstergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("49678d"), "verblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("063971"), "verkeersblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fad201"), "verkeersgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4e5452"), "verkeersgrijs B");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("308446"), "verkeersgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f54021"), "verkeersoranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("a03472"), "verkeerspurper");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cc0605"), "verkeersrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f6f6f6"), "verkeerswit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("1e1e1e"), "verkeerszwart");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8d948d"), "verkeesgrijs A");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("dc143c"), "vermiljoen");
            // dc143c (Color.Crimson) and cb2821 both carry "vermiljoen".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cb2821"), "vermiljoen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ee82ee"), "violet");
            // b22222 is Color.Firebrick's value, named "vuursteen" above and "vuurvaste baksteen"
            // here.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("b22222"), "vuurvaste baksteen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("256d7b"), "waterblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("5e2129"), "wijnrood");
            // ffffff is Color.White's value, named "wit" in both blocks.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("ffffff"), "wit");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("bdecb6"), "witgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("fa8072"), "zalm");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("e55137"), "zalmoranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("d95030"), "zalmrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c6a664"), "zandgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("2e8b57"), "zeegroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("4c514a"), "zeildoekgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cac4b0"), "zijdegrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("c0c0c0"), "zilver");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("8a9597"), "zilvergrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f8f32b"), "zinkgeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f39f18"), "zonnegeel");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("f44611"), "zuiver oranje");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("008f39"), "zuivergroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("cb3234"), "zuiverrood");
            // 000000 is Color.Black's value. With alpha FF it meets the existing key and keeps the
            // name "zwart".
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("000000"), "zwart");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("18171c"), "zwartblauw");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("212121"), "zwartbruin");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("23282b"), "zwartgrijs");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("343e40"), "zwartgroen");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("412227"), "zwartrood");
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("3b3c36"), "zwart-olijfgroen");
            // This is the last entry. After it, the method returns and the table serves every
            // later GetColorName and FindNearestKnownColor call.
            DictionaryTools.AddOrUpdate(_colorNames, HexArgbToIntArgb("edff21"), "zwavelgeel");
        } 

        #endregion
    }
}

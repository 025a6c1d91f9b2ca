/*
 * Converts numbers to and from text with a chosen decimal separator, whatever the current culture
 * uses. Formatting first removes any occurrences of the chosen separator from the
 * culture-formatted text and then swaps in the chosen separator for the culture's one. Parsing
 * does the reverse: it removes the culture's separator from the input, turns the chosen one into
 * the culture's, and then parses with the current culture. CarlsonRW5 calls ParseDoubleSaDecSep
 * with "." for heights, elevations and HRMS.
 */
using System;
using System.Globalization;

namespace Apps.GNSSKonverter
{
    /// <summary>
    /// Pomoćne metode za parsiranje i formatiranje brojeva koje se koriste u aplikaciji.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class Misc
    {
        /// <summary>
        /// Under a culture using "," with "." requested, 1234.5f formats as "1234,5" and becomes
        /// "1234.5".
        /// </summary>
        public static string ToStringSaDecSep(float inBroj, string inDecSep)
        {
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return inBroj.ToString();
            else
                return inBroj.ToString().Replace(inDecSep, "").Replace(ciDecSep, inDecSep);
        }
        /// <summary>
        /// With format "N2" under a culture using "." for grouping and "," for decimals, "1.234,50"
        /// loses its dots and becomes "1234.50".
        /// </summary>
        public static string ToStringSaDecSep(float inBroj, string inFormat, string inDecSep)
        {
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return inBroj.ToString(inFormat);
            else
                return inBroj.ToString(inFormat).Replace(inDecSep, "").Replace(ciDecSep, inDecSep);
        }
        /// <summary>
        /// Parsira broj sa znakom za decimalni razmak.
        /// </summary>
        /// <param name="inBroj">Decimalni broj.</param>
        /// <param name="inDecSep">Decimalni znak</param>
        /// <returns>Broj.</returns>
        public static float ParseSingleSaDecSep(string inBroj, string inDecSep)
        {
            // Under a culture using ",", the input "1,234.5" with "." first loses its commas, then
            // becomes "1234,5", and parses to 1234.5. When the separators already match, the text
            // goes straight to float.Parse with the current culture.
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return float.Parse(inBroj);
            else
                return float.Parse(inBroj.Replace(ciDecSep, "").Replace(inDecSep, ciDecSep));
        }
        /// <summary>
        /// Parsira broj sa tockom u globalizacijskim postavkama.
        /// </summary>
        public static float ParseSingleSaTockom(string inBroj)
        {
            // Shorthand for input that uses a dot as the decimal separator.
            return ParseSingleSaDecSep(inBroj, ".");
        }
        /// <summary>
        /// Parsira broj sa zarezom u globalizacijskim postavkama.
        /// </summary>
        public static float ParseSingleSaZarezom(string inBroj)
        {
            // Shorthand for input that uses a comma as the decimal separator.
            return ParseSingleSaDecSep(inBroj, ",");
        }
        /// <summary>
        /// Double counterpart of the float overload, with the same separator swapping.
        /// </summary>
        public static string ToStringSaDecSep(double inBroj, string inDecSep)
        {
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return inBroj.ToString();
            else
                return inBroj.ToString().Replace(inDecSep, "").Replace(ciDecSep, inDecSep);
        }
        /// <summary>
        /// Double counterpart of the formatted float overload, so "N2" output is rewritten the same
        /// way.
        /// </summary>
        public static string ToStringSaDecSep(double inBroj, string inFormat, string inDecSep)
        {
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return inBroj.ToString(inFormat);
            else
                return inBroj.ToString(inFormat).Replace(inDecSep, "").Replace(ciDecSep, inDecSep);
        }
        /// <summary>
        /// Parsira broj sa znakom za decimalni razmak.
        /// </summary>
        /// <param name="inBroj">Decimalni broj.</param>
        /// <param name="inDecSep">Decimalni znak</param>
        /// <returns>Broj.</returns>
        public static double ParseDoubleSaDecSep(string inBroj, string inDecSep)
        {
            // Throws on null or unparsable input, and ParseRaw catches this only where it calls
            // the method inside its inner try blocks.
            string ciDecSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (ciDecSep == inDecSep)
                return double.Parse(inBroj);
            else
                return double.Parse(inBroj.Replace(ciDecSep, "").Replace(inDecSep, ciDecSep));
        }
    }
}

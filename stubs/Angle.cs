// Stand-in for DotSpatial.Positioning (no registry here serves it): only the Angle members that
// the RW5 reader calls, written from its callers.
using System;
using System.Globalization;

namespace DotSpatial.Positioning
{
    /// <summary>
    /// Kut u decimalnim stupnjevima.
    /// </summary>
    public struct Angle
    {
        private readonly double _decimalDegrees;

        private Angle(double inDecimalDegrees)
        {
            _decimalDegrees = inDecimalDegrees;
        }

        /// <summary>
        /// Kut u decimalnim stupnjevima.
        /// </summary>
        public double DecimalDegrees
        {
            get { return _decimalDegrees; }
        }

        /// <summary>
        /// Reads the RW5 form DDD.MMSSsss: whole degrees, two digits of minutes, then the seconds
        /// with the remaining digits as their decimals; a leading '-' negates the whole angle.
        /// Missing digits count as zeros. Null or malformed text throws.
        /// </summary>
        public static Angle FromSexagesimal(string inValue)
        {
            bool negativan = inValue.StartsWith("-");
            string[] dijelovi = inValue.Substring(negativan ? 1 : 0).Split('.');
            if (dijelovi.Length > 2)
                throw new FormatException("Neispravan kut: " + inValue);
            string decimale = (dijelovi.Length == 2 ? dijelovi[1] : "").PadRight(4, '0');
            double stupnjevi = Int32.Parse(dijelovi[0], NumberStyles.None, CultureInfo.InvariantCulture)
                + Int32.Parse(decimale.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture) / 60.0
                + Double.Parse(decimale.Substring(2).Insert(2, "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) / 3600.0;
            return new Angle(negativan ? -stupnjevi : stupnjevi);
        }
    }
}

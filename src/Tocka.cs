using System;

namespace Apps.GNSSKonverter
{
    /// <summary>
    /// Točka izmjerena GNSS uređajem.
    /// </summary>
    public class Tocka
    {
        public string ID { get; set; }
        public string Naziv { get; set; }
        public string Vrsta { get; set; }
        public string Stab { get; set; }
        public DotSpatial.Positioning.Angle Lat { get; set; }
        public DotSpatial.Positioning.Angle Lon { get; set; }
        /// <summary>
        /// Elipsoidna visina u metrima.
        /// </summary>
        public double Elv { get; set; }
        public double VisinaAntene { get; set; }
        public double HRMS { get; set; }
        public int BrojEpoha { get; set; }
        /// <summary>
        /// Početak mjerenja; polje, jer ga čitači predaju kao out parametar.
        /// </summary>
        public DateTime PocetakMjerenja;
    }
}

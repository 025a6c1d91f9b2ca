/*
 * Reads a Carlson RW5 text log line by line and turns each GPS record into a CarlsonTocka point.
 * The dash-prefixed note lines that follow a record fill in that point's start time, epoch count
 * and HRMS. ParseRaw keeps three pieces of running state: the current point, the rod antenna
 * height from the latest LS line, and a flag. The flag becomes true only on a FAST Survey or
 * SurvCE header line and is cleared by parse failures or incomplete timing. Each point is
 * finalised by Normaliziraj, either when the next GPS record starts or after the last line. The
 * class also supplies the licensing user, the public key and the About dialog.
 */
using System;
using System.Collections.Generic;

namespace Apps.GNSSKonverter
{
    /// <summary>
    /// Aplikacija kojom se uvezene Carlson RW5 datoteke pretvaraju u standardni format.
    /// </summary>
    public class CarlsonRW5 : Main
    {
        /// <summary>
        /// Cached licensing user; it is created on the first read of User and reused after that.
        /// </summary>
        Apps.LicensedApp.ApplicationUser _User;
        /// <summary>
        /// Sets up the window and points the raw-file dialog at RW5 files first, with plain text
        /// and all files as further filter entries.
        /// </summary>
        public CarlsonRW5()
            : base()
        {
            this.Icon = Properties.Resources.Icon;
            this.Name = this.ProductName;
            this.Text = this.ProductName;
            this._uiUnosRaw.DefaultExt = "rw5";
            this._uiUnosRaw.Filter = "SurvCE uređaj (*.rw5)|*.rw5|Tekst File (*.txt)|*.txt|Svi fajlovi (*.*)|*.*";
            this.EnableT7D = true;
        }

        /// <summary>
        /// Builds the ApplicationUser for this converter on first access only, so every later read
        /// returns the same instance.
        /// </summary>
        protected override Apps.LicensedApp.ApplicationUser User
        {
            get
            {
                if (_User == null)
                    _User = new LicensedApp.ApplicationUser(this, new LicensedApp.IAppInfo[] { new LicensedApp.AppInfo("Example Software", "GNSSKonverter.CarlsonRW5", "1.0.0.0") });
                return _User;
            }
        }
        
        /// <summary>
        /// Public key in .NET RSAKeyValue XML form, made of a modulus and an exponent.
        /// </summary>
        protected override string PublicLicenseKey
        {
            get
            {
                return "<RSAKeyValue>\r\n" +
                       "<Modulus>thPjaf/a1ePR2dLYVHUiq56SsTLEnm9fuqKE3zpd3B79TT0KBSYaQ3eZ9uXuodJwXftlGoVCcEfY3dk3F/bedjjnE+ryJC0CnVkOWdk7SBYu9FJyH8D+s/kdhuouQuqXrDm0tv6ileWZFj/vSI7G9EWUmXwg2OaqhjneMiiAw3k=</Modulus>\r\n" +
                       "<Exponent>AQAB</Exponent>\r\n" +
                       "</RSAKeyValue>";
            }
        }          

        /// <summary>
        /// Runs the base handler first and then shows this converter's own About window modally.
        /// </summary>
        protected override void ShowAboutDialog(object sender, EventArgs e)
        {
            base.ShowAboutDialog(sender, e);
            About about = new About();
            about.ShowDialog();
        }

        /// <summary>
        /// Vraća vrijednost RW5 elementa koji počinje zadanim prefiksom.
        /// </summary>
        /// <param name="inItems">Polje RW5 elemenata.</param>
        /// <param name="inPrefix">Prefiks koji se traži.</param>
        /// <returns>Null, ako prefiks nije pronađen. </returns>
        public string GetRW5Value(string[] inItems, string inPrefix)
        {
            // Returns the rest of the first item that starts with the prefix, so order decides
            // when several match. For example, {"PN12","LA45.1"} with "PN" gives "12". A shorter
            // prefix also matches longer keys, as "L" matches "LA".
            foreach (string s in inItems)
            {
                if(s.StartsWith(inPrefix))
                    return s.Remove(0, inPrefix.Length);
            }
            return null;
        }

        /// <summary>
        /// Čita uvezenu RW5 datoteku.
        /// </summary>
        /// <param name="inFile">Uvezena datoteka.</param>
        /// <param name="outOdbitakAntene">Visina antene koja se očitava iz RW5 datoteke.</param>
        /// <returns>Vraća listu točaka iz datoteke.</returns>
        public override List<Tocka> ParseRaw(System.IO.StreamReader inFile, out double outOdbitakAntene)
        {
            // Starts false, so a file with no recognised header line always ends with the warning.
            bool ispravnost_neupitna = false;
            outOdbitakAntene = 0;
            // Progress is measured in bytes of the underlying stream, from 0 to its length.
            Main.IJob progress = RegisterJob(0, (int)inFile.BaseStream.Length);
            List<Tocka> ret = new List<Tocka>();
            // Rod height from the most recent LS line; it applies to every later GPS record until
            // another LS line appears.
            double visinaAnteneNaStapu = 0;
            // Point that the note lines are written to; it is null before the first GPS line and
            // after a GPS line failed.
            CarlsonTocka t = null;
            string line;
            try
            {
                while ((line = inFile.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (String.IsNullOrEmpty(line))
                        continue;
                    progress.ProgressCurrent = (int)inFile.BaseStream.Position;
                    // The L1 field of an antenna type line sets the returned antenna offset, and a
                    // later such line overwrites it.
                    if (line.StartsWith("--Antenna Type"))
                    {
                        string[] items = line.Split(',');
                        string visinaAntene = GetRW5Value(items, "L1");
                        // Accepts the L1 value only when it ends in 'm' after a digit, e.g. "2.000m"
                        // gives 2.0. A value shorter than two characters leaves the offset at 0.
                        if (!String.IsNullOrEmpty(visinaAntene) && visinaAntene.Length >= 2 && visinaAntene[visinaAntene.Length - 1] == 'm' && Char.IsDigit(visinaAntene[visinaAntene.Length - 2]))
                        {
                            visinaAntene = visinaAntene.Substring(0, visinaAntene.Length - 1);
                            outOdbitakAntene = Misc.ParseDoubleSaDecSep(visinaAntene, ".");
                        }
                        continue;
                    }
                    if (line.StartsWith("--FAST Survey"))
                    {
                        ispravnost_neupitna = true;
                        continue;
                    }
                    if (line.StartsWith("--SurvCE") || line.StartsWith("--Stonex SurvCE"))
                    {
                        ispravnost_neupitna = true;
                        continue;
                    }
                    // Parses everything after the first "HR" as the rod height, so "LS,HR2.000"
                    // gives 2.0.
                    if (line.StartsWith("LS"))
                    {
                        visinaAnteneNaStapu = Misc.ParseDoubleSaDecSep(line.Remove(0, line.IndexOf("HR") + 2), ".");
                        continue;
                    }

                    // A GPS line first finalises the previous point and then starts a new one from
                    // its PN, LA, LN and EL fields.
                    if (line.StartsWith("GPS"))
                    {
                        try
                        {
                            string[] items = line.Split(',');
                            if (t != null && !t.Normaliziraj())
                                ispravnost_neupitna = false;
                            t = new CarlsonTocka();
                            t.ID = GetRW5Value(items, "PN");
                            // A coordinate parse failure only clears the flag, and the point is
                            // still added with whatever values were set.
                            try
                            {
                                t.Lat = DotSpatial.Positioning.Angle.FromSexagesimal(GetRW5Value(items, "LA"));
                                t.Lon = DotSpatial.Positioning.Angle.FromSexagesimal(GetRW5Value(items, "LN"));
                                // Stores elevation minus rod height, so EL 100.5 with HR 2.0 gives
                                // 98.5.
                                t.Elv = Misc.ParseDoubleSaDecSep(GetRW5Value(items, "EL"), ".") - visinaAnteneNaStapu;
                            }
                            catch
                            {
                                ispravnost_neupitna = false;
                            }
                            t.VisinaAntene = visinaAnteneNaStapu;
                            // The sixth field is passed on only when the line has at least six
                            // comma-separated fields.
                            if (items.Length >= 6)
                                ConvertToNazivVrstaStab(items[5], t);
                            ret.Add(t);
                        }
                        catch { t = null; }
                        continue;
                    }
                    if (t != null)
                    {
                        try
                        {
                            // A G0 line carries a full timestamp, read as UTC in one of two
                            // layouts, and is used as is with no epoch shift. The epoch count is
                            // raised to at least 1.
                            if (line.StartsWith("G0"))
                            {
                                string[] d = line.Split(',');
                                if (d.Length >= 2)
                                {
                                    // TryParseExact always writes its out argument, so a failed
                                    // attempt sets PocetakMjerenja to DateTime.MinValue.
                                    if (DateTime.TryParseExact(d[1], "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out t.PocetakMjerenja))
                                    {
                                        t.DatumJeUspjesnoParsiran = true;
                                        t.VrijemeUspjesnoParsirano = true;
                                        t.OduzmiBrojEpoha = false;
                                        if (t.BrojEpoha <= 0)
                                            t.BrojEpoha = 1;
                                    }
                                    else if (DateTime.TryParseExact(d[1], "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out t.PocetakMjerenja))
                                    {
                                        t.DatumJeUspjesnoParsiran = true;
                                        t.VrijemeUspjesnoParsirano = true;
                                        t.OduzmiBrojEpoha = false;
                                        if (t.BrojEpoha <= 0)
                                            t.BrojEpoha = 1;
                                    }
                                    continue;
                                }
                            }
                            // A date-only line is used only when no date has been found yet, so a
                            // G0 timestamp takes precedence. Substring(4) drops the "--DT" prefix.
                            if (line.StartsWith("--DT") && !t.DatumJeUspjesnoParsiran)
                            {
                                if (DateTime.TryParseExact(line.Substring(4), "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out t.PocetakMjerenja))
                                {
                                    t.DatumJeUspjesnoParsiran = true;
                                    // Clears the time flag so that a following --TM line can add
                                    // the time of day.
                                    t.VrijemeUspjesnoParsirano = false;
                                }
                                continue;
                            }
                            // Adds the time of day to the date from --DT, but only once. It also
                            // marks the start for the epoch shift in Normaliziraj.
                            if (line.StartsWith("--TM") && t.DatumJeUspjesnoParsiran && !t.VrijemeUspjesnoParsirano)
                            {
                                TimeSpan tm;
                                if (TimeSpan.TryParse(line.Substring(4), out tm))
                                {
                                    t.PocetakMjerenja = t.PocetakMjerenja.Add(tm);
                                    t.OduzmiBrojEpoha = true;
                                    t.VrijemeUspjesnoParsirano = true;
                                    if (t.BrojEpoha <= 0)
                                        t.BrojEpoha = 1;
                                }
                                continue;
                            }
                            // Takes the first token after the label as the epoch count, so
                            // "--Valid Readings: 5 of 5" gives 5.
                            if (line.StartsWith("--Valid Readings: "))
                            {
                                string[] strBrojEpoha = line.Substring("--Valid Readings: ".Length).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (strBrojEpoha.Length >= 1)
                                {
                                    int brEpoha;
                                    if (Int32.TryParse(strBrojEpoha[0], out brEpoha))
                                        t.BrojEpoha = brEpoha;
                                }
                                continue;
                            }
                            if (line.StartsWith("--") && line.IndexOf(" Valid Readings") > 0)
                            {
                                // Handles the form "--0012 Valid Readings" by stripping the dashes, giving
                                // 12; "--0000 Valid Readings" gives 0.
                                string strBrojEpoha = line.Substring(2, line.IndexOf(" Valid Readings") - 2);
                                int brEpoha;
                                if (Int32.TryParse(strBrojEpoha, out brEpoha))
                                    t.BrojEpoha = brEpoha;
                                continue;
                            }
                            if (line.StartsWith("--HRMS Avg: "))
                            {
                                string strHRMS = line.Substring("--HRMS Avg: ".Length);
                                // Keeps the text up to the first space, or all of it where there is
                                // none, e.g. "0.012 m" and "0.012" both give 0.012.
                                strHRMS = strHRMS.Split(' ')[0].Trim();
                                t.HRMS = Misc.ParseDoubleSaDecSep(strHRMS, ".");
                                continue;
                            }
                            // Splits on commas and reads the field that starts with "--HRMS:", so
                            // "--HRMS:0.010,..." gives 0.010.
                            if (line.StartsWith("--HRMS:"))
                            {
                                t.HRMS = Misc.ParseDoubleSaDecSep(GetRW5Value(line.Split(','), "--HRMS:"), ".");
                                continue;
                            }
                        }
                        catch
                        {
                            // A failing note line clears the flag, and the line is skipped without
                            // discarding the point.
                            ispravnost_neupitna = false;
                        }
                    }
                }
                // The last point has no following GPS line to trigger its normalisation, so it is
                // finalised here.
                if (t != null && !t.Normaliziraj())
                    ispravnost_neupitna = false;
            }
            finally
            {
                // Ends the progress job even when reading throws.
                progress.Dispose();
            }

            // The warning does not stop the conversion, and the parsed list is returned either
            // way.
            if (!ispravnost_neupitna)
                Utils.MessageBoxExLib.MessageForm.Show("Upozorenje", Utils.MessageBoxExLib.MessageBoxExIcon.Exclamation, "Provjeri ispravnost ulazne RW5 datoteke! Program će nastaviti sa radom.", System.Windows.Forms.MessageBoxButtons.OK);

            return ret;
        }
        /// <summary>
        /// Point that records how far its timing was parsed, so that Normaliziraj can decide
        /// whether the point is complete.
        /// </summary>
        public class CarlsonTocka : Tocka
        {
            public CarlsonTocka()
                : base()
            {
                this.OduzmiBrojEpoha = false;
                this.VrijemeUspjesnoParsirano = false;
                this.DatumJeUspjesnoParsiran = false;
            }
            public bool DatumJeUspjesnoParsiran { get; set; }
            public bool VrijemeUspjesnoParsirano { get; set; }
            public bool OduzmiBrojEpoha { get; set; }
            /// <summary>
            /// Returns false unless both date and time were found and the epoch count is not
            /// negative. When the time came from --TM, it moves the start back by BrojEpoha
            /// seconds, for example 12:00:10 with 10 epochs gives 12:00:00. It then clears
            /// OduzmiBrojEpoha so that a repeated call does not shift the time again.
            /// </summary>
            public bool Normaliziraj()
            {
                if (!DatumJeUspjesnoParsiran || !VrijemeUspjesnoParsirano || BrojEpoha < 0)
                    return false;
                if (OduzmiBrojEpoha && BrojEpoha > 0)
                {
                    PocetakMjerenja = PocetakMjerenja.AddSeconds(-BrojEpoha);
                    OduzmiBrojEpoha = false;
                }
                return true;
            }
        }
    }
}

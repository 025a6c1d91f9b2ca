/*
 * Provides the shared converter window. A derived form supplies ParseRaw, the licence objects and,
 * optionally, an about dialog. This class owns the buttons, both file dialogs, the hidden T7D
 * checkbox and the progress bar. A click on the convert button checks the licence and asks for an
 * input path and an output path. Pretvori then reads every point with ParseRaw, optionally moves
 * each point through T7D, and writes one semicolon-separated line per point after a header line
 * with the antenna offset. A parser reports progress by calling RegisterJob with its range and
 * disposing the returned job.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Utils.MessageBoxExLib;

namespace Apps.GNSSKonverter
{
    /// <summary>
    /// Zajednički prozor konvertera: čita uvezenu datoteku izvedenom klasom i zapisuje njene točke
    /// kao standardnu listu točaka.
    /// </summary>
    public abstract class Main : Form
    {
        /// <summary>
        /// Posao čiji napredak prikazuje traka napretka.
        /// </summary>
        public interface IJob : IDisposable
        {
            /// <summary>
            /// Setting this moves the shared progress bar, and a value outside the range given to
            /// RegisterJob makes ProgressBar throw ArgumentOutOfRangeException.
            /// </summary>
            int ProgressCurrent { set; }
        }

        /// <summary>
        /// Posao koji pomiče traku napretka; po završetku je vraća na minimum.
        /// </summary>
        private class Posao : IJob
        {
            private readonly ProgressBar _uiNapredak;

            public Posao(ProgressBar inNapredak)
            {
                _uiNapredak = inNapredak;
            }

            public int ProgressCurrent
            {
                set { _uiNapredak.Value = value; }
            }

            /// <summary>
            /// Runs at the end of a using block, so the bar returns to its start even when parsing
            /// throws.
            /// </summary>
            public void Dispose()
            {
                _uiNapredak.Value = _uiNapredak.Minimum;
            }
        }

        /// <summary>
        /// This dialog is protected, so derived classes can reach it, while the save dialog stays
        /// private and is fixed to .txt files.
        /// </summary>
        protected OpenFileDialog _uiUnosRaw = new OpenFileDialog();
        private SaveFileDialog _uiIzlaz = new SaveFileDialog();
        private CheckBox _uiT7D = new CheckBox();
        private ProgressBar _uiNapredak = new ProgressBar();
        /// <summary>
        /// This value only controls whether the checkbox is visible; Pretvori reads the checkbox's
        /// Checked state instead.
        /// </summary>
        private bool _enableT7D;

        protected Main()
        {
            this.ClientSize = new System.Drawing.Size(330, 80);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            _uiIzlaz.DefaultExt = "txt";
            _uiIzlaz.Filter = "Tekst File (*.txt)|*.txt";
            Button uiPretvori = new Button();
            uiPretvori.Text = "Pretvori...";
            uiPretvori.SetBounds(12, 12, 100, 25);
            uiPretvori.Click += new EventHandler(PretvoriClick);
            Button uiOProgramu = new Button();
            uiOProgramu.Text = "O programu";
            uiOProgramu.SetBounds(218, 12, 100, 25);
            uiOProgramu.Click += new EventHandler(ShowAboutDialog);
            _uiT7D.Text = "T7D";
            _uiT7D.SetBounds(125, 14, 80, 22);
            // The checkbox stays hidden until a derived class sets EnableT7D, and a hidden
            // checkbox stays unchecked, so conversions then skip T7D.
            _uiT7D.Visible = false;
            _uiNapredak.SetBounds(12, 48, 306, 20);
            this.Controls.AddRange(new Control[] { uiPretvori, _uiT7D, uiOProgramu, _uiNapredak });
        }

        /// <summary>
        /// Prikazuje ili skriva izbor T7D transformacije.
        /// </summary>
        public bool EnableT7D
        {
            get { return _enableT7D; }
            set
            {
                _enableT7D = value;
                _uiT7D.Visible = value;
            }
        }

        /// <summary>
        /// User and PublicLicenseKey are checked on every click of the convert button, before any
        /// file dialog opens.
        /// </summary>
        protected abstract Apps.LicensedApp.ApplicationUser User { get; }

        protected abstract string PublicLicenseKey { get; }

        /// <summary>
        /// Poziva se gumbom "O programu"; izvedena klasa prikazuje svoj prozor.
        /// </summary>
        protected virtual void ShowAboutDialog(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Postavlja traku napretka na raspon posla.
        /// </summary>
        protected IJob RegisterJob(int inMin, int inMax)
        {
            // Value is set last, once both bounds are in place, so inMin lies inside the new
            // range; the tests expect a parser to pass the input file's length in bytes as inMax.
            _uiNapredak.Minimum = inMin;
            _uiNapredak.Maximum = inMax;
            _uiNapredak.Value = inMin;
            // Every job returned here drives the same single progress bar.
            return new Posao(_uiNapredak);
        }

        /// <summary>
        /// Čita uvezenu datoteku.
        /// </summary>
        public abstract List<Tocka> ParseRaw(StreamReader inFile, out double outOdbitakAntene);

        /// <summary>
        /// Iz opisa točke, npr. "--MEDJA GR KAMEN", uzima prve tri riječi kao naziv, vrstu i stabilizaciju.
        /// </summary>
        protected void ConvertToNazivVrstaStab(string inOpis, Tocka t)
        {
            // TrimStart removes all leading '-' characters, and RemoveEmptyEntries collapses runs
            // of spaces. For example, "--DT2" gives Naziv "DT2" with empty Vrsta and Stab. Words
            // past the third are dropped, and text made only of dashes leaves all three empty.
            string[] rijeci = inOpis.TrimStart('-').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            t.Naziv = rijeci.Length > 0 ? rijeci[0] : "";
            t.Vrsta = rijeci.Length > 1 ? rijeci[1] : "";
            t.Stab = rijeci.Length > 2 ? rijeci[2] : "";
        }

        private void PretvoriClick(object sender, EventArgs e)
        {
            if (!User.IsLicensed(PublicLicenseKey))
            {
                MessageForm.Show("Greška", MessageBoxExIcon.Error, "Program nije licenciran.", MessageBoxButtons.OK);
                return;
            }
            // The || short-circuits, so cancelling the open dialog never shows the save dialog,
            // and cancelling either one returns without converting.
            if (_uiUnosRaw.ShowDialog(this) != DialogResult.OK || _uiIzlaz.ShowDialog(this) != DialogResult.OK)
                return;
            int broj = Pretvori(_uiUnosRaw.FileName, _uiIzlaz.FileName, _uiT7D.Checked);
            MessageForm.Show(this.ProductName, MessageBoxExIcon.Information, "Zapisano točaka: " + broj, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Pretvara uvezenu datoteku u standardnu listu točaka.
        /// </summary>
        /// <param name="inUlaz">Uvezena datoteka.</param>
        /// <param name="inIzlaz">Datoteka u koju se zapisuju točke.</param>
        /// <param name="inT7D">Prebacuje li se točke T7D transformacijom u HDKS.</param>
        /// <returns>Broj zapisanih točaka.</returns>
        public int Pretvori(string inUlaz, string inIzlaz, bool inT7D)
        {
            double odbitakAntene;
            List<Tocka> tocke;
            // The whole input is parsed and its reader closed before the output is opened;
            // StreamWriter then truncates any existing output file.
            using (StreamReader ulaz = new StreamReader(inUlaz))
                tocke = ParseRaw(ulaz, out odbitakAntene);
            using (StreamWriter izlaz = new StreamWriter(inIzlaz))
            {
                // The header line always comes first, so the file has one line more than the
                // returned count. With "." passed, Misc.ToStringSaDecSep writes a point even under
                // hr-HR, as the tests check.
                izlaz.WriteLine("Odbitak antene: " + Misc.ToStringSaDecSep(odbitakAntene, "0.000", "."));
                foreach (Tocka t in tocke)
                {
                    // These are local copies in degrees and metres, so T7D never changes the Tocka
                    // itself.
                    double lat = t.Lat.DecimalDegrees, lon = t.Lon.DecimalDegrees, elv = t.Elv;
                    if (inT7D)
                        T7D(lat, lon, elv, out lat, out lon, out elv);
                    // Columns are: ID, Naziv, Vrsta, Stab, latitude and longitude to nine
                    // decimals, elevation, antenna height, start time in invariant form, epoch
                    // count, and HRMS. For example, test point 101 begins
                    // "101;MEDJA;GR;KAMEN;45.387002452;15.974770389;123.300;2.000".
                    izlaz.WriteLine(String.Join(";", t.ID, t.Naziv, t.Vrsta, t.Stab,
                        Misc.ToStringSaDecSep(lat, "0.000000000", "."), Misc.ToStringSaDecSep(lon, "0.000000000", "."),
                        Misc.ToStringSaDecSep(elv, "0.000", "."), Misc.ToStringSaDecSep(t.VisinaAntene, "0.000", "."),
                        t.PocetakMjerenja.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), t.BrojEpoha,
                        Misc.ToStringSaDecSep(t.HRMS, "0.000", ".")));
                }
            }
            return tocke.Count;
        }

        /// <summary>
        /// These are the semi-major axes in metres and the flattenings of GRS80 and Bessel 1841,
        /// followed by the seven Helmert parameters: translations in metres, a scale factor, and
        /// rotations in arc seconds.
        /// </summary>
        const double GRS80_A = 6378137.0, GRS80_F = 1 / 298.257222101;
        const double BESSEL_A = 6377397.155, BESSEL_F = 1 / 299.1528128;
        const double T7D_TX = 550.499, T7D_TY = 164.116, T7D_TZ = 475.142, T7D_M = 0.99999445824;
        const double T7D_RX = 5.80967, T7D_RY = 2.07902, T7D_RZ = -11.62386;

        /// <summary>
        /// T7D: HTRS96 (GRS80) u HDKS (Bessel 1841). Objavljeni parametri HDKS → HTRS96
        /// (position vector) primijenjeni obrnuto: X_HDKS = Rᵀ · (X − T) / m.
        /// </summary>
        public static void T7D(double inLat, double inLon, double inElv, out double outLat, out double outLon, out double outElv)
        {
            // Forward step: GRS80 geodetic coordinates become geocentric X, Y and Z, with n as the
            // prime-vertical radius; the translation is then subtracted and the scale divided out.
            double e2 = GRS80_F * (2 - GRS80_F);
            double fi = inLat * Math.PI / 180, la = inLon * Math.PI / 180;
            double n = GRS80_A / Math.Sqrt(1 - e2 * Math.Sin(fi) * Math.Sin(fi));
            double x = ((n + inElv) * Math.Cos(fi) * Math.Cos(la) - T7D_TX) / T7D_M;
            double y = ((n + inElv) * Math.Cos(fi) * Math.Sin(la) - T7D_TY) / T7D_M;
            double z = ((n * (1 - e2) + inElv) * Math.Sin(fi) - T7D_TZ) / T7D_M;
            // Converts arc seconds to radians, then applies the small-angle rotation transposed,
            // with signs opposite to the position-vector matrix.
            double s = Math.PI / 180 / 3600, rx = T7D_RX * s, ry = T7D_RY * s, rz = T7D_RZ * s;
            double xb = x + rz * y - ry * z, yb = -rz * x + y + rx * z, zb = ry * x - rx * y + z;

            e2 = BESSEL_F * (2 - BESSEL_F);
            double p = Math.Sqrt(xb * xb + yb * yb);
            // The starting latitude assumes h = 0. Each pass then recomputes n and h from the
            // latest latitude until the latitude changes by at most 1e-14 rad. A do loop always
            // runs at least once, so h is set before it is read.
            fi = Math.Atan2(zb, p * (1 - e2));
            double h = 0, prije;
            do
            {
                prije = fi;
                n = BESSEL_A / Math.Sqrt(1 - e2 * Math.Sin(fi) * Math.Sin(fi));
                h = p / Math.Cos(fi) - n;
                fi = Math.Atan2(zb, p * (1 - e2 * n / (n + h)));
            }
            while (Math.Abs(fi - prije) > 1e-14);
            // With the test file, 45.387002452°, 15.974770389° and 123.300 m come out as about
            // 45.387190736°, 15.979641248° and 123.187 m.
            outLat = fi * 180 / Math.PI;
            outLon = Math.Atan2(yb, xb) * 180 / Math.PI;
            outElv = h;
        }
    }
}

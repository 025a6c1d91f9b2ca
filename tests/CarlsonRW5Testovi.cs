/*
 * Exercises the RW5 converter form end to end. Sample RW5 text is written to a temporary file and
 * converted through Pretvori under the hr-HR culture. The tests then check the written lines, the
 * returned count, the progress bar and any modal dialogs. A timer closes modal forms as they open,
 * so clicks and warnings do not block. Further tests cover T7D results within tolerance, a missing
 * version line, unusual optional lines, the refused licence, the about dialog and Misc's
 * decimal-sign helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Apps.GNSSKonverter.Testovi
{
    public class CarlsonRW5Testovi
    {
        /// <summary>
        /// Holds two points in two styles. Point 101 takes its epochs and HRMS from summary comment
        /// lines, and point 102 takes them from separate count and HRMS lines. Each LS line sets
        /// the antenna height written for the points after it, as the expected output shows.
        /// </summary>
        const string Primjer =
            "JB,NMPROBA,DT05-04-2026,TM09:55:00\n" +
            "--SurvCE Version 6.09\n" +
            "--Antenna Type: [PROBNA ANTENA],RA0.0785m,SHMP0.0547m,L10.0701m,L20.0629m,--L1/L2\n" +
            "LS,HR2.0000\n" +
            "GPS,PN101,LA45.231320882856,LN15.582917340000,EL125.3000,--MEDJA GR KAMEN\n" +
            "--GS,PN101,N 5026000.0000,E 484000.0000,EL80.0000,--MEDJA GR KAMEN\n" +
            "G0,05/04/2026 10:00:00,Base ID read at rover: 1\n" +
            "--Valid Readings: 30 of 30\n" +
            "--HRMS Avg: 0.0116 SD: 0.0006 Min: 0.0109 Max: 0.0123\n" +
            "LS,HR1.5000\n" +
            "GPS,PN102,LA45.180000000000,LN16.000000000000,EL130.0000,--DT2\n" +
            "--0012 Valid Readings\n" +
            "--HRMS:0.015,VRMS:0.020\n" +
            "--DT05-04-2026\n" +
            "--TM10:30:12\n";

        /// <summary>
        /// Runs inAkcija while a timer closes every modal dialog that opens inside it; returns each
        /// dialog's caption followed by the texts of its controls.
        /// </summary>
        static List<string> ZatvoriDijaloge(Action inAkcija)
        {
            List<string> dijalozi = new List<string>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                // Forms timer ticks run on this thread's message loop, which a modal dialog keeps
                // pumping, so the handler fires while inAkcija is blocked in the dialog.
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    // ToList copies OpenForms first, because Close removes forms from it during
                    // the loop. Only modal forms are recorded, each as its caption, ": ", and then
                    // its controls' texts joined by spaces.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList().Where(f => f.Modal))
                    {
                        dijalozi.Add(f.Text + ": " + String.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                        f.Close();
                    }
                };
                timer.Start();
                // If inAkcija opens no modal form, it returns before any message loop runs a tick,
                // and the list stays empty.
                inAkcija();
            }
            return dijalozi;
        }

        /// <summary>
        /// Converts inRW5 with a new CarlsonRW5 under a comma culture; returns the written lines.
        /// </summary>
        static string[] Pretvori(string inRW5, bool inT7D, out List<string> outDijalozi)
        {
            // hr-HR uses a comma as its decimal sign, so getting "." in the output shows that the
            // writer ignores the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("hr-HR");
            string ulaz = Path.GetTempFileName(), izlaz = Path.GetTempFileName();
            File.WriteAllText(ulaz, inRW5);
            using (CarlsonRW5 forma = new CarlsonRW5())
            {
                int broj = 0;
                outDijalozi = ZatvoriDijaloge(() => broj = forma.Pretvori(ulaz, izlaz, inT7D));
                string[] retci = File.ReadAllLines(izlaz);
                // One header line comes before the points.
                Assert.Equal(retci.Length - 1, broj);
                ProgressBar napredak = forma.Controls.OfType<ProgressBar>().Single();
                // The parser is expected to register the input's byte length as the progress
                // range, and disposing its job resets the bar.
                Assert.Equal(new FileInfo(ulaz).Length, napredak.Maximum);
                Assert.Equal(napredak.Minimum, napredak.Value);
                return retci;
            }
        }

        static List<string> Klikni(string inGumb)
        {
            using (CarlsonRW5 forma = new CarlsonRW5())
            {
                // PerformClick does nothing on a button that cannot be selected, so the form must
                // be shown first.
                forma.Show();
                Button gumb = forma.Controls.OfType<Button>().Single(b => b.Text == inGumb);
                return ZatvoriDijaloge(gumb.PerformClick);
            }
        }

        [Fact]
        public void PretvoriZapisujePrimjer()
        {
            List<string> dijalozi;
            Assert.Equal(new[]
            {
                "Odbitak antene: 0.070",
                "101;MEDJA;GR;KAMEN;45.387002452;15.974770389;123.300;2.000;2026-05-04 10:00:00;30;0.012",
                "102;DT2;;;45.300000000;16.000000000;128.500;1.500;2026-05-04 10:30:00;12;0.015"
            }, Pretvori(Primjer, false, out dijalozi));
            Assert.Empty(dijalozi);
        }

        [Fact]
        public void PretvoriT7DPrebacujeUHDKS()
        {
            List<string> dijalozi;
            string[] retci = Pretvori(Primjer, true, out dijalozi);
            // Expected HDKS latitude and longitude in degrees and elevation in metres; columns 4
            // to 6 must match within 1e-8° and 1e-3 m.
            double[][] ocekivano = { new[] { 45.387190736, 15.979641248, 123.187 }, new[] { 45.300177401, 16.004869032, 128.373 } };
            for (int i = 0; i < 2; i++)
            {
                string[] stupci = retci[i + 1].Split(';');
                for (int j = 0; j < 3; j++)
                    Assert.InRange(Double.Parse(stupci[4 + j], CultureInfo.InvariantCulture), ocekivano[i][j] - (j < 2 ? 1e-8 : 1e-3), ocekivano[i][j] + (j < 2 ? 1e-8 : 1e-3));
            }
            // T7D changes only the coordinates; antenna height, time, epochs and HRMS stay the
            // same as without it.
            Assert.EndsWith(";2.000;2026-05-04 10:00:00;30;0.012", retci[1]);
        }

        [Fact]
        public void UpitnaDatotekaUpozoravaAliZapisujeTocke()
        {
            List<string> dijalozi;
            // Without the version line, the test expects exactly one warning dialog, yet still the
            // header and both points.
            string[] retci = Pretvori(Primjer.Replace("--SurvCE Version 6.09\n", ""), false, out dijalozi);
            Assert.Equal(3, retci.Length);
            Assert.StartsWith("Upozorenje", Assert.Single(dijalozi));
        }

        [Fact]
        public void NeobicniRetciNeRusePretvorbu()
        {
            // L1 of one character, HRMS Avg with nothing after the value, and an all-zero count.
            List<string> dijalozi;
            string[] retci = Pretvori(
                "--SurvCE Version 6.09\n" +
                "--Antenna Type: [PROBNA ANTENA],RA0.0785m,L1m,L20.0629m\n" +
                "GPS,PN1,LA45.2313,LN15.5829,EL125.3000,--MEDJA\n" +
                "G0,05/04/2026 10:00:00,Base ID read at rover: 1\n" +
                "--0000 Valid Readings\n" +
                "--HRMS Avg: 0.012\n", false, out dijalozi);
            Assert.Equal("Odbitak antene: 0.000", retci[0]);
            Assert.EndsWith(";0;0.012", retci[1]);
            Assert.Empty(dijalozi);
        }

        [Fact]
        public void PretvoriBezLicenceOdbija()
        {
            // IsLicensed returns false here, so the click ends at the licence error dialog.
            Assert.StartsWith("Greška", Assert.Single(Klikni("Pretvori...")));
        }

        [Fact]
        public void OProgramuPrikazujeAbout()
        {
            string about = Assert.Single(Klikni("O programu"));
            // Checks the product name and version lines that About builds.
            Assert.Contains("GNSSKonverter.CarlsonRW5\r\nVerzija 1.0.0.0\r\nExample Software", about);
        }

        [Fact]
        public void MiscKoristiZadaniDecimalniZnak()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("hr-HR");
            // Under hr-HR, with "." as the decimal sign, the comma is read as a group separator,
            // so "1,234.5" gives 1234.5.
            Assert.Equal(1234.5, Misc.ParseDoubleSaDecSep("1,234.5", "."));
            Assert.Equal(0.25f, Misc.ParseSingleSaTockom("0.25"));
            Assert.Equal(0.25f, Misc.ParseSingleSaZarezom("0,25"));
            Assert.Equal("1.500", Misc.ToStringSaDecSep(1.5, "0.000", "."));
            Assert.Equal("1.5", Misc.ToStringSaDecSep(1.5f, "."));
        }
    }
}

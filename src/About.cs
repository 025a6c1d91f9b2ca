/*
 * Builds a fixed-size dialog that shows the product name, the version and the assembly's company
 * on three lines, with an OK button that closes it.
 */
using System.Windows.Forms;

namespace Apps.GNSSKonverter
{
    /// <summary>
    /// Prozor s podacima o programu.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            this.Text = "O programu";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ClientSize = new System.Drawing.Size(300, 130);
            Label uiPodaci = new Label();
            // The company is read from the assembly itself: Mono's Control.CompanyName does not.
            uiPodaci.Text = this.ProductName + "\r\nVerzija " + this.ProductVersion + "\r\n"
                + ((System.Reflection.AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(typeof(About).Assembly, typeof(System.Reflection.AssemblyCompanyAttribute))).Company;
            uiPodaci.SetBounds(12, 12, 276, 70);
            Button uiOK = new Button();
            uiOK.Text = "OK";
            // Because this button is also the AcceptButton, pressing Enter or clicking it closes
            // the dialog and returns OK when the dialog is shown modally.
            uiOK.DialogResult = DialogResult.OK;
            uiOK.SetBounds(213, 95, 75, 23);
            this.AcceptButton = uiOK;
            this.Controls.Add(uiPodaci);
            this.Controls.Add(uiOK);
        }
    }
}

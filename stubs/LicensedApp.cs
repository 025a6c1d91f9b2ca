// Stand-in for the maker's licence library Apps.LicensedApp: only the members that the program
// calls. It stands in for the licence service and so always refuses; nothing makes it say yes.
using System.Windows.Forms;

namespace Apps.LicensedApp
{
    /// <summary>
    /// Podaci o aplikaciji koja se licencira.
    /// </summary>
    public interface IAppInfo
    {
    }

    /// <summary>
    /// Tvrtka, proizvod i verzija aplikacije koja se licencira.
    /// </summary>
    public class AppInfo : IAppInfo
    {
        public AppInfo(string inCompany, string inProduct, string inVersion)
        {
            // The stand-in refuses every licence, so it keeps nothing of the application.
        }
    }

    /// <summary>
    /// Korisnik licencirane aplikacije.
    /// </summary>
    public class ApplicationUser
    {
        public ApplicationUser(IWin32Window inOwner, IAppInfo[] inApps)
        {
        }

        /// <summary>
        /// Always false: the stand-in for the licence service refuses every key.
        /// </summary>
        public bool IsLicensed(string inPublicKey)
        {
            return false;
        }
    }
}

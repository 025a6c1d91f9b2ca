namespace Apps.GNSSKonverter.Properties
{
    /// <summary>
    /// Resursi ugrađeni u aplikaciju.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Ikona aplikacije, iz ugrađene datoteke Properties\Icon.ico.
        /// </summary>
        internal static System.Drawing.Icon Icon
        {
            get
            {
                return new System.Drawing.Icon(typeof(Resources).Assembly.GetManifestResourceStream("Apps.GNSSKonverter.Properties.Icon.ico"));
            }
        }
    }
}

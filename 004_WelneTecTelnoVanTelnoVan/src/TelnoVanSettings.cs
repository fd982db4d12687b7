namespace WelneTec.TelnoVan.TelnoVan
{
    /// <summary>
    /// The class TelnoVanSettings is used for defining a path to abstract interfaces. 
    /// </summary>
    class TelnoVanSettings
    {
        /// <summary>
        /// A getter to the directory containing abstract interfaces.
        /// </summary>
        public static string AbstractInterfacesDirectoryRoot
        {
            get

            {
                // A relative path, resolved against the working directory.
                return @"./Applications/abstractInterfaces/";
            }
        }
    }
}

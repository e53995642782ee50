namespace MeltaTix
{
    /// <summary>
    /// The version check's reply, as JavaScriptSerializer reads it.
    /// </summary>
    class AppStatus
    {
        public string status;
        public AppVersion current_version;
    }

    /// <summary>
    /// The newest version and the link to its installer.
    /// </summary>
    class AppVersion
    {
        public string version;
        public string url;
    }
}

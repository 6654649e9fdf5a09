namespace LANBEREX.IDM.Mobile
{
    /// <summary>
    /// Keys of the app configuration that several services read.
    /// </summary>
    public static class BDConstants
    {
        public const string AppConfigOptionsCaldaraOptionsKey = "appconfiguration-caldara-options";
    }
}

namespace DealOrNoDeal
{
    static class ApplicationConfiguration
    {
        /// <summary>
        /// Must run before any form is created.
        /// </summary>
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            // This has to be set before the first window appears.
            Application.SetCompatibleTextRenderingDefault(false);
#if NET
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
        }
    }
}

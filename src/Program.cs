/*
 * Applies application settings, then runs MainForm until it closes.
 */
namespace DealOrNoDeal
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ApplicationConfiguration.Initialize();
            Application.Run(new MainForm());
        }
    }
}

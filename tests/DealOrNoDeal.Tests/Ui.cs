using System.Reflection;
using System.Runtime.ExceptionServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DealOrNoDeal.Tests
{
    /// <summary>
    /// Runs MainForms as Program does, one after another on a single UI thread, and answers their dialogs.
    /// </summary>
    internal static class Ui
    {
        // Settings go to a temporary folder, never to the user's own file.
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "dealornodeal-tests-" + Guid.NewGuid().ToString("N"));
        public static string ConfigPath => Path.Combine(ConfigDir, "dealornodealConfig.json");

        static Ui()
        {
            Directory.CreateDirectory(ConfigDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigDir);
        }

        /// <summary>
        /// Shows a new MainForm and runs the script once it is shown. Every dialog that opens is
        /// kept in the returned list and answered: a question by <paramref name="yes"/> from its
        /// message (No when absent), any other dialog by its one button. The form is closed after
        /// the script unless <paramref name="untilExit"/>, where the game must end it by itself.
        /// </summary>
        public static List<Form> Play(Func<MainForm, Task> script, Func<string, bool>? yes = null, bool untilExit = false)
        {
            var dialogs = new List<Form>();
            Exception? error = null;
            var done = new ManualResetEventSlim();
            Games.Add(() =>
            {
                var form = new MainForm();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form dlg in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible && f.Modal && !dialogs.Contains(f)).ToList())
                    {
                        dialogs.Add(dlg);
                        var buttons = dlg.Controls.OfType<Button>().ToList();
                        var answer = yes != null && yes(Message(dlg)) ? DialogResult.Yes : DialogResult.No;
                        (buttons.Count == 1 ? buttons[0] : buttons.First(b => b.DialogResult == answer)).PerformClick();
                    }
                };
                timer.Start();
                form.Shown += async (s, e) =>
                {
                    try { await script(form); }
                    catch (Exception ex) { error = ex; }
                    if ((!untilExit || error != null) && !form.IsDisposed) form.Close();
                };
                Application.Run(form);
                timer.Dispose();
                done.Set();
            });
            if (!done.Wait(30000))
                throw new TimeoutException("The game did not end.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return dialogs;
        }

        // Under Mono an await in a form resumes only on the first UI thread, so all games run on it.
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Games = StartUiThread();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            var games = new System.Collections.Concurrent.BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                ApplicationConfiguration.Initialize();
                foreach (var game in games.GetConsumingEnumerable()) game();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return games;
        }

        public static string Message(Form dlg) => dlg.Controls.OfType<Label>().First().Text;

        /// <summary>The box buttons by number, read from their places; kept after the game ends.</summary>
        public static Dictionary<int, Button> Boxes(MainForm form) =>
            form.Controls.OfType<Panel>().Single().Controls.OfType<Button>().ToDictionary(b => b.Location.Y / 65 * 4 + b.Location.X / 115 + 1);

        public static Label Title(MainForm form) => form.Controls.OfType<Label>().Single(l => l.Location.Y == 45);

        public static CheckBox Sound(MainForm form) => form.Controls.OfType<CheckBox>().Single();

        public static T Field<T>(MainForm form, string name) =>
            (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;

        /// <summary>An amount as the game writes it: groups of thousands split by a space from 10 000 on.</summary>
        public static string Money(int amount) => amount.ToString(amount >= 10000 ? "#,0" : "0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", " ");

        /// <summary>The amount that an opened box shows, e.g. "0.10" or "100 000".</summary>
        public static double Amount(string text) => double.Parse(text.Replace(" ", ""), System.Globalization.CultureInfo.InvariantCulture);
    }
}

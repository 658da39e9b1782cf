/*
 * Checks what the main form keeps between runs and what it shows. It covers the position and the
 * sound switch, which are written to a JSON file on close and read back at the next start, and the
 * defaults that hold when that file is missing, broken or has no place. It also covers the About
 * dialog reached from the menu, the embedded icon, and which sound file is chosen for each opened
 * amount. Start runs a fresh form only to capture its position and sound state.
 */
namespace DealOrNoDeal.Tests
{
    public class WindowTests
    {
        private static (Point Place, bool Sound) Start()
        {
            (Point, bool) seen = default;
            Ui.Play(form =>
            {
                seen = (form.Location, Ui.Sound(form).Checked);
                return Task.CompletedTask;
            });
            return seen;
        }

        [Fact]
        public void ClosingKeepsThePlaceAndTheSoundForTheNextStart()
        {
            Ui.Play(form =>
            {
                form.Location = new Point(40, 60);
                Ui.Sound(form).Checked = false;
                return Task.CompletedTask;
            });
            // The file holds exactly the location's x and y and the sound flag, in that key order.
            Assert.Equal("{\"x\":40,\"y\":60,\"sound\":false}", File.ReadAllText(Ui.ConfigPath));
            // A second start restores both values.
            Assert.Equal((new Point(40, 60), false), Start());
        }

        [Fact]
        public void ABrokenFileOrOneWithoutAPlaceKeepsTheDefaults()
        {
            // Without a file the window keeps its default place and the sound is on.
            File.Delete(Ui.ConfigPath);
            var centred = Start();
            Assert.True(centred.Sound);
            // Text that is not JSON changes neither value; a file giving only y counts as no
            // place, and its missing sound key leaves the sound on.
            foreach (var text in new[] { "not json", "{\"y\":20}" })
            {
                File.WriteAllText(Ui.ConfigPath, text);
                Assert.Equal(centred, Start());
            }
        }

        [Fact]
        public void TheMenuOpensTheAboutDialogWithTheIconAndTheName()
        {
            Icon? icon = null;
            var dialogs = Ui.Play(form =>
            {
                icon = form.Icon;
                // The first dropdown entry of the first menu item opens the About dialog.
                var info = (ToolStripMenuItem)form.Controls.OfType<MenuStrip>().Single().Items[0];
                info.DropDownItems[0].PerformClick();
                return Task.CompletedTask;
            });
            var about = Assert.IsType<AboutForm>(Assert.Single(dialogs));
            Assert.Same(icon, about.Icon);
            Assert.StartsWith("СДЕЛКА ИЛИ НЕ!", Ui.Message(about));
            // The dialog is no longer visible once the run has ended.
            Assert.False(about.Visible);
        }

        [Fact]
        public void TheWindowCarriesTheEmbeddedIcon()
        {
            Ui.Play(form =>
            {
                using (var stream = typeof(MainForm).Assembly.GetManifestResourceStream("DealOrNoDeal.icon.ico"))
                using (Bitmap embedded = new Icon(stream).ToBitmap(), shown = form.Icon.ToBitmap())
                {
                    Assert.Equal(embedded.Size, shown.Size);
                    // Two Icon objects are not compared by content, so both are turned into
                    // bitmaps and compared pixel by pixel.
                    for (int x = 0; x < shown.Width; x++)
                        for (int y = 0; y < shown.Height; y++)
                            Assert.Equal(embedded.GetPixel(x, y), shown.GetPixel(x, y));
                }
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void TheSoundSwitchPlaysTheFileOfEachCase()
        {
            Ui.Play(form =>
            {
                var player = Ui.Field<System.Media.SoundPlayer>(form, "soundPlayer");
                var amounts = Ui.Field<Dictionary<int, double>>(form, "boxes");
                var boxes = Ui.Boxes(form);
                Ui.Sound(form).Checked = true;
                boxes[1].PerformClick();
                Assert.True(File.Exists(player.SoundLocation));
                Assert.Equal("click.wav", Path.GetFileName(player.SoundLocation));
                // Each case sets a range of amounts: up to 750, 1000 to 25000, and above 25000.
                // The amount list jumps from 750 to 1000, so every amount falls in exactly one
                // range.
                var cases = new (string File, Func<double, bool> Holds)[] { ("happy.wav", v => v <= 750), ("mid.wav", v => v >= 1000 && v <= 25000), ("sad.wav", v => v > 25000) };
                foreach (var c in cases)
                {
                    // Each case opens the first closed box other than the own one whose amount is
                    // in range. Three openings stay below the six before a call, so no click is
                    // swallowed by the banker.
                    boxes[amounts.First(kv => kv.Key != 1 && boxes[kv.Key].Enabled && c.Holds(kv.Value)).Key].PerformClick();
                    Assert.Equal(c.File, Path.GetFileName(player.SoundLocation));
                }

                Ui.Sound(form).Checked = false;
                // The location is cleared first, so an unchanged empty value shows that no sound
                // was set while the switch was off.
                player.SoundLocation = "";
                boxes[amounts.First(kv => boxes[kv.Key].Enabled).Key].PerformClick();
                Assert.Equal("", player.SoundLocation);
                return Task.CompletedTask;
            });
        }
    }
}

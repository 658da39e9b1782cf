/*
 * Runs a 24-box deal-or-no-deal style game in one Windows form. The constructor builds the
 * controls, shuffles the 24 amounts into boxes numbered 1 to 24, then restores the window position
 * and sound setting from a JSON file in the user's application data folder. Box clicks go to
 * ClickBox. After the counts listed in offersAt, the title asks for a click, and HandleGlobalClick
 * turns that click into BankerOffer. Game state lives in shared fields, and a box button's Enabled
 * flag doubles as its "still closed" marker for the offer average and the swap choice.
 */
using System.Reflection;

namespace DealOrNoDeal
{
    public class MainForm : Form
    {
        // --- ДАННИ И КОНФИГУРАЦИЯ ---
        private List<double> allValues = new List<double> { 0.1, 1, 5, 10, 20, 50, 100, 200, 300, 400, 500, 750, 1000, 2500, 5000, 7500, 10000, 12500, 15000, 20000, 25000, 50000, 75000, 100000 };
        /// <summary>
        /// Maps box number 1..24 to its hidden amount. SetupGame fills it.
        /// </summary>
        private Dictionary<int, double> boxes = new Dictionary<int, double>();
        /// <summary>
        /// Keyed by amount, which works because no amount appears twice in allValues; ClickBox
        /// greys out the label of each opened amount.
        /// </summary>
        private Dictionary<double, Label> valueLabels = new Dictionary<double, Label>();
        private Dictionary<int, Button> boxButtons = new Dictionary<int, Button>();
        private List<int> offerHistory = new List<int>();

        private string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dealornodealConfig.json");

        private int? myBox = null;
        private int openedCount = 0;
        private bool finalReveal = false;
        private bool waitingForBanker = false;
        /// <summary>
        /// These are opened-box counts that trigger an offer. At 22 only the player's box and one
        /// other are left, and declining that offer leads to AskSwap.
        /// </summary>
        private readonly int[] offersAt = { 6, 11, 15, 18, 21, 22 };

        // --- UI ЕЛЕМЕНТИ ---
        private CheckBox chkSound = new CheckBox();
        private RichTextBox historyBox = new RichTextBox();
        private Label titleLabel = new Label();
        private System.Windows.Forms.Timer blinkTimer = new System.Windows.Forms.Timer();
        private System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer();

        public MainForm()
        {
            InitializeComponent();
            SetupGame();
            // This must run after InitializeComponent, because that method replaces chkSound with
            // a new instance, and the loaded sound flag has to land on the instance shown.
            LoadSettings();
            SetProgramIcon();

            // Добавяме глобален клик за спиране на мигането
            this.Click += (s, e) => HandleGlobalClick();
        }

        private void SetProgramIcon()
        {
            try
            {
                // If the resource is absent the stream is null and the default icon stays; any
                // load error is ignored.
                using (Stream? resourceStream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("DealOrNoDeal.icon.ico"))
                {
                    if (resourceStream != null)
                        this.Icon = new Icon(resourceStream);
                }
            }
            catch { }
        }

        /// <summary>
        /// Amount labels sit in two columns of 12, with amounts up to 750 in blue and the rest in
        /// red. Box buttons form 6 rows of 4, coloured by row. The blink timer toggles the title
        /// while no box is picked or the banker is waiting. A box click during the wait answers the
        /// banker instead of opening a box.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = "СДЕЛКА ИЛИ НЕ! - ИЗДАНИЕ В ЛЕВА :)";
            this.Size = new Size(850, 800);
            this.BackColor = Color.FromArgb(26, 26, 26);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;

            // Меню "Инфо"
            MenuStrip ms = new MenuStrip();
            ToolStripMenuItem info = new ToolStripMenuItem("Инфо");
            info.DropDownItems.Add("Относно", null, (s, e) => {
                AboutForm aboutForm = new AboutForm();
                if (this.Icon != null) aboutForm.Icon = this.Icon;
                aboutForm.ShowDialog(this);
            });
            ms.Items.Add(info);
            this.Controls.Add(ms);

            // UI Контроли
            chkSound = new CheckBox
            {
                Text = "ЗВУК",
                ForeColor = Color.White,
                Checked = true,
                Location = new Point(750, 30),
                AutoSize = true
            };
            this.Controls.Add(chkSound);

            // Заглавие / Индикатор
            titleLabel = new Label
            {
                Text = "ИЗБЕРИ СВОЯТА КУТИЯ!",
                Font = new Font("Arial", 20, FontStyle.Bold),
                ForeColor = Color.Lime,
                Location = new Point(0, 45),
                Size = new Size(850, 50),
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(titleLabel);

            // Мигане на заглавието
            blinkTimer.Interval = 500;
            blinkTimer.Tick += (s, e) => {
                if (!myBox.HasValue || waitingForBanker) titleLabel.Visible = !titleLabel.Visible;
                else titleLabel.Visible = true;
            };
            blinkTimer.Start();

            // Списъци със суми
            for (int i = 0; i < allValues.Count; i++)
            {
                double val = allValues[i];
                Label lbl = new Label
                {
                    Text = FormatMoney(val) + " лв",
                    Size = new Size(160, 32),
                    Location = new Point(i < 12 ? 15 : 660, 110 + (i % 12) * 38),
                    BackColor = val <= 750 ? Color.FromArgb(52, 152, 219) : Color.FromArgb(231, 76, 60),
                    ForeColor = Color.White,
                    Font = new Font("Arial", 12, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleCenter
                };
                valueLabels[val] = lbl;
                this.Controls.Add(lbl);
            }

            // Панел с кутиите
            Panel boxPanel = new Panel
            {
                Location = new Point(195, 155),
                Size = new Size(465, 400)
            };

            boxPanel.Click += (s, e) => HandleGlobalClick();

            for (int i = 1; i <= 24; i++)
            {
                int boxNum = i;
                int row = (i - 1) / 4;
                int col = (i - 1) % 4;

                Color bColor = Color.White;
                Color fColor = Color.Black;

                if (row == 2 || row == 3) {
                    bColor = ColorTranslator.FromHtml("#009B75");
                    fColor = Color.White;
                }
                else if (row == 4 || row == 5) {
                    bColor = ColorTranslator.FromHtml("#D01C1F");
                    fColor = Color.White;
                }

                Button btn = new Button
                {
                    Text = i.ToString(),
                    Size = new Size(105, 55),
                    Location = new Point(col * 115, row * 65),
                    BackColor = bColor,
                    ForeColor = fColor,
                    Font = new Font("Arial", 13, FontStyle.Bold),
                    FlatStyle = FlatStyle.Flat
                };
                btn.Click += async (s, e) => {
                    if (waitingForBanker) HandleGlobalClick();
                    else await ClickBox(boxNum);
                };
                boxButtons[boxNum] = btn;
                boxPanel.Controls.Add(btn);
            }
            this.Controls.Add(boxPanel);

            // История на офертите
            historyBox = new RichTextBox
            {
                Location = new Point(225, 600),
                Size = new Size(400, 120),
                BackColor = Color.FromArgb(34, 34, 34),
                ForeColor = Color.Lime,
                Font = new Font("Consolas", 14, FontStyle.Bold),
                ReadOnly = true
            };
            this.Controls.Add(historyBox);

            this.FormClosing += (s, e) => SaveSettings();
        }

        /// <summary>
        /// The flag is cleared before BankerOffer, since UpdateTitleStatus, called on a declined
        /// offer, returns early while it is set.
        /// </summary>
        private void HandleGlobalClick()
        {
            if (waitingForBanker)
            {
                waitingForBanker = false;
                titleLabel.Text = "";
                BankerOffer();
            }
        }

        // --- ЛОГИКА ЗА ЗВУК ---
        private void PlaySound(string file)
        {
            // Stopping first lets each new sound cut off the current one; a missing file stays
            // silent.
            if (!chkSound.Checked) return;
            try
            {
                soundPlayer.Stop();
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds", file);
                if (File.Exists(path))
                {
                    soundPlayer.SoundLocation = path;
                    soundPlayer.Play();
                }
            }
            catch { }
        }

        // --- ХОД НА ИГРАТА ---
        private async Task ClickBox(int num)
        {
            // This branch is reached by clicking the player's own box after finalReveal is set, or
            // by the recursive call once 23 boxes are open.
            if (finalReveal && num == myBox)
            {
                double val = boxes[myBox.Value];
                boxButtons[num].Text = FormatMoney(val);
                boxButtons[num].BackColor = val <= 750 ? Color.FromArgb(52, 152, 219) : Color.FromArgb(231, 76, 60);

                PlaySound("win.wav");

                new BankerOfferForm($"Ти спечели {FormatMoney(val)} лева!", "💰 КРАЙ", this.Icon, false).ShowDialog(this);
                AskNewGame();
                return;
            }

            // The first click only claims a box. Disabling it keeps it out of the normal opening
            // path.
            if (myBox == null)
            {
                myBox = num;
                boxButtons[num].Enabled = false;
                boxButtons[num].BackColor = Color.Gold;
                boxButtons[num].ForeColor = Color.Black;
                boxButtons[num].Text = "ТВОЯ";
                UpdateTitleStatus();
                PlaySound("click.wav"); // Звук за избор на своя кутия
            }
            else
            {
                double val = boxes[num];
                boxButtons[num].Enabled = false;
                boxButtons[num].Text = FormatMoney(val);
                boxButtons[num].BackColor = val <= 750 ? Color.FromArgb(52, 152, 219) : Color.FromArgb(231, 76, 60);
                boxButtons[num].ForeColor = Color.White;

                valueLabels[val].BackColor = Color.FromArgb(34, 34, 34);
                valueLabels[val].ForeColor = Color.DimGray;
                // Opened amounts up to 750 play the happy sound, 1000 to 25000 the middle one, and
                // larger amounts the sad one.
                openedCount++;

                // Специфични звуци при отварянето на сумата
                if (val <= 750) PlaySound("happy.wav");
                else if (val >= 1000 && val <= 25000) PlaySound("mid.wav");
                else PlaySound("sad.wav");

                UpdateTitleStatus();

                if (offersAt.Contains(openedCount))
                {
                    waitingForBanker = true;
                    titleLabel.Text = "☎️ БАНКЕРЪТ ЗВЪНИ! (КЛИКНИ)";
                    titleLabel.ForeColor = Color.Red;
                }
                else if (openedCount == 23)
                {
                    // Awaiting keeps the UI thread free for two seconds. Setting finalReveal first
                    // makes the recursive call take the reveal branch.
                    await Task.Delay(2000);
                    finalReveal = true;
                    await ClickBox(myBox.Value);
                }
            }
        }

        private void UpdateTitleStatus()
        {
            if (!myBox.HasValue || waitingForBanker) return;
            // FirstOrDefault yields 0 when no later offer count exists. For example, with 7 opened
            // the next offer is at 11, so the title shows 4; past 22 it shows the last-choice
            // text.
            int nextOffer = offersAt.FirstOrDefault(x => x > openedCount);
            if (nextOffer > 0)
            {
                int left = nextOffer - openedCount;
                titleLabel.Text = $"ОСТАВАТ {left} КУТИИ ДО ОФЕРТА";
                titleLabel.ForeColor = Color.Lime;
            }
            else if (openedCount >= 22)
            {
                titleLabel.Text = "ПОСЛЕДЕН ИЗБОР!";
                titleLabel.ForeColor = Color.OrangeRed;
            }
        }

        private void BankerOffer()
        {
            PlaySound("phone.wav");
            // The offer averages amounts in still-closed boxes plus the player's own, then scales
            // by 0.5 + opened/50: 0.62 at 6 opened, 0.94 at 22. It is truncated to an int.
            int offer = (int)(boxes.Where(b => boxButtons[b.Key].Enabled || b.Key == myBox).Select(b => b.Value).Average() * (0.5 + (openedCount / 50.0)));
            // Numbering uses the count before this offer is added, so the first offer is 1.
            historyBox.AppendText($"💰 Оферта {offerHistory.Count + 1}: {FormatMoney(offer)} лв.\n");
            offerHistory.Add(offer);

            var result = new BankerOfferForm($"Банкерът предлага: {FormatMoney(offer)} лв.\nПриемаш ли?", "☎️ БАНКЕР", this.Icon, true).ShowDialog(this);

            if (result == DialogResult.Yes)
            {
                PlaySound("win.wav");
                RevealAllBoxes();
                new BankerOfferForm($"Сделка! Спечели {FormatMoney(offer)} лв!\n(В твоята кутия имаше {FormatMoney(boxes[myBox.Value])} лв.)", "ОФЕРТА ПРИЕТА", this.Icon, false).ShowDialog(this);
                AskNewGame();
            }
            else
            {
                // After refusing the offer at 22 opened, only the swap question remains.
                soundPlayer.Stop(); // Спираме звъненето след отказ
                UpdateTitleStatus();
                if (openedCount == 22) AskSwap();
            }
        }

        private void AskNewGame()
        {
            // Restart launches a fresh process, so no game state needs resetting here.
            if (new BankerOfferForm("Желаете ли нова игра?", "НОВА ИГРА", this.Icon, true).ShowDialog(this) == DialogResult.Yes)
                Application.Restart();
            else
                Application.Exit();
        }

        private void RevealAllBoxes()
        {
            foreach (var kv in boxes)
            {
                int idx = kv.Key;
                double v = kv.Value;
                boxButtons[idx].Enabled = false;
                boxButtons[idx].Text = FormatMoney(v);
                boxButtons[idx].BackColor = v <= 750 ? Color.FromArgb(52, 152, 219) : Color.FromArgb(231, 76, 60);
                boxButtons[idx].ForeColor = Color.White;
                if (idx == myBox)
                {
                    boxButtons[idx].BackColor = Color.Gold;
                    boxButtons[idx].ForeColor = Color.Black;
                }
            }
        }

        private void AskSwap()
        {
            // At 22 opened, exactly one enabled box other than the player's is left. After a swap
            // the old box is reset to its number and stays disabled and unopened.
            int other = boxes.Keys.First(k => boxButtons[k].Enabled && k != myBox);
            if (new BankerOfferForm($"Искаш ли смяна с кутия №{other}?", "СМЯНА", this.Icon, true).ShowDialog(this) == DialogResult.Yes)
            {
                int oldIdx = myBox.Value;
                myBox = other;
                boxButtons[oldIdx].Text = oldIdx.ToString();
                boxButtons[oldIdx].BackColor = Color.White;
                boxButtons[oldIdx].Enabled = false;
                boxButtons[myBox.Value].Text = "ТВОЯ";
                boxButtons[myBox.Value].BackColor = Color.Gold;
            }
            // This is set whether or not the player swaps, so the next click on the player's box
            // reveals it.
            finalReveal = true;
        }

        private string FormatMoney(double amount)
        {
            // 0.1 is shown as "0.10". At 10000 and above, the culture's grouping is applied, and
            // commas become spaces, so 12500 reads "12 500" where commas are the separator.
            // Smaller amounts print plainly, such as 7500.
            if (amount == 0.1) return "0.10";
            if (amount >= 10000) return amount.ToString("N0").Replace(",", " ");
            return amount.ToString();
        }

        private void SetupGame()
        {
            Random rand = new Random();
            // Ordering by random keys shuffles the list, and box i+1 gets the i-th shuffled
            // amount.
            var shuffled = allValues.OrderBy(a => rand.Next()).ToList();
            for (int i = 0; i < shuffled.Count; i++) boxes[i + 1] = shuffled[i];
        }

        // --- ПАМЕТ ---
        private void SaveSettings()
        {
            try
            {
                var cfg = new { x = this.Location.X, y = this.Location.Y, sound = chkSound.Checked };
                // Write failures are ignored, so settings just aren't kept.
                File.WriteAllText(configPath, System.Text.Json.JsonSerializer.Serialize(cfg));
            }
            catch { }
        }

        private void LoadSettings()
        {
            if (File.Exists(configPath))
            {
                try
                {
                    // Values deserialize as untyped JSON elements, so they are converted from
                    // their text. A malformed file or bad value leaves the defaults.
                    var d = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(configPath));
                    if (d.ContainsKey("x") && d.ContainsKey("y"))
                    {
                        this.Location = new Point(Convert.ToInt32(d["x"].ToString()), Convert.ToInt32(d["y"].ToString()));
                        // Otherwise CenterScreen moves the window when it is shown.
                        this.StartPosition = FormStartPosition.Manual;
                    }
                    if (d.ContainsKey("sound"))
                        chkSound.Checked = Convert.ToBoolean(d["sound"].ToString());
                }
                catch { }
            }
        }
    }
}

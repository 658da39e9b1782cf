/*
 * Builds a fixed-size dark dialog with one centred gold message and either a Yes and No pair or a
 * single OK button. Each button carries a DialogResult, so a click closes the modally shown form
 * with that result for the caller to read. The accept button makes Enter choose Yes or OK.
 */
namespace DealOrNoDeal
{
    /// <summary>
    /// Modal message of a game: the banker's offer, the deal, the swap, the win and the new game.
    /// A question closes with Yes or No, any other message with OK.
    /// </summary>
    public class BankerOfferForm : Form
    {
        public BankerOfferForm(string message, string title, Icon? icon, bool isQuestion)
        {
            this.Text = title;
            // A null icon leaves the form's default icon in place.
            if (icon != null) this.Icon = icon;
            // The 420 by 190 client area fits the label, which spans y 10 to 120, above the 45
            // pixel high buttons that start at y 130 and end at 175.
            this.ClientSize = new Size(420, 190);
            this.BackColor = Color.FromArgb(26, 26, 26);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;

            // Съобщение (редовете се запазват)
            Label messageLabel = new Label
            {
                Text = message,
                Font = new Font("Arial", 14, FontStyle.Bold),
                ForeColor = Color.Gold,
                Location = new Point(10, 10),
                Size = new Size(400, 110),
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(messageLabel);

            if (isQuestion)
            {
                // Buttons are 100 wide, so Yes spans x 90 to 190 and No spans 230 to 330, a pair
                // centred on x 210, which is half the width.
                this.AcceptButton = AddButton("ДА", DialogResult.Yes, 90);
                AddButton("НЕ", DialogResult.No, 230);
            }
            else
            {
                // OK spans x 160 to 260, so it is centred on the same x 210.
                this.AcceptButton = AddButton("OK", DialogResult.OK, 160);
            }
        }

        private Button AddButton(string text, DialogResult result, int x)
        {
            Button btn = new Button
            {
                Text = text,
                DialogResult = result,
                Size = new Size(100, 45),
                Location = new Point(x, 130),
                BackColor = result == DialogResult.No ? Color.FromArgb(231, 76, 60) : Color.FromArgb(0, 155, 117),
                ForeColor = Color.White,
                Font = new Font("Arial", 13, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            this.Controls.Add(btn);
            return btn;
        }
    }
}

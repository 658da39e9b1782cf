using System.Reflection;

namespace DealOrNoDeal
{
    /// <summary>
    /// The dialog of the menu Инфо → Относно: the program's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            this.Text = "Относно";
            this.ClientSize = new Size(380, 170);
            this.BackColor = Color.FromArgb(26, 26, 26);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;

            Label infoLabel = new Label
            {
                Text = "СДЕЛКА ИЛИ НЕ!\nИЗДАНИЕ В ЛЕВА\n\nВерсия " + Assembly.GetExecutingAssembly().GetName().Version,
                Font = new Font("Arial", 13, FontStyle.Bold),
                ForeColor = Color.Lime,
                Location = new Point(10, 10),
                Size = new Size(360, 100),
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(infoLabel);

            Button okButton = new Button
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                Size = new Size(100, 40),
                Location = new Point(140, 118),
                BackColor = Color.FromArgb(0, 155, 117),
                ForeColor = Color.White,
                Font = new Font("Arial", 12, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat
            };
            this.Controls.Add(okButton);
            this.AcceptButton = okButton;
        }
    }
}

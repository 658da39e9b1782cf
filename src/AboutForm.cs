using System.Reflection;

namespace DealOrNoDeal
{
    /// <summary>
    /// The dialog of the menu Инфо → Относно: the program's name and version, in the look of the
    /// game's other messages, with one button that closes it.
    /// </summary>
    public class AboutForm : BankerOfferForm
    {
        public AboutForm()
            : base("СДЕЛКА ИЛИ НЕ!\nИЗДАНИЕ В ЛЕВА\n\nВерсия " + Assembly.GetExecutingAssembly().GetName().Version, "Относно", null, false)
        {
        }
    }
}

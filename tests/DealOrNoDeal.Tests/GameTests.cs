/*
 * Drives the main form through whole games by clicking its boxes, then checks the board, the
 * title, the offer history and the sequence of dialog messages. PickAndOpen always takes box 1 as
 * the own box and opens the others in ascending order, so the box numbers and dialog indexes in
 * the assertions follow from that order. ExpectedOffer recomputes each offer from the amounts
 * still hidden at the moment of the call.
 */
using System.Reflection;

namespace DealOrNoDeal.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Holds the 24 amounts in board order, from 0.1 up to 100000; ExpectedOffer subtracts the
        /// shown amounts from this list.
        /// </summary>
        private static readonly double[] AllAmounts = { 0.1, 1, 5, 10, 20, 50, 100, 200, 300, 400, 500, 750, 1000, 2500, 5000, 7500, 10000, 12500, 15000, 20000, 25000, 50000, 75000, 100000 };

        // Picks box 1 and opens boxes 2 to last, answering each call of the banker with a click.
        // Sound is off: without a sound card Mono's player keeps a pool thread busy for each
        // sound, and the Task.Delay of the final reveal then waits for a free one.
        private static void PickAndOpen(MainForm form, Dictionary<int, Button> boxes, int last)
        {
            Ui.Sound(form).Checked = false;
            boxes[1].PerformClick();
            // While the banker is calling, a click only answers the call and leaves the box
            // enabled, so the same box is clicked again until it opens.
            for (int i = 2; i <= last; i++)
                while (boxes[i].Enabled) boxes[i].PerformClick();
        }

        // The offer from the amounts that no box shows yet, that is the unopened boxes and the own box.
        private static int ExpectedOffer(Dictionary<int, Button> boxes, int opened)
        {
            // Opened boxes are disabled and show their amount; the own box is disabled too but
            // shows the own mark, so it is filtered out.
            var shown = boxes.Values.Where(b => !b.Enabled && b.Text != "ТВОЯ").Select(b => Ui.Amount(b.Text)).ToList();
            Assert.Equal(opened, shown.Count);
            // Except removes every shown amount, which is exact because all 24 are distinct. The
            // rest are averaged, scaled by 0.5 plus opened/50 and truncated by the cast: after 6
            // opened the factor is 0.62, and after 11 it is 0.72.
            return (int)(AllAmounts.Except(shown).Average() * (0.5 + opened / 50.0));
        }

        [Fact]
        public void StartShowsTheBoxesAndTheAmounts()
        {
            Ui.Play(form =>
            {
                var boxes = Ui.Boxes(form);
                Assert.Equal(Enumerable.Range(1, 24).Select(i => i.ToString()), Enumerable.Range(1, 24).Select(i => boxes[i].Text));
                var amounts = form.Controls.OfType<Label>().Where(l => l.Text.EndsWith(" лв")).Select(l => l.Text).ToList();
                Assert.Equal(24, amounts.Count);
                Assert.Equal("0.10 лв", amounts[0]);
                // The amount labels run from 0.10 to 100 000, with a space as the thousands
                // separator.
                Assert.Equal("100 000 лв", amounts[23]);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void PickingTheOwnBoxMarksItAndStartsTheCount()
        {
            Ui.Play(form =>
            {
                var box = Ui.Boxes(form)[5];
                box.PerformClick();
                Assert.Equal("ТВОЯ", box.Text);
                Assert.Equal(Color.Gold, box.BackColor);
                Assert.False(box.Enabled);
                // Right after the pick, six openings remain before the first offer.
                Assert.Equal("ОСТАВАТ 6 КУТИИ ДО ОФЕРТА", Ui.Title(form).Text);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void OpeningBoxesShowsTheirAmountsAndGreysThemOnTheBoard()
        {
            Ui.Play(form =>
            {
                var boxes = Ui.Boxes(form);
                PickAndOpen(form, boxes, 3);
                foreach (int i in new[] { 2, 3 })
                {
                    var amount = form.Controls.OfType<Label>().Single(l => l.Text == boxes[i].Text + " лв");
                    Assert.Equal(Color.DimGray, amount.ForeColor);
                }
                // Two of the six openings are done, which leaves four.
                Assert.Equal("ОСТАВАТ 4 КУТИИ ДО ОФЕРТА", Ui.Title(form).Text);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void TheBankerCallsAndOffersTheAverageOfTheClosedBoxesWithTheOwnOne()
        {
            var offers = new List<int>();
            var dialogs = Ui.Play(form =>
            {
                var boxes = Ui.Boxes(form);
                PickAndOpen(form, boxes, 7);
                Assert.Equal("☎️ БАНКЕРЪТ ЗВЪНИ! (КЛИКНИ)", Ui.Title(form).Text);
                offers.Add(ExpectedOffer(boxes, 6));
                // A click on a box answers the call and opens nothing.
                boxes[8].PerformClick();
                // The clicked box keeps its number and stays enabled, and the count restarts at
                // five for the next offer.
                Assert.Equal("8", boxes[8].Text);
                Assert.True(boxes[8].Enabled);
                Assert.Equal("ОСТАВАТ 5 КУТИИ ДО ОФЕРТА", Ui.Title(form).Text);

                // So does a click on the window.
                PickAndOpen(form, boxes, 12);
                // Boxes 8 to 12 add five openings, so the second call comes after 11 opened boxes.
                offers.Add(ExpectedOffer(boxes, 11));
                // Form offers no public way to click itself, so its protected OnClick is invoked
                // through reflection.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(form, new object[] { EventArgs.Empty });
                // The history keeps one line per offer, numbered from 1.
                Assert.Equal($"💰 Оферта 1: {Ui.Money(offers[0])} лв.\n💰 Оферта 2: {Ui.Money(offers[1])} лв.\n", Ui.Field<RichTextBox>(form, "historyBox").Text);
                return Task.CompletedTask;
            });
            // Exactly two offer dialogs are expected, in order, each naming its recomputed amount.
            Assert.Equal(offers.Select(o => $"Банкерът предлага: {Ui.Money(o)} лв.\nПриемаш ли?"), dialogs.Select(Ui.Message));
        }

        [Fact]
        public void AcceptingADealRevealsAllBoxesAndAsksForANewGame()
        {
            var boxes = new Dictionary<int, Button>();
            var dialogs = Ui.Play(form =>
            {
                boxes = Ui.Boxes(form);
                // The sixth opening brings the call, and the next click on box 8 answers it; the
                // predicate accepts the offer.
                PickAndOpen(form, boxes, 8);
                return Task.CompletedTask;
            }, yes: message => message.StartsWith("Банкерът"), untilExit: true);

            // Assert.All fails if the check throws for any box, so after the deal every box text
            // must pass it.
            Assert.All(boxes.Values, b => Ui.Amount(b.Text));
            Assert.Equal(Color.Gold, boxes[1].BackColor);
            Assert.Equal(3, dialogs.Count);
            // The second dialog ends with the own box's amount on its own line.
            Assert.EndsWith($"\n(В твоята кутия имаше {boxes[1].Text} лв.)", Ui.Message(dialogs[1]));
            Assert.Equal("Желаете ли нова игра?", Ui.Message(dialogs[2]));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DecliningToTheEndAsksForTheSwapAndRevealsTheOwnBox(bool swap)
        {
            var boxes = new Dictionary<int, Button>();
            var dialogs = Ui.Play(form =>
            {
                boxes = Ui.Boxes(form);
                // Boxes 2 to 23 are opened with every offer declined, which leaves box 24 as the
                // only closed box besides the own one.
                PickAndOpen(form, boxes, 23);
                boxes[24].PerformClick();
                // With a swap the own mark moves to box 24 and box 1 shows its number again;
                // without one, nothing moves.
                Assert.Equal(swap ? "ТВОЯ" : "24", boxes[24].Text);
                Assert.Equal(swap ? "1" : "ТВОЯ", boxes[1].Text);
                boxes[24].PerformClick();
                return Task.CompletedTask;
            }, yes: message => swap && message.StartsWith("Искаш"), untilExit: true);

            // The swap question comes seventh, so six dialogs precede it.
            Assert.Equal("Искаш ли смяна с кутия №24?", Ui.Message(dialogs[6]));
            // The win names whichever box is own in the end, read from its text after the reveal.
            Assert.Equal($"Ти спечели {boxes[swap ? 24 : 1].Text} лева!", Ui.Message(dialogs[7]));
            Assert.Equal("Желаете ли нова игра?", Ui.Message(dialogs[8]));
            Assert.Equal(9, dialogs.Count);
            Ui.Amount(boxes[24].Text);
        }
    }
}

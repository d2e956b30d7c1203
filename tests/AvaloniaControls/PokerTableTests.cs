/*
 * Tests of the example host's MainWindow, which builds a table and its navigation from a board
 * string and a table size. The first test reads the pods of a six-max table and checks seat state,
 * board and pot against the host's sample hand. The second opens and closes one window for each
 * size from 2 to 10 seats.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Belrirel.Ui.Core.AvaloniaControls;
using ControlsHost;
using Poker;
using Poker.Enums;

namespace Tests.AvaloniaControls;

public class PokerTableTests
{
    [AvaloniaFact]
    public void MainWindow_ShowsTheTableOfItsModel()
    {
        var window = new MainWindow("Kh7h2c", 6);
        window.Show();
        window.UpdateLayout();

        var table = window.GetVisualDescendants().OfType<PokerTable>().Single();
        var pods = table.GetVisualDescendants().OfType<PlayerPod>().Where(p => p.WasDealtIn).ToList();
        var sb = pods.Single(p => p.Username == "SB");
        var bb = pods.Single(p => p.Username == "BB");
        var lj = pods.Single(p => p.Username == "LJ");

        Assert.Equal(6, pods.Count);
        Assert.Equal(["Kh", "7h", "2c"], table.Board);
        Assert.True(sb.IsActing);
        Assert.False(bb.IsActing);
        Assert.Equal("Qh", sb.Card1);
        Assert.Equal("Bet 6", bb.Action);
        Assert.Contains(bb.GetVisualDescendants().OfType<Label>(), l => Equals(l.Content, "Bet 6") && l.IsEffectivelyVisible);
        // The stack is exposed as text, not as a number.
        Assert.Equal("89", bb.Stack);
        Assert.True(lj.HasFolded);
        Assert.False(sb.HasFolded);
        Assert.Contains(table.GetVisualDescendants().OfType<PokerCard>(), c => c.Card == "Kh" && c.IsEffectivelyVisible);
        Assert.Equal(16, table.TotalPot);
    }

    [AvaloniaFact]
    public void MainWindow_StartsForEveryTableSize()
    {
        for (int tableSize = 2; tableSize <= 10; tableSize++)
        {
            var window = new MainWindow("Kh7h2c", tableSize);
            window.Show();

            Assert.Equal(tableSize, window.Table.Players.Count(p => p.WasDealtIn));
            // The first preflop row is the first absolute position for that size, for example LJ
            // at six seats.
            Assert.Equal(PokerHelper.GetAbsolutePositions(tableSize)[0].ToString(), window.Navigation.PreflopNodeDecisions[0].Position);
            // Each window is closed before the next size is opened.
            window.Close();
        }
    }
}

/*
 * Unit tests of NodeNavigationInfo, which turns solver node ids into rows of seat decisions for
 * each street. An id starts with r:0 and adds one colon-separated token per action, with the board
 * cards as a token of their own. The first constructor argument gives the current line, and the
 * Update methods feed in the ids or nodes for each street. Clicking an action selects it, raises
 * NodeChangedCommand and rebuilds the rows that follow it.
 */
using Belrirel.Ui.Core.AvaloniaControls;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace Tests.AvaloniaControls;

public class NodeNavigationInfoTests
{
    [Fact]
    public void PreflopIds_BuildRowsOfLabelledActions()
    {
        // In this six-max line, LJ and HJ fold, CO bets 5, BTN calls, SB folds and BB calls before
        // the Kh7h2c flop.
        var navigation = new NodeNavigationInfo(["r:0:f:f:b5:c:f:c:Kh7h2c"], 1, 2, 0, 6, false, StraddleType.None, false);

        navigation.UpdatePreflopNodes(["r:0:f:f:b5:c:f:c", "r:0:f:f:b5:f:f:f", "r:0:b5:f:f:f:f:f"]);

        var rows = navigation.PreflopNodeDecisions;
        Assert.Equal(["LJ", "HJ", "CO"], rows.Take(3).Select(r => r.Position));
        // LJ's row holds one child per distinct first action across the three ids: fold and bet 5.
        Assert.Equal(["r:0:f", "r:0:b5"], rows[0].Children.Select(c => c.Id));
        Assert.True(rows[0].IsCurrentlyActive);
        // r:0:f:f:b5 is marked because the current line continues past it to the flop.
        Assert.True(rows[2].Children.Single(c => c.Id == "r:0:f:f:b5").HasPostflopNodes);
    }

    [Fact]
    public void PostflopNodes_BuildRowsWithPotPercentLabels()
    {
        var navigation = new NodeNavigationInfo([], 1, 2, 0, 2, true, StraddleType.None, true);
        Node Postflop(string id, ActionType type, float amount, float percent) =>
            new() { Id = id, PlayerAction = new PlayerAction(type, amount, percent) };

        navigation.UpdateFlopNodes([
            Postflop("r:0:c:Kh7h2c:c", ActionType.Check, 0, 0),
            Postflop("r:0:c:Kh7h2c:b3", ActionType.Bet, 3, 0.75f),
            Postflop("r:0:c:Kh7h2c:c:b4", ActionType.Bet, 4, 1f),
        ]);

        Assert.Equal(["Kh", "7h", "2c"], navigation.FlopCards);
        var first = navigation.FlopNodeDecisions[0];
        Assert.Equal("Check", first.Children[0].ActionLabel);
        // The pot fraction 0.75 is shown as a percentage; only the start of the label is fixed.
        Assert.StartsWith("Bet 75", first.Children[1].ActionLabel);
        // The first decision holds the check and the bet of 3; the bet of 4 after the check forms
        // the second decision.
        Assert.Equal(2, navigation.FlopNodeDecisions.Count);
    }

    [Fact]
    public void SelectingAnAction_MovesTheSelection()
    {
        var navigation = new NodeNavigationInfo([], 1, 2, 0, 6, true, StraddleType.None, false);
        navigation.UpdatePreflopNodes(["r:0:f:f:b5:c:f:c", "r:0:b5:f:f:f:f:f"]);
        string? changed = null;
        navigation.NodeChangedCommand += (_, id) => changed = id;

        // Selecting the LJ bet makes HJ the next row.
        navigation.ActionClickedCommand.Execute(navigation.PreflopNodeDecisions[0].Children.Single(c => c.Id == "r:0:b5"));

        Assert.Equal("r:0:b5", changed);
        Assert.True(navigation.PreflopNodeDecisions[0].Children.Single(c => c.Id == "r:0:b5").IsSelected);
        Assert.Equal("HJ", navigation.PreflopNodeDecisions[1].Position);
    }

    [Fact]
    public void NewBranchesAndDealtCards_ClearAndActivateTheRightRows()
    {
        var navigation = new NodeNavigationInfo(["r:0:f:f:f:f:c:Kh7h2c"], 1, 2, 0, 6, true, StraddleType.None, false);
        navigation.UpdatePreflopNodes(["r:0:f:f:f:f:c", "r:0:f:f:f:f:f"]);
        var smallBlind = navigation.PreflopNodeDecisions.Last().Children;
        navigation.ActionClickedCommand.Execute(smallBlind.Single(c => c.Id == "r:0:f:f:f:f:c"));
        navigation.UpdateFlopNodes([new Node { Id = "r:0:f:f:f:f:c:Kh7h2c:c" }, new Node { Id = "r:0:f:f:f:f:c:Kh7h2c:b3" }]);
        navigation.UpdateTurnNodes([new Node { Id = "r:0:f:f:f:f:c:Kh7h2c:c:c:Qs:c" }, new Node { Id = "r:0:f:f:f:f:c:Kh7h2c:c:c:Qs:b3" }]);

        // Clicking the turn row's player label makes that row the active one.
        navigation.PlayerLabelClicked(navigation.TurnNodeDecisions[0]);
        Assert.True(navigation.TurnNodeDecisions[0].IsCurrentlyActive);

        // Switching SB from call to fold ends the hand preflop, so the flop and turn rows are
        // cleared.
        navigation.ActionClickedCommand.Execute(smallBlind.Single(c => c.Id == "r:0:f:f:f:f:f"));
        Assert.Empty(navigation.FlopNodeDecisions);
        Assert.Empty(navigation.TurnNodeDecisions);
    }

    [Fact]
    public void SizesSharingDigits_AreNotTakenForEachOther()
    {
        var navigation = new NodeNavigationInfo(["r:0:b50:f:f:f:f:c:Kh7h2c"], 1, 2, 0, 6, true, StraddleType.None, false);
        navigation.UpdatePreflopNodes(["r:0:b5:f:f:f:f:f", "r:0:b50:f:f:f:f:c"]);
        var opens = navigation.PreflopNodeDecisions[0].Children;

        // b5 is a string prefix of b50. The asserts check that selecting the b50 line marks only
        // that action, and that b5, whose line ends preflop, gets no postflop flag.
        navigation.ActionClickedCommand.Execute(opens.Single(c => c.Id == "r:0:b50"));
        navigation.ActionClickedCommand.Execute(navigation.PreflopNodeDecisions[1].Children.Single(c => c.Id == "r:0:b50:f"));

        Assert.True(opens.Single(c => c.Id == "r:0:b50").IsSelected);
        Assert.False(opens.Single(c => c.Id == "r:0:b5").IsSelected);
        Assert.False(opens.Single(c => c.Id == "r:0:b5").HasPostflopNodes);
    }
}

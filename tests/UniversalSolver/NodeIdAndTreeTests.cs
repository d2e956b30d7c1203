/*
 * Checks the NodeId helpers that turn a colon-separated action id such as r:0:b6:c:7c6h5d, where
 * board cards open each new street, into chips, pots, labels, seats and node types. It then checks
 * PreflopTreeSolver built from a list of complete preflop lines, the bet-size script that
 * ScriptGenerator writes from a ScriptConfiguration, and BaseSolver's conversions between range
 * lists and dictionaries. The NodeId calls take the id, then the player count, small blind, big
 * blind, ante and straddle, as the numbers in each test bear out.
 */
using Poker.Enums;
using Poker.UniversalSolver;
using Poker.UniversalSolver.Scripting;
using Poker.UniversalSolver.Solvers;

namespace Tests.UniversalSolver;

public class NodeIdAndTreeTests
{
    // Heads-up, blinds 1 and 2: SB raises to 6, BB calls; the BB acts first after the flop: bet 4 and call; turn bet 10
    // and call; river bet 20.
    private const string HandToRiver = "r:0:b6:c:7c6h5d:b4:c:Kd:b10:c:2s:b20";

    [Fact]
    public void ChipsOut_AddUpEveryStreet()
    {
        // GetPlayersChipsOut2 maps prefixes of the id to each seat's chips, both on the current
        // street and in total.
        var chips = NodeId.GetPlayersChipsOut2(HandToRiver, 2, 1, 2, 0, StraddleType.None);

        Assert.Equal(20, chips[HandToRiver][AbsolutePosition.BB].CurrentStreet);
        // BB puts in 6, 4, 10 and 20 over the four streets: 20 on the river and 40 in all; at the
        // turn call SB has 6 + 4 + 10 = 20.
        Assert.Equal(40, chips[HandToRiver][AbsolutePosition.BB].Total);
        Assert.Equal(20, chips["r:0:b6:c:7c6h5d:b4:c:Kd:b10:c"][AbsolutePosition.SB].Total);
        Assert.Equal(2, chips["r:0"][AbsolutePosition.BB].Total);
        // The main pot is what stood before the current street's betting, with blinds and antes
        // counted: 2 × (6 + 4 + 10) = 40 before the river bet; 1 + 2 = 3 before the raise; six
        // antes of 0.5 plus the blinds, 3 + 3 = 6, at r:0.
        Assert.Equal(40, NodeId.GetMainPot(HandToRiver, 2, 1, 2, 0, StraddleType.None));
        Assert.Equal(3, NodeId.GetMainPot("r:0:b6", 2, 1, 2, 0, StraddleType.None));
        Assert.Equal(6, NodeId.GetMainPot("r:0", 6, 1, 2, 0.5f, StraddleType.None));
    }

    [Fact]
    public void PostflopChipsOut_FollowTheHeadsUpOrderAndStartEachStreetAtZero()
    {
        const string headsUpFlopBet = "r:0:c:c:Js7h2d:b3";
        const string turnBet = "r:0:c:c:c:Js7h2d:b6:c:c:Kd:b20";

        // Heads-up, the SB limps and the BB checks, then the BB bets 3 first on the flop, which is
        // all it has in on that street.
        Assert.Equal(3, NodeId.GetPlayersChipsOut2(headsUpFlopBet, 2, 1, 2, 0, StraddleType.None)[headsUpFlopBet][AbsolutePosition.BB].CurrentStreet);
        // GetPlayersChipsOut keys its result by the upper-cased id and gives each seat a list.
        Assert.Equal(3, NodeId.GetPlayersChipsOut(headsUpFlopBet, 2, 1, 2, 0, StraddleType.None)[headsUpFlopBet.ToUpperInvariant()][AbsolutePosition.BB][0]);
        // Three-handed, neither of the SB's turn entries includes its 6 from the flop.
        Assert.Equal([20f, 20f], NodeId.GetPlayersChipsOut(turnBet, 3, 1, 2, 0, StraddleType.None)[turnBet.ToUpperInvariant()][AbsolutePosition.SB]);
        Assert.Equal("BET 20", NodeId.GetActionLabelsFromNodeId(turnBet, 3, 1, 2, 0, StraddleType.None).Last());
    }

    [Fact]
    public void Folds_PassTheActionOnInTheStraddlesSeatOrder()
    {
        const string lastSeatFoldsOnTheFlop = "r:0:c:c:c:7c6h5d:c:b4:f:c";

        // Three-handed, everyone limps or checks preflop; on the flop SB checks, BB bets 4, BTN
        // folds, and SB's call closes the street with 4 in.
        Assert.Equal("CALL", NodeId.GetActionLabelsFromNodeId(lastSeatFoldsOnTheFlop, 3, 1, 2, 0, StraddleType.None).Last());
        Assert.Equal([4f, 4f], NodeId.GetPlayersChipsOut(lastSeatFoldsOnTheFlop, 3, 1, 2, 0, StraddleType.None).Last().Value[AbsolutePosition.SB]);
        // Only seats still in the hand remain, in postflop order: CO then BTN once the other three
        // have folded.
        Assert.Equal([AbsolutePosition.CO, AbsolutePosition.BTN],
            NodeId.GetPlayersChipsOut("r:0:b5:c:b15:f:f:f:c:7c6h5d:b4", 5, 1, 2, 0, StraddleType.None).Last().Value.Keys);
        Assert.Equal([AbsolutePosition.BB, AbsolutePosition.LJ],
            NodeId.GetPlayersChipsOut("r:0:f:f:f:f:b8:c:7c6h5d:b5", 6, 1, 2, 0, StraddleType.Single).Last().Value.Keys);
    }

    [Fact]
    public void LastAction_IsSizedAgainstThePotItsActorFaced()
    {
        // PercentOfPot is the raise beyond a call over the pot after that call: SB facing 3 raises
        // to 6, (6 − 2) / (3 + 1) = 1; BB facing 8 raises to 20, (20 − 6) / (8 + 4) = 14/12.
        Assert.Equal(1f, NodeId.GetLastAction("r:0:f:b6", 3, 1, 2, 0, StraddleType.None).PercentOfPot, 3);
        Assert.Equal(14f / 12, NodeId.GetLastAction("r:0:b6:b20", 2, 1, 2, 0, StraddleType.None).PercentOfPot, 3);
    }

    [Fact]
    public void NodeIds_GiveStreetBoardLabelsAndSeats()
    {
        Assert.Equal(Street.River, NodeId.GetStreet(HandToRiver));
        Assert.Equal(Street.Preflop, NodeId.GetStreet("r:0:b6"));
        Assert.Equal(["7c", "6h", "5d", "Kd", "2s"], NodeId.GetBoardCards(HandToRiver));
        // Each amount is halved here, so b6 and b4 become b3 and b2.
        Assert.Equal("r:0:b3:c:7c6h5d:b2", NodeId.ConvertNodeIdToBbs("r:0:b6:c:7c6h5d:b4", 2, 2));
        // Preflop, an opening bet over the blinds is a RAISE; the BB's closing c is a CALL after a
        // raise and, in the next assertion, a CHECK when everyone only limped.
        Assert.Equal(["FOLD", "FOLD", "RAISE 5", "CALL", "FOLD", "CALL"],
            NodeId.GetActionLabelsFromNodeId("r:0:f:f:b5:c:f:c", 6, 1, 2, 0, StraddleType.None));
        Assert.Equal("CHECK", NodeId.GetActionLabelsFromNodeId("r:0:f:f:f:f:c:c", 6, 1, 2, 0, StraddleType.None).Last());
        Assert.Equal(ActionType.Raise, NodeId.GetLastAction("r:0:f:f:b5", 6, 1, 2, 0, StraddleType.None).Type);
        // After LJ and HJ fold and CO raises, BTN is next; heads-up after the flop the BB acts
        // first, and after a fold nobody acts, so the result is null.
        Assert.Equal(AbsolutePosition.BTN, NodeId.GetActingPlayerPosition("r:0:f:f:b5", 6, StraddleType.None));
        Assert.Equal(AbsolutePosition.BB, NodeId.GetActingPlayerPosition("r:0:b6:c:7c6h5d", 2, StraddleType.None));
        Assert.Null(NodeId.GetActingPlayerPosition("r:0:b6:f", 2, StraddleType.None));
        // CO, BTN, SB and BB are still in; PlayersWithActions lists only the seats that have
        // acted.
        Assert.Equal(4, NodeId.GetActivePlayersAtNode("r:0:f:f:b5", 6, StraddleType.None).Count);
        Assert.Equal([AbsolutePosition.LJ, AbsolutePosition.HJ, AbsolutePosition.CO], NodeId.PlayersWithActions("r:0:f:f:b5", 6, StraddleType.None));
    }

    [Fact]
    public void NodeType_FollowsTheBettingRound()
    {
        // Stacks are given in big blinds, so each is 200 chips with a big blind of 2.
        float[] stacks = [100, 100];

        Assert.Equal(NodeType.Decision, NodeId.GetNodeType("r:0:b6", stacks, 2, 2, StraddleType.None));
        // A call closing the preflop round is a Split, where the next card comes, while a fold
        // ends the hand.
        Assert.Equal(NodeType.Split, NodeId.GetNodeType("r:0:b6:c", stacks, 2, 2, StraddleType.None));
        Assert.Equal(NodeType.End, NodeId.GetNodeType("r:0:b6:f", stacks, 2, 2, StraddleType.None));
        // b200 puts the whole 200-chip stack in, so the call leaves nothing to bet and the node is
        // End rather than Split; likewise 3 + 7 = 10 uses up a 10-chip stack on the flop.
        Assert.Equal(NodeType.End, NodeId.GetNodeType("r:0:b200:c", stacks, 2, 2, StraddleType.None));
        Assert.Equal(NodeType.Split, NodeId.GetNodeType("r:0:b6:c:7c6h5d:c:c:Kd:c:c", stacks, 2, 2, StraddleType.None));
        // Checks through the turn still split for the river, and a call on the river ends the
        // hand.
        Assert.Equal(NodeType.End, NodeId.GetNodeType("r:0:b6:c:7c6h5d:c:c:Kd:c:c:2s:b4:c", stacks, 2, 2, StraddleType.None));
        Assert.Equal(NodeType.End, NodeId.GetNodeType("r:0:b3:c:Js7h2d:b7:c", [10, 10], 1, 1, StraddleType.None));
    }

    /// <summary>
    /// Big-blind stacks 100 down to 50 go to LJ, HJ, CO, BTN, SB and BB in that order, as the
    /// asserted stacks show; these four lines are the whole tree.
    /// </summary>
    private static PreflopTreeSolver SixMaxTree() => new(
        ["r:0:f:f:f:f:c:c", "r:0:f:f:f:b5:f:f", "r:0:f:f:f:b5:c:f", "r:0:b5:f:f:f:f:f"], 6, 1, 2, 0, [100, 90, 80, 70, 60, 50]);

    [Fact]
    public async Task PreflopTree_ListsChildrenAndLeaves()
    {
        var tree = SixMaxTree();

        var children = await tree.GetNodeChildren("r:0:f:f:f", default);
        var leaf = await tree.GetNode("r:0:f:f:f:b5:c:f", default);

        // At r:0:f:f:f the lines hold only BTN's fold and its raise to 5, so those are the
        // children.
        Assert.Equal(["r:0:f:f:f:f", "r:0:f:f:f:b5"], children.Select(c => c.Id));
        Assert.Equal(NodeType.End, leaf.Type);
        Assert.Equal(0, leaf.ChildCount);
        Assert.Empty(await tree.GetNodeChildren("r:0:f:f:f:b5:c:f", default));
        Assert.Equal(NodeType.Decision, (await tree.GetNode("r:0:f:f:f:b5", default)).Type);
        // No line has LJ calling, so r:0:c is not in the tree and TryGetNode returns null.
        Assert.Null(await tree.TryGetNode("r:0:c", default));
        Assert.Contains("r:0:b5:f:f:f:f:f", await tree.GetAllNodeIds(null, default));
        // This solver browses the given lines and rejects a script solve with
        // NotSupportedException.
        await Assert.ThrowsAsync<NotSupportedException>(() => tree.SolveScript("go", 2, 6, [], new Progress<float>(), default, default));
    }

    [Fact]
    public async Task PreflopTree_GivesActingSeatChipsAndStacks()
    {
        var tree = SixMaxTree();

        var node = await tree.GetNode("r:0:f:f:f:b5", default);
        var starting = await tree.GetStartingStacks(default);

        Assert.Equal(AbsolutePosition.SB, node.ActingPlayerPosition);
        Assert.Equal(ActionType.Raise, node.PlayerAction!.Type);
        // BTN raised to 5 over the blinds: the pot is 5 + 1 + 2 = 8, the size is (5 − 2) / (3 + 2)
        // = 0.6, and BTN's stack is 140 − 5 = 135.
        Assert.Equal(5, node.PlayersChipsOut[AbsolutePosition.BTN]);
        Assert.Equal(2, node.PlayersChipsOut[AbsolutePosition.BB]);
        Assert.Equal(8, node.TotalPot);
        Assert.Equal(0.6f, node.PlayerAction.PercentOfPot, 3);
        Assert.Equal(70 * 2 - 5, node.PlayerStacks[AbsolutePosition.BTN]);
        // Starting stacks are the big-blind stacks times 2: LJ 100 → 200, BTN 70 → 140, BB 50 →
        // 100.
        Assert.Equal(200, starting[AbsolutePosition.LJ]);
        Assert.Equal(140, starting[AbsolutePosition.BTN]);
        Assert.Equal(100, starting[AbsolutePosition.BB]);
        Assert.All(await tree.GetPlayerStrategy("r:0:f:f:f", false, default), o => Assert.Equal(0f, o.ComboFrequencies["AsAh"]));
    }

    [Fact]
    public async Task PreflopTree_PostsItsStraddle()
    {
        var tree = new PreflopTreeSolver(["r:0:f:f:f:f:f:c"], 6, 1, 2, 0, [100, 100, 100, 100, 100, 100], StraddleType.Straddle1);

        var root = await tree.GetNode("r:0", default);

        // Straddle1 has LJ post 4, so HJ acts first and the pot opens at 1 + 2 + 4 = 7.
        Assert.Equal(AbsolutePosition.HJ, root.ActingPlayerPosition);
        Assert.Equal(4, root.PlayersChipsOut[AbsolutePosition.LJ]);
        Assert.Equal(7, root.TotalPot);
    }

    [Fact]
    public void ScriptConfiguration_MergesBetSizesWithinTwelvePercent()
    {
        var configuration = new ScriptConfiguration
        {
            BettingConfigurations = [new()
            {
                MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 50,
                OopFlopBetSizes = ["50", "55"], IpFlopBetSizes = ["50"], OopTurnBetSizes = ["50"], IpTurnBetSizes = ["50"],
                OopRiverBetSizes = ["50"], IpRiverBetSizes = ["50"], OopTurnDonkSizes = ["50"], OopRiverDonkSizes = ["50"],
            }],
            OopRange = [1f], IpRange = [1f], Boards = [["Qs", "Jh", "4d"]], StartingPot = 100, StartingEffStack = 300, MinBetInChips = 2,
        };

        // 55 is within 12% of 50 (55 / 50 = 1.1), so the two sizes merge into one line at 55.
        var lines = ScriptGenerator.GenerateScript(configuration).Split(Environment.NewLine);

        Assert.Contains(lines, l => l.StartsWith("add_line 55 "));
        Assert.DoesNotContain(lines, l => l.StartsWith("add_line 50 "));
    }

    [Fact]
    public void Script_KeepsChecksCallDownsAndRaisesOverEarlierStreets()
    {
        var configuration = new ScriptConfiguration
        {
            BettingConfigurations = [new()
            {
                MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 100,
                OopFlopBetSizes = ["10"], OopTurnBetSizes = ["50"], IpTurnRaiseSizes = ["3m"],
            }],
            OopRange = [1f], IpRange = [1f], Boards = [["Qs", "Jh", "4d"]], StartingPot = 100, StartingEffStack = 1000, MinBetInChips = 2,
            SaveType = SaveType.Flop, SaveDirectory = "my sims",
        };

        var lines = ScriptGenerator.GenerateScript(configuration).Split(Environment.NewLine);

        // Each number is the running total one player has put in since the flop, so checks repeat
        // it: six checks are six zeros.
        Assert.Contains("add_line 0 0 0 0 0 0", lines);
        // Flop bet 10 (10% of 100) and call; turn bet 60 (50% of 120) for 70; raise 3m, three
        // times 60 = 180, for 190; then a call and two river checks at 190.
        Assert.Contains("add_line 10 10 70 190 190 190 190", lines);
        // SaveType.Flop names the save file after the board, inside SaveDirectory.
        Assert.Contains($"skip_if_done \"{Path.Combine("my sims", "QsJh4d.cfr")}\" next", lines);
    }

    [Fact]
    public void BaseSolver_ConvertsRangeLists()
    {
        var combos = BaseSolver.ConvertRangeFloatsToDictionary(Enumerable.Range(0, 1326).Select(i => (float)i).ToList());
        var groups = BaseSolver.ConvertComboGroupFloatsToDictionary(Enumerable.Range(0, 169).Select(i => i / 169f).ToList());
        var expanded = BaseSolver.ConvertComboGroupFloatsToComboFloatsDict(Enumerable.Range(0, 169).Select(i => i == 0 ? 0.5f : 0f).ToList());

        // HandOrder fixes the 1326 combo positions, so the last combo gets 1325; the 169 groups
        // start with AA, so AA gets 0 / 169 = 0.
        Assert.Equal(1325, combos[Poker.PokerHelper.HandOrder[^1]]);
        Assert.Equal(0f, groups["AA"]);
        // AA's 0.5 goes to each of its combos, AsAh included, and the other groups add their
        // combos at 0, making 1326.
        Assert.Equal(1326, expanded.Count);
        Assert.Equal(0.5f, expanded["AsAh"]);
        // A one-entry list is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => BaseSolver.ConvertComboGroupFloatsToComboFloatsDict([1f]));
    }
}

/*
 * Checks the solver-script builders and the node-id helpers of the universal poker interface. Two
 * generators are in play. The instance ScriptGenerator fills in a ScriptConfiguration and appends
 * solver commands. The static one, aliased as Generator, builds a whole tree script and converts
 * bet-size syntax to chips. Node ids such as r:0:c:b30 list the actions street by street, with
 * each b amount counted as the player's total chips in the hand. The helpers turn these ids into
 * labels, actors, per-street chips, stacks and node types.
 */
using Poker.Enums;
using Poker.UniversalPokerInterface;
using Generator = Poker.UniversalPokerInterface.Scripting.ScriptGenerator;

namespace Tests.UniversalPokerInterface;

public class ScriptAndHelpersTests
{
    [Fact]
    public void Convert_RunsTheConverterAndAppendsTheSolverCommands()
    {
        var generator = new ScriptGenerator
        {
            Config = new ScriptConfiguration
            {
                Board = ["Ah", "Kd", "2c"], Pot = 100, EffectiveStacks = 500, Threads = 2, Accuracy = 0.5f, GoSeconds = 10,
                Range0 = [1f, 0.5f], Range1 = [0.25f], FlopConfig_BetSize = "33 75", TurnConfig_BetSize = "50",
            },
        };

        var lines = generator.Convert(false).Split(Environment.NewLine);

        Assert.Contains("set_range OOP 1 0.5", lines);
        Assert.Contains("set_range IP 0.25", lines);
        Assert.Contains("set_board AhKd2c", lines);
        // 33% of the 100 pot is a 33-chip bet, followed by the all-in to the 500 stack.
        Assert.Contains("add_line 33 500", lines);
        // Both players check the flop, then come the 50% turn bet and the all-in.
        Assert.Contains("add_line 0 0 50 500", lines);
        // The solver settings and the go command are the last three lines.
        Assert.Equal(["set_threads 2", "set_accuracy 0.5", "go 10 seconds"], lines[^3..]);
    }

    [Fact]
    public void GenerateScript_WritesSetupTreeLinesAndSaving()
    {
        var script = SolverStandIn.FlopScript().Split(Environment.NewLine);

        // The board is set at index 4, after the setup lines.
        Assert.Equal("set_board AhKd2c", script[4]);
        Assert.Contains("set_pot 0 0 100", script);
        // OOP bets 50% of 100, then moves all-in to the 200 stack. After a check, IP bets 100%,
        // which is 100 chips.
        Assert.Contains("add_line 50 200", script);
        Assert.Contains("add_line 0 100 200", script);
        // Checked down on the flop, turn and river.
        Assert.Contains("add_line 0 0 0 0 0 0", script);
        // Every line ends either with the 200 all-in or with two equal totals, a call or check
        // that closes the action.
        Assert.All(script.Where(l => l.StartsWith("add_line")), l => Assert.True(l.EndsWith(" 200") || l.Split(' ')[^1] == l.Split(' ')[^2]));
        Assert.Equal("wait_for_solver", script[script.ToList().IndexOf("go") + 1]);
        // With SaveType.NONE, a save directory on its own adds no dump_tree or skip_if_done line.
        Assert.DoesNotContain(SolverStandIn.FlopScript(saveDirectory: "sims").Split(Environment.NewLine), l => l.StartsWith("dump_tree") || l.StartsWith("skip_if_done"));
    }

    [Fact]
    public void SizeSyntax_ConvertsToChipTotals()
    {
        // Pot 100, facing nothing: 50% is 50; facing a 30 bet, 3x raises to 90.
        Assert.Equal(50, Generator.ConvertSyntaxSizeToChips(100, 0, 0, "50", 1000, 0, 100, 100, 0, 0));
        Assert.Equal(90, Generator.ConvertSyntaxSizeToChips(100, 30, 0, "3x", 1000, 0, 100, 100, 0, 30));
        // On the turn, with 50 each in from the flop, a 100 bet raised 3m goes to 300 on the street.
        Assert.Equal(350, Generator.ConvertSyntaxSizeToChips(100, 150, 50, "3m", 1000, 0, 100, 100, 100, 100));
        // A 50g size with a 150 stack gives 50.
        Assert.Equal(50, Generator.ConvertSyntaxSizeToChips(100, 0, 0, "50g", 150, 0, 100, 100, 0, 0));
        Assert.Equal(25, Generator.ConvertSyntaxSizeToChips(100, 0, 0, "25c", 1000, 0, 100, 100, 0, 0));
        // With the eighth argument lowered to 60, a 900 bet against a 1000 stack becomes the whole
        // 1000.
        Assert.Equal(1000, Generator.ConvertSyntaxSizeToChips(100, 0, 0, "900", 1000, 0, 100, 60, 0, 0));
        // The sixth argument, 10, lifts a 5-chip bet to 10.
        Assert.Equal(10, Generator.ConvertSyntaxSizeToChips(100, 0, 0, "5", 1000, 10, 100, 100, 0, 0));
        Assert.Throws<ApplicationException>(() => Generator.ConvertSyntaxSizeToChips(100, 0, 0, "bad", 1000, 0, 100, 100, 0, 0));
        // Pot 100, stack 150, two bets: a 50% bet is 50, the pot grows to 200 with 100 left, and a
        // second 50% bet of 100 is all-in. GetGeoSizeNumBets goes the other way and gives 2.
        Assert.Equal(50, Generator.GetGeometricSize(100, 150, 2), 3);
        Assert.Equal(2, Generator.GetGeoSizeNumBets(100, 150, 50), 3);
    }

    [Fact]
    public void NodeIds_GiveLabelsActorsChipsAndTypes()
    {
        // Flop: OOP checks, IP bets 30, OOP calls. Turn Ks: OOP bets to 50 in total and IP raises
        // to 150.
        const string id = "r:0:c:b30:c:Ks:b50:b150";

        // Labels show the player's chips on the street of the action.
        Assert.Equal("RAISE 120", Helpers.GetLastActionLabelFromNodeId(id, 0, 0));
        Assert.Equal("BET 30", Helpers.GetLastActionLabelFromNodeId("r:0:c:b30", 0, 0));
        Assert.Equal("CALL", Helpers.GetLastActionLabelFromNodeId("r:0:c:b30:c", 0, 0));
        Assert.Equal("CHECK", Helpers.GetLastActionLabelFromNodeId("r:0:c", 0, 0));
        // With 100 and 50 already in, the first bet reads as a raise.
        Assert.Equal("RAISE 300", Helpers.GetLastActionLabelFromNodeId("r:0:b300", 100, 50));
        Assert.Equal("", Helpers.GetLastActionLabelFromNodeId("r:0", 0, 0));
        Assert.Equal(["BET 20", "RAISE 60", "RAISE 140", "CALL"], Helpers.GetActionLabelsFromNodeId("r:0:b20:b60:b140:c", 0, 0));
        // On the turn, b86 is 86 in total, 66 more than the 20 from the flop.
        Assert.Equal(["BET 20", "CALL", "BET 66"], Helpers.GetActionLabelsFromNodeId("r:0:b20:c:7c:b86", 0, 0));
        Assert.Equal(RelativePosition.IP, Helpers.LastPlayerToAct(id, false));
        Assert.Equal("OOP", Helpers.NextPlayerToAct(id, false));
        var streets = Helpers.ChipsOutOnStreets(id, 0, 0);
        // The flop has 30 each. The turn has 50 − 30 = 20 for OOP and 150 − 30 = 120 for IP, and
        // IP's stack is 500 − 150 = 350.
        Assert.Equal(30, streets[0]["OOP"]);
        Assert.Equal(30, streets[0]["IP"]);
        Assert.Equal(20, streets[1]["OOP"]);
        Assert.Equal(120, streets[1]["IP"]);
        Assert.Equal(350, Helpers.GetPlayersStackAtNode(RelativePosition.IP, 500, id));
        // A call closes the flop, so a card is dealt next. An all-in call or a fold ends the hand.
        Assert.Equal(NodeType.SPLIT_NODE, Helpers.GetNodeType("r:0:c:b30:c", 500, false, true));
        Assert.Equal(NodeType.END_NODE, Helpers.GetNodeType("r:0:b500:c", 500, false, true));
        Assert.Equal(NodeType.END_NODE, Helpers.GetNodeType("r:0:b30:f", 500, false, true));
        Assert.Equal(NodeType.PLAYER_IP, Helpers.GetNodeType("r:0:c", 500, false, true));
        // IP bet the flop, so an OOP bet on the turn leads into the flop aggressor.
        Assert.True(Helpers.WouldNextBetBeADonk("r:0:c:b30:c:Ks", false));
        Assert.Throws<InvalidOperationException>(() => Helpers.ChipsOutOnStreets("r:0:c:c:Ks", 50, 100));
    }

    [Fact]
    public void ClosestChild_MatchesTheActionAndNearestSize()
    {
        Node Child(string action) => new() { Id = "r:0:" + action, Board = [] };
        var children = new[] { Child("f"), Child("c"), Child("b250"), Child("b600") };

        Assert.Equal("r:0:c", Helpers.GetClosestMatchingChildNode(ActionType.Check, 0, children, 100, 2).Id);
        Assert.Equal("r:0:f", Helpers.GetClosestMatchingChildNode(ActionType.Fold, 0, children, 100, 2).Id);
        Assert.Equal("r:0:b600", Helpers.GetClosestMatchingChildNode(ActionType.Raise, 11, children, 100, 2).Id);
        // All-in maps to the call symbol c.
        Assert.Equal("c", Helpers.GetUpiActionSymbol(ActionType.AllIn));
    }

    [Fact]
    public void CategoryGroups_AverageTheStrategyOverTheRange()
    {
        var categories = new List<int> { 1, 1, 2 };
        var range = new List<float> { 1, 3, 0 };

        // Category 1 covers combos 0 and 1, whose weights 1 + 3 give 4. AKs has four suited
        // combos.
        Assert.Equal([0, 1], Helpers.HandIndexesInHandCategoryGroup(categories, range)[1]);
        Assert.Equal(4f, Helpers.WeightForCategoryGroup(categories, range)[1]);
        Assert.Equal(4, Helpers.ComboIndexesFromComboGroup("AKs").Count);
    }
}

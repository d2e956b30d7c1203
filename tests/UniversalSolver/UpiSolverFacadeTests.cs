/*
 * Tests the Poker.UniversalSolver UpiSolver facade, which answers with table seats where the tree
 * has OOP and IP. LoadHeadsUpFlop solves the flop script with the Poker.UniversalPokerInterface
 * UpiSolver, dumps the tree to a temporary file and loads it through a SimFile that names two
 * seats; the first three tests browse that tree. Another test hands a generated script to the
 * facade's own solve, and the last loads a raw sim with no solver process.
 */
using Poker.Enums;
using Poker.UniversalSolver;
using Tests.UniversalPokerInterface;
using StandIn = Tests.UniversalPokerInterface.SolverStandIn;

namespace Tests.UniversalSolver;

public class UpiSolverFacadeTests
{
    private static async Task<UpiSolver> LoadHeadsUpFlop()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "flop.cfr");
        // The process solver is disposed before the facade opens its own process on the dumped
        // file.
        using (var process = new Poker.UniversalPokerInterface.UpiSolver(StandIn.Path()))
        {
            await process.SolveScriptAsync(StandIn.FlopScript(), new SynchronousProgress(_ => { }));
            await process.DumpTree(file, Poker.UniversalPokerInterface.UpiSolver.DumpTreeType.full);
        }

        var solver = new UpiSolver(StandIn.Path(), SimFileType.PioSolver);
        var simFile = new SimFile(file, "flop", SimFileType.PioSolver, false, 2, [AbsolutePosition.SB, AbsolutePosition.BB], 2);
        Assert.True(await solver.LoadSim(simFile, default));
        return solver;
    }

    [Fact]
    public async Task LoadedSim_GivesNodesInTablePositions()
    {
        var solver = await LoadHeadsUpFlop();

        var root = await solver.GetNode("r:0", default);
        var bet = await solver.GetNode("r:0:c:b100", default);
        var children = await solver.GetNodeChildren("r:0", default);

        Assert.True(await solver.IsActivated());
        Assert.Equal(NodeType.Decision, root.Type);
        // The seat listed second in the SimFile takes OOP's turns, so BB acts first on the flop.
        Assert.Equal(AbsolutePosition.BB, root.ActingPlayerPosition);
        Assert.Null(root.PlayerAction);
        Assert.Equal([""], root.Flags);
        Assert.Equal(AbsolutePosition.BB, bet.ActingPlayerPosition);
        // After the check SB bets 100 and keeps 100 of its 200; the main pot stays at the starting
        // 100, the total is 200, and the bet is 100% of the pot.
        Assert.Equal(100, bet.PlayersChipsOut[AbsolutePosition.SB]);
        Assert.Equal(100, bet.PlayerStacks[AbsolutePosition.SB]);
        Assert.Equal(200, bet.PlayerStacks[AbsolutePosition.BB]);
        Assert.Equal(100, bet.MainPot);
        Assert.Equal(200, bet.TotalPot);
        Assert.Equal(ActionType.Bet, bet.PlayerAction!.Type);
        Assert.Equal(1f, bet.PlayerAction.PercentOfPot);
        // Children keep the solver's order, with the check last.
        Assert.Equal(["r:0:b200", "r:0:b50", "r:0:c"], children.Select(c => c.Id));
        Assert.Equal(ActionType.Check, children[2].PlayerAction!.Type);
        Assert.Null(await solver.TryGetNode("r:7", default));
        Assert.Contains("r:0:b50:c:7s:c", await solver.GetAllNodeIds(null, default));
        Assert.Equal(200, (await solver.GetStartingStacks(default))[AbsolutePosition.SB]);
    }

    [Fact]
    public async Task CallClosingTheFlop_IsASizelessSplit()
    {
        var solver = await LoadHeadsUpFlop();

        var call = await solver.GetNode("r:0:b50:c", default);
        var strategy = await solver.GetPlayerStrategy("r:0:b50", true, default);

        Assert.Equal(NodeType.Split, call.Type);
        Assert.Null(call.ActingPlayerPosition);
        Assert.Equal(ActionType.Call, call.PlayerAction!.Type);
        // OOP's 50 bet, once called, closes the flop: the pot is 100 + 50 + 50 = 200 and nobody is
        // to act.
        Assert.Equal(200, call.TotalPot);
        // IP facing the bet shows raise, call and fold in the solver's child order.
        Assert.Equal([ActionType.Raise, ActionType.Call, ActionType.Fold], strategy.Select(s => s.PlayerAction.Type));
        Assert.Equal(1f / 3, strategy[1].ComboFrequencies["7s7c"], 4);
        // The 77 group reads the same 1/3 as its combo 7s7c.
        Assert.Equal(1f / 3, strategy[1].ComboGroupFrequencies["77"], 4);
        Assert.True(strategy[1].ComboEvs["AsAc"] > strategy[1].ComboEvs["7s7c"]);
        // A Split node has no strategy to give and throws ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => solver.GetPlayerStrategy("r:0:b50:c", false, default));
    }

    [Fact]
    public async Task Ranges_AreGivenBySeat()
    {
        var solver = await LoadHeadsUpFlop();

        var range = await solver.GetPlayerRangeAtNode(AbsolutePosition.BB, "r:0:b50", default);
        var groups = await solver.GetPlayerComboGroupRangeAtNode(AbsolutePosition.SB, "r:0:c", default);

        Assert.Equal(1f / 3, range["7s7c"], 4);
        // AhAd is blocked by the Ah on the board.
        Assert.Equal(0f, range["AhAd"]);
        // SB has not acted yet at r:0:c, so its 77 group is still whole at 1.
        Assert.Equal(1f, groups["77"], 4);
    }

    [Fact]
    public async Task SolvedScript_IsQueriedFromItsRoot()
    {
        var betting = new Poker.UniversalPokerInterface.Scripting.BettingConfiguration
        {
            MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 50,
            OopFlopBetSizes = ["50"], IpFlopBetSizes = ["50"], OopTurnBetSizes = ["50"], IpTurnBetSizes = ["50"],
            OopRiverBetSizes = ["50"], IpRiverBetSizes = ["50"], OopTurnDonkSizes = ["50"], OopRiverDonkSizes = ["50"],
        };
        var script = Poker.UniversalSolver.Scripting.ScriptGenerator.GenerateScript(
            [betting], StandIn.FullRange(), StandIn.FullRange(), [["Qs", "Jh", "4d"]], 60, 300, 2, 0, 0, SaveType.None);
        var solver = new UpiSolver(StandIn.Path(), SimFileType.PioSolver);
        var reports = new List<float>();

        // Progress may deliver its reports after the await returns, so reports is not asserted;
        // with BTN and CO named, CO acts first at the root and all six seats get a stack.
        await solver.SolveScript(script, 2, 6, [AbsolutePosition.BTN, AbsolutePosition.CO], new Progress<float>(reports.Add), default, default);
        var root = await solver.GetNode("r:0", default);

        Assert.Contains("build_tree", script.Split(Environment.NewLine));
        Assert.Contains(script.Split(Environment.NewLine), l => l.StartsWith("add_line ") && l.EndsWith(" 300"));
        Assert.Equal(AbsolutePosition.CO, root.ActingPlayerPosition);
        Assert.Equal(["Qs", "Jh", "4d"], root.Board);
        Assert.Equal(6, root.PlayerStacks.Count);
        Assert.Equal(SimFileType.PioSolver, solver.SimFile!.FileType);
    }

    [Fact]
    public async Task RawSimInMemory_IsBrowsedThroughTheFacade()
    {
        var solver = new UpiSolver(SimFileType.BelrirelPost);
        var simFile = new SimFile(UpiSolverRawTests.RawSim(), "raw", SimFileType.BelrirelPost, false, 6, [AbsolutePosition.BTN, AbsolutePosition.BB], 2);

        Assert.True(await solver.LoadSim(simFile, default));
        var bet = await solver.GetNode("r:0:b50", default);

        // With no solver process, IsActivated and Activate both report false.
        Assert.False(await solver.IsActivated());
        Assert.False(await solver.Activate("key"));
        Assert.Equal(AbsolutePosition.BTN, bet.ActingPlayerPosition);
        // BB, listed second, bets 50 first and keeps 450, having started from 500.
        Assert.Equal(50, bet.PlayersChipsOut[AbsolutePosition.BB]);
        Assert.Equal(450, bet.PlayerStacks[AbsolutePosition.BB]);
        Assert.Equal(0.75f, (await solver.GetPlayerRangeAtNode(AbsolutePosition.BB, "r:0:b50", default))["3c2c"]);
        // PioSolver needs a solver path and throws ArgumentException without one.
        Assert.Throws<ArgumentException>(() => new UpiSolver(SimFileType.PioSolver));
    }
}

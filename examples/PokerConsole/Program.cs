// Usage: dotnet run --project examples/PokerConsole -- [board] [hrc-file]
using Poker;
using Poker.Hrc;
using Poker.PokerClient;
using Poker.Enums;
using Poker.UniversalPokerInterface;
using Poker.UniversalSolver;
using Poker.UniversalPokerInterface.Scripting;

var board = args.Length > 0 ? args[0] : "Kh7h2c";
var flop = board[..6];
Console.WriteLine($"Board {board}: {PokerHelper.GetFlopPairedness(flop)}, {PokerHelper.GetFlopTone(flop)}, {PokerHelper.GetFlopSuitedness(flop)}");
var values = BoardEvaluator.GetHandValues(board);
foreach (var group in values.MadeHandValues.GroupBy(v => v.Value).OrderByDescending(g => g.Key))
{
    Console.WriteLine($"  {group.Key,-14} {group.Count(),4} combos, e.g. {group.First().Key}");
}

if (args.Length > 1)
{
    var hrc = new HrcSolver();
    hrc.LoadSim(args[1]);
    var root = hrc.GetNode("r:0")!;
    Console.WriteLine($"HRC root {root.Id}, {root.Player} to act:");
    foreach (var option in hrc.GetStrategy(root.Id))
    {
        Console.WriteLine($"  {option.ActionType} {option.ActionAmount}: {option.Frequencies.Average():P1} of hands");
    }
}

// Solve the board (flop to river) on the solver stand-in built beside this example.
var betting = new BettingConfiguration { MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 100,
    OopFlopBetSizes = ["50"], IpFlopBetSizes = ["75"], OopTurnBetSizes = ["75"], IpTurnBetSizes = ["75"], OopRiverBetSizes = ["75"], IpRiverBetSizes = ["75"] };
var range = Enumerable.Repeat(1f, 1326).ToArray();
var script = Poker.UniversalPokerInterface.Scripting.ScriptGenerator.GenerateScript(
    [betting], range, range, [PokerHelper.GetCardsFromString(board)], 100, 500, 10, 0, 0, Poker.UniversalPokerInterface.SaveType.NONE);
var standInPath = Path.Combine(AppContext.BaseDirectory, "SolverStandIn");
var simPath = Path.Combine(Path.GetTempPath(), "PokerConsole.cfr");
using (var solver = new Poker.UniversalPokerInterface.UpiSolver(standInPath))
{
    await solver.SolveScriptAsync(script, new Progress<float>());
    var full = (await solver.GetFullNode("r:0"))!;
    Console.WriteLine($"Solved {board}; root strategy of {full.ActingPlayerPosition}:");
    for (int i = 0; i < full.ActingPlayer.Strategy.Count; i++)
    {
        Console.WriteLine($"  {full.ActingPlayer.StrategyActionLabels[i],-10} {full.ActingPlayer.Strategy[i].Average():P1}");
    }

    await solver.DumpTree(simPath, Poker.UniversalPokerInterface.UpiSolver.DumpTreeType.full);
}

// Open the saved sim through the solver facade, heads-up, and print a node in table seats.
IUniversalSolver facade = new Poker.UniversalSolver.UpiSolver(standInPath, Poker.UniversalSolver.SimFileType.PioSolver);
await facade.LoadSim(new SimFile(simPath, "example", Poker.UniversalSolver.SimFileType.PioSolver, false, 2, [AbsolutePosition.SB, AbsolutePosition.BB], 2), default);
var node = await facade.GetNode("r:0:c", default);
Console.WriteLine($"Node {node.Id}: {node.ActingPlayerPosition} to act, pot {node.TotalPot}, stacks {string.Join(", ", node.PlayerStacks)}");
facade.Dispose();

Console.WriteLine($"Open poker client: {PokerClientDetector.GetOpenPokerClients() ?? "none"}");

// Usage: dotnet run --project examples/PokerConsole -- [board] [hrc-file]
using Poker;
using Poker.Hrc;
using Poker.PokerClient;
using Poker.Enums;
using Poker.UniversalPokerInterface;
using Poker.UniversalSolver;
using Poker.UniversalPokerInterface.Scripting;

// The board string must hold at least the three flop cards, which is six characters; otherwise the
// slice below throws ArgumentOutOfRangeException.
var board = args.Length > 0 ? args[0] : "Kh7h2c";
var flop = board[..6];
Console.WriteLine($"Board {board}: {PokerHelper.GetFlopPairedness(flop)}, {PokerHelper.GetFlopTone(flop)}, {PokerHelper.GetFlopSuitedness(flop)}");
var values = BoardEvaluator.GetHandValues(board);
// Groups print in descending value order, and First() cannot fail because GroupBy never yields an
// empty group.
foreach (var group in values.MadeHandValues.GroupBy(v => v.Value).OrderByDescending(g => g.Key))
{
    Console.WriteLine($"  {group.Key,-14} {group.Count(),4} combos, e.g. {group.First().Key}");
}

if (args.Length > 1)
{
    var hrc = new HrcSolver();
    hrc.LoadSim(args[1]);
    // The ! only silences the null warning, so a sim without an r:0 node fails with a
    // NullReferenceException on root.Id.
    var root = hrc.GetNode("r:0")!;
    Console.WriteLine($"HRC root {root.Id}, {root.Player} to act:");
    foreach (var option in hrc.GetStrategy(root.Id))
    {
        // Average() is an unweighted mean over the listed frequencies, so frequencies 1, 0, 0, 0
        // print 25.0% whatever the range weights are.
        Console.WriteLine($"  {option.ActionType} {option.ActionAmount}: {option.Frequencies.Average():P1} of hands");
    }
}

// Solve the board (flop to river) on the solver stand-in built beside this example.
var betting = new BettingConfiguration { MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 100,
    OopFlopBetSizes = ["50"], IpFlopBetSizes = ["75"], OopTurnBetSizes = ["75"], IpTurnBetSizes = ["75"], OopRiverBetSizes = ["75"], IpRiverBetSizes = ["75"] };
// Every combo gets the same weight, and this one array serves as both players' ranges.
var range = Enumerable.Repeat(1f, 1326).ToArray();
var script = Poker.UniversalPokerInterface.Scripting.ScriptGenerator.GenerateScript(
    [betting], range, range, [PokerHelper.GetCardsFromString(board)], 100, 500, 10, 0, 0, Poker.UniversalPokerInterface.SaveType.NONE);
var standInPath = Path.Combine(AppContext.BaseDirectory, "SolverStandIn");
var simPath = Path.Combine(Path.GetTempPath(), "PokerConsole.cfr");
// The dump must finish inside the using block, before the solver is disposed, because the facade
// below reads the file it writes.
using (var solver = new Poker.UniversalPokerInterface.UpiSolver(standInPath))
{
    await solver.SolveScriptAsync(script, new Progress<float>());
    var full = (await solver.GetFullNode("r:0"))!;
    Console.WriteLine($"Solved {board}; root strategy of {full.ActingPlayerPosition}:");
    for (int i = 0; i < full.ActingPlayer.Strategy.Count; i++)
    {
        // This is the range-weighted share of the action. With weights 1 and 1 and frequencies 1
        // and 0, the weighted sum is 1; divided by the total weight of 2, it prints as 50.0%.
        var share = full.ActingPlayer.Strategy[i].Zip(full.ActingPlayer.Range, (frequency, weight) => frequency * weight).Sum() / full.ActingPlayer.Range.Sum();
        Console.WriteLine($"  {full.ActingPlayer.StrategyActionLabels[i],-10} {share:P1}");
    }

    await solver.DumpTree(simPath, Poker.UniversalPokerInterface.UpiSolver.DumpTreeType.full);
}

// Open the saved sim through the solver facade, heads-up, and print a node in table seats.
IUniversalSolver facade = new Poker.UniversalSolver.UpiSolver(standInPath, Poker.UniversalSolver.SimFileType.PioSolver);
await facade.LoadSim(new SimFile(simPath, "example", Poker.UniversalSolver.SimFileType.PioSolver, false, 2, [AbsolutePosition.SB, AbsolutePosition.BB], 2), default);
var node = await facade.GetNode("r:0:c", default);
Console.WriteLine($"Node {node.Id}: {node.ActingPlayerPosition} to act, pot {node.TotalPot}, stacks {string.Join(", ", node.PlayerStacks)}");
// The node read above is a plain Node object and stays usable after the facade is disposed.
facade.Dispose();

// Load the user settings and show the node on a table model, in big blinds.
Belrirel.Ui.Core.User.UserConfig.Startup();
// Reading SETTINGS_FILE_PATH for the first time also creates its folder.
Console.WriteLine($"Settings from {Belrirel.Ui.Core.Globals.SETTINGS_FILE_PATH}: bet sizes as {Belrirel.Ui.Core.User.UserConfig.Settings.BetSizeDisplayType}");
var table = new Belrirel.Ui.Core.Models.PokerTableModel();
table.SetupTable(2, node.PlayerStacks, AbsolutePosition.BB);
// LastActingPlayer is set to BB for any node. Each seat's chips out is looked up by key, so a seat
// with a stack but no chips-out entry throws KeyNotFoundException.
table.Update(new GameState
{
    NodeId = node.Id, BbInChips = 2, MainPot = node.MainPot, TotalPot = node.TotalPot, Board = node.Board, ActingPlayerPosition = node.ActingPlayerPosition,
    LastActingPlayer = AbsolutePosition.BB, LastAction = node.PlayerAction,
    Players = node.PlayerStacks.Select(s => new GameStatePlayer { AbsolutePosition = s.Key, ChipsInStack = s.Value, ChipsOut = node.PlayersChipsOut[s.Key], IsActingPlayer = s.Key == node.ActingPlayerPosition }).ToList(),
}, true);
foreach (var player in table.Players.Where(p => p.AbsolutePosition != null))
{
    // The action label is appended only when it is not null.
    Console.WriteLine($"  seat {player.SeatNumber} {player.Username}: {player.ChipStack} bb{(player.IsActing ? ", to act" : "")}{(player.ActionLabel is { } label ? ", " + label : "")}");
}

// Prints "none" when the detector returns null.
Console.WriteLine($"Open poker client: {PokerClientDetector.GetOpenPokerClients() ?? "none"}");

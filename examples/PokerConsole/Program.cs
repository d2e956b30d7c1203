// Usage: dotnet run --project examples/PokerConsole -- [board] [hrc-file]
using Poker;
using Poker.Hrc;
using Poker.PokerClient;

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

Console.WriteLine($"Open poker client: {PokerClientDetector.GetOpenPokerClients() ?? "none"}");

// Stand-in for the bet-size converter (Resources/converter.exe) that
// Poker.UniversalPokerInterface.ScriptGenerator.Convert runs. It reads the "#Tag#value" lines on
// standard input and prints a solver script: ranges, board, pot, stack and one add_line for each
// flop bet size given and each OOP turn bet size after a checked flop (pot percents), each line
// ending all-in, then build_tree.
using System.Globalization;

var tags = new Dictionary<string, string>();
string? line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split('#');
    if (parts.Length >= 3)
    {
        tags[parts[1]] = parts[2];
    }
}

string Tag(string name) => tags.TryGetValue(name, out var value) ? value.Trim() : "";
IEnumerable<float> Sizes(string name) =>
    Tag(name).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s.TrimEnd('%'), CultureInfo.InvariantCulture));

if (!int.TryParse(Tag("Pot"), out var pot) || !int.TryParse(Tag("EffectiveStacks"), out var stack))
{
    Console.Error.WriteLine("Pot and EffectiveStacks are required");
    return 1;
}

Console.WriteLine("set_range OOP " + Tag("Range0"));
Console.WriteLine("set_range IP " + Tag("Range1"));
Console.WriteLine("set_board " + Tag("Board").Replace(" ", ""));
Console.WriteLine($"set_pot 0 0 {pot}");
Console.WriteLine($"set_eff_stack {stack}");
Console.WriteLine("clear_lines");
foreach (var size in Sizes("FlopConfig.BetSize"))
{
    Console.WriteLine($"add_line {Math.Min(stack, (int)Math.Round(pot * size / 100))} {stack}");
}

foreach (var size in Sizes("FlopConfigIP.BetSize"))
{
    Console.WriteLine($"add_line 0 {Math.Min(stack, (int)Math.Round(pot * size / 100))} {stack}");
}

foreach (var size in Sizes("TurnConfig.BetSize"))
{
    Console.WriteLine($"add_line 0 0 {Math.Min(stack, (int)Math.Round(pot * size / 100))} {stack}");
}

Console.WriteLine("build_tree");
return 0;


/*
 * Helpers for tests that run the SolverStandIn program copied into the test output folder, or that
 * need a ready-made flop script. Path returns the program itself, or, when switches are given, a
 * new shell script that execs the program with those switches. FlopScript passes full ranges and
 * one small betting configuration to the static ScriptGenerator.
 */
using Poker.UniversalPokerInterface.Scripting;

namespace Tests.UniversalPokerInterface;

/// <summary>Starts the solver stand-in built beside the tests, optionally through a script passing a switch.</summary>
public static class SolverStandIn
{
    public static string Path(string? switches = null)
    {
        var exe = System.IO.Path.Combine(AppContext.BaseDirectory, "SolverStandIn");
        if (switches == null)
        {
            return exe;
        }

        // Each call makes its own temporary folder, so scripts with different switches never
        // overwrite each other.
        var script = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "solver.sh");
        // exec replaces the shell, so the started process becomes the program itself.
        File.WriteAllText(script, $"#!/bin/sh\nexec \"{exe}\" {switches}\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return script;
    }

    /// <summary>
    /// A weight of 1 for each of the 1326 two-card combos.
    /// </summary>
    public static float[] FullRange() => Enumerable.Repeat(1f, 1326).ToArray();

    /// <summary>A flop script: OOP may bet 50% of the pot, IP may bet 100%, and either may raise all-in.</summary>
    public static string FlopScript(string board = "AhKd2c", float goSeconds = -1, float accuracy = 0.5f, string saveDirectory = "") =>
        global::Poker.UniversalPokerInterface.Scripting.ScriptGenerator.GenerateScript(
            [new BettingConfiguration
            {
                MinSpr = 0, MaxSpr = 100, AllinThresholdCurrentStack = 100, AllinThresholdStartingStack = 100,
                AddAllinIfLessThanPercentOfPot = 1000, OopAddAllinFlop = true, IpAddAllinFlop = true, OopAddAllinRiver = true, IpAddAllinRiver = true,
                OopFlopBetSizes = ["50"], IpFlopBetSizes = ["100"], OopFlopRaiseSizes = [], IpFlopRaiseSizes = [],
                OopTurnBetSizes = ["50"], IpTurnBetSizes = ["50"], OopRiverBetSizes = ["50"], IpRiverBetSizes = ["50"],
            }],
            FullRange(), FullRange(), [global::Poker.PokerHelper.GetCardsFromString(board)], 100, 200, 10, 0, 0, global::Poker.UniversalPokerInterface.SaveType.NONE,
            accuracy: accuracy, goSeconds: goSeconds, saveDirectory: saveDirectory);
}

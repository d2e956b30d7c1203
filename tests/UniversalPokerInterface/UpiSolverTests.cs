/*
 * Exercises UpiSolver against the process at SolverStandIn.Path, where command-line switches
 * choose the protocol version or an activation prompt. Each test opens its own solver in a using
 * block and drives it through either a script solve or a loaded tree file. It then checks the
 * parsed nodes, strategies, ranges, EVs and frequencies by hand index in Helpers.HAND_ORDER. Tests
 * that read a tree first call SolvedTreeFile, which solves the flop script in a separate solver
 * and dumps it to a temporary file. Where sync and async variants overlap they are compared, and
 * one test repeats the numeric round trips under a comma-decimal culture.
 */
using System.Globalization;
using Poker.Enums;
using Poker.UniversalPokerInterface;

namespace Tests.UniversalPokerInterface;

public class UpiSolverTests
{
    [Fact]
    public void Start_ReadsTheBannerOfEitherProtocol()
    {
        using var v2 = new UpiSolver(SolverStandIn.Path());
        using var v1 = new UpiSolver(SolverStandIn.Path("--v1"));

        Assert.True(v2.IsVersion2);
        Assert.False(v1.IsVersion2);
        Assert.False(v2.NeedsActivation);
        Assert.Equal("is_ready ok!", v1.SendCommand("is_ready").Trim());
        // /bin/true exits without printing a banner, so the constructor has no protocol to read
        // and throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new UpiSolver("/bin/true"));
    }

    [Fact]
    public void Activation_IsAskedForAndRefused()
    {
        using var solver = new UpiSolver(SolverStandIn.Path("--activation"));

        Assert.True(solver.NeedsActivation);
        // The --activation switch makes the solver ask for a key, and this key is refused.
        Assert.False(solver.Activate("any key"));
    }

    [Fact]
    public async Task SolveScript_ReportsProgressUntilTheSolverStops()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        var reports = new List<float>();

        // SynchronousProgress puts every report in the list before the await completes, so the
        // assertions below see the whole sequence.
        await solver.SolveScriptAsync(SolverStandIn.FlopScript(), new SynchronousProgress(reports.Add));

        Assert.True(reports.Count > 3);
        Assert.True(reports.Last() <= 0.5f);
        // Matching the descending sort means no report is larger than the one before it.
        Assert.Equal(reports.OrderByDescending(r => r), reports);
        // The last progress value equals the exploitability that calc_results gives afterwards, so
        // progress is read as exploitability.
        Assert.Equal(reports.Last(), (await solver.CalcResultsAsync()).ExploitableFor);
        Assert.Equal(200, await solver.ShowEffectiveStackAsync());
    }

    [Fact]
    public async Task SolveScript_StopsWhenAsked()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        using var stop = new CancellationTokenSource();

        // Accuracy 0 sets a target the solve is not expected to reach, so the first report cancels
        // the token, and the await then returns instead of throwing.
        await solver.SolveScriptAsync(SolverStandIn.FlopScript(accuracy: 0), new SynchronousProgress(_ => stop.Cancel()), stop.Token);

        // After a cancelled solve the tree is still built and can be queried.
        Assert.Equal(NodeType.OOP_DEC, (await solver.ShowNodeAsync("r:0")).Type);
    }

    [Fact]
    public async Task SolveScript_LeavesAScriptWithoutBoardAsItIs()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());

        // The stand-in builds postflop trees only: the script reaches it and its solve fails there.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            solver.SolveScriptAsync("set_pot 0 0 100\nbuild_tree\ngo", new SynchronousProgress(_ => { })));
        // The failure comes back as InvalidOperationException carrying the solver's own error
        // text.
        Assert.Contains("NO TREE BUILT", error.Message);
    }

    [Theory]
    [InlineData("")]
    [InlineData("--v1")]
    public void LoadedTree_IsWalkedThroughTheSynchronousCommands(string switches)
    {
        // SolvedTreeFile solves and dumps with the default protocol, and the same file is then
        // loaded under both protocols.
        var file = SolvedTreeFile();
        using var solver = new UpiSolver(SolverStandIn.Path(switches == "" ? null : switches));

        Assert.True(solver.LoadTree(file));
        var root = solver.ShowNode("r:0");
        var children = solver.ShowChildren("r:0");
        var strategy = solver.ShowStrategy("r:0");
        var range = solver.ShowRange(RelativePosition.OOP, "r:0:b50");
        var turn = solver.ShowNode("r:0:c:c:7s");

        Assert.Equal(NodeType.OOP_DEC, root.Type);
        Assert.Equal(["Ah", "Kd", "2c"], root.Board);
        Assert.Equal(100, root.StartingPot);
        // Children come in the solver's order, the largest bet first and the check last;
        // children[1] is the 50 bet, so OOP has 50 in and the pot is 100 + 50 = 150.
        Assert.Equal(["r:0:b200", "r:0:b50", "r:0:c"], children.Select(c => c.Id));
        Assert.Equal(50, children[1].OOPChipsInvested);
        Assert.Equal(150, children[1].CurrentPot);
        Assert.Equal(3, strategy.Length);
        // Strategy has one row per child, each indexed by HAND_ORDER; 7s7c holds 1/3 in the first
        // row, and OOP's range after the 50 bet shows the same 1/3.
        int sevens = Helpers.HAND_ORDER.IndexOf("7s7c");
        Assert.Equal(1f / 3, strategy[0][sevens], 4);
        Assert.Equal(1f / 3, range[sevens], 4);
        // AhAd shares the Ah with the board, so it weighs 0 in the range.
        Assert.Equal(0f, range[Helpers.HAND_ORDER.IndexOf("AhAd")]);
        Assert.Equal(NodeType.OOP_DEC, turn.Type);
        // The card in the id is appended to the flop board as the turn.
        Assert.Equal(["Ah", "Kd", "2c", "7s"], turn.Board);
        Assert.Equal(200, solver.ShowEffectiveStack());
        // The synchronous SendCommand hands back the solver's ERROR reply as text instead of
        // throwing.
        Assert.Contains("ERROR", solver.SendCommand("show_node r:9"));
    }

    [Fact]
    public async Task LoadedTree_GivesEvsResultsCategoriesAndFullNodes()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        // LoadTreeAsync is fed the dumped file's bytes here rather than its path.
        Assert.True(await solver.LoadTreeAsync(await File.ReadAllBytesAsync(SolvedTreeFile())));

        var ev = await solver.CalcEvAsync(RelativePosition.OOP, "r:0");
        var folded = await solver.CalcEvAsync(RelativePosition.IP, "r:0:b50:f", 50);
        var results = await solver.CalcResultsAsync();
        var categories = await solver.ShowCategoriesAsync(["Ah", "Kd", "2c"]);
        var full = (await solver.GetFullNode("r:0:c"))!;

        int aces = Helpers.HAND_ORDER.IndexOf("AsAc"), sevens = Helpers.HAND_ORDER.IndexOf("7s7c");
        // EVs are indexed by HAND_ORDER: the aces are worth more than the sevens, and both are
        // positive.
        Assert.True(ev[aces] > ev[sevens] && ev[sevens] > 0);
        Assert.Equal(50, folded[sevens]);
        // The two players' EVs add up to the starting pot of 100.
        Assert.Equal(100, results.EvOop + results.EvIp, 1);
        // On Ah Kd 2c, AsAc makes three aces, so categories[0] marks it as a set.
        Assert.Equal((int)MadeHandValue.Set, categories[0][aces]);
        Assert.Equal(RelativePosition.IP, full.ActingPlayerPosition);
        Assert.Equal(["b200", "b100", "c"], full.PlayerIP.StrategySubnodesLabels);
        Assert.Equal(["BET 200", "BET 100", "CHECK"], full.PlayerIP.StrategyActionLabels);
        Assert.Equal(3, full.PlayerIP.StrategyHandEvs.Count);
        // IP acts at r:0:c, so the full node carries IP's labels, action names and one EV list per
        // action, while OOP's strategy is null.
        Assert.Null(full.PlayerOOP.Strategy);
        Assert.Equal(100, full.TotalPot);
        // TryShowNode returns null for an unknown id, while an unknown command makes
        // SendCommandAsync throw ApplicationException.
        Assert.Null(await solver.TryShowNode("r:0:x"));
        await Assert.ThrowsAsync<ApplicationException>(() => solver.SendCommandAsync("no_such_command"));
    }

    [Fact]
    public async Task ShowAllFreqs_ReportsEachActionsShareOfTheRange()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        await solver.LoadTreeAsync(SolvedTreeFile());

        // Frequencies are keyed by child id, each being the share of the range at the parent that
        // takes that action.
        var frequencies = await solver.ShowAllFreqsAsync("all");

        Assert.Equal(1f / 3, frequencies["r:0:c"], 3);
        Assert.Equal(1f / 3, frequencies["r:0:b50:c"], 3);
        // 0.5 here against 1/3 above fits an even split over two actions instead of three.
        Assert.Equal(0.5f, frequencies["r:0:b50:b200:c"], 3);
    }

    [Theory]
    [InlineData("")]
    [InlineData("--v1")]
    public async Task RiverTree_ListsEveryLineFrequencyAndStrategy(string switches)
    {
        using var solver = new UpiSolver(SolverStandIn.Path(switches == "" ? null : switches));
        await solver.SolveScriptAsync(SolverStandIn.FlopScript("AhKd2c7s3h"), new SynchronousProgress(_ => { }));

        var lines = await solver.ShowAllLines();
        // Decision nodes are picked out by querying each line's type, one show_node per line.
        var decisions = lines.Where(id => solver.ShowNode(id).Type is NodeType.OOP_DEC or NodeType.IP_DEC).ToList();
        var frequencies = solver.ShowAllFreqs("all");

        Assert.Contains("r:0:b50:c", lines);
        // PrintAllStrats gives one entry per decision node, and ShowAllFreqs one frequency per
        // child of a decision node, so both counts are matched against these sums.
        Assert.Equal(decisions.Count, solver.PrintAllStrats().Count);
        Assert.Equal(decisions.Sum(id => solver.ShowNode(id).ChildCount), frequencies.Count);
        // The sync and async frequency queries return equal dictionaries.
        Assert.Equal(frequencies, await solver.ShowAllFreqsAsync("all"));
    }

    [Fact]
    public async Task SetStrategy_IsShownAndNodesLock()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        await solver.SolveScriptAsync(SolverStandIn.FlopScript("AhKd2c7s3h"), new SynchronousProgress(_ => { }));
        // Three rows of 1326 weights each: the first row is 1 for every hand, the other two are 0.
        var allCheck = Enumerable.Range(0, 3).Select(child => (IList<float>)Enumerable.Repeat(child == 0 ? 1f : 0f, 1326).ToList()).ToList();

        Assert.Equal("set_strategy ok!", await solver.SetStrategy("r:0", allCheck));
        Assert.Equal("set_strategy ok!", await solver.SetStrategy("r:0", 1, Enumerable.Repeat(0.25f, 1326).ToList()));
        var strategy = await solver.ShowStrategyAsync("r:0");

        // Rows come back in reverse of how they were set: the all-ones first row is the last row
        // shown, the check, and the 0.25 set at index 1 stays in the middle. Setting one row
        // leaves the others alone, so hand 0 reads 0, 0.25, 1.
        Assert.Equal([0f, 0.25f, 1f], strategy.Select(row => row[0]));
        // With every hand checking, the check's frequency is 1.
        Assert.Equal(1f, solver.ShowAllFreqs("all")["r:0:c"], 3);
        Assert.Equal("lock_node ok!", await solver.LockNode("r:0"));
    }

    [Fact]
    public async Task TurnTree_LinesAreGivenByStreet()
    {
        using var solver = new UpiSolver(SolverStandIn.Path());
        await solver.SolveScriptAsync(SolverStandIn.FlopScript("AhKd2c7s"), new SynchronousProgress(_ => { }));

        var turn = await solver.ShowAllLines(Street.Turn);
        var river = await solver.ShowAllLines(Street.River);

        Assert.Contains("r:0:c:c", turn);
        Assert.DoesNotContain("r:0:c:c", river);
        Assert.Contains("r:0:c:c:3h:c", river);
        // Turn and river lines together make up every line, and a tree that starts on the turn has
        // no flop lines.
        Assert.Equal((await solver.ShowAllLines()).Count, turn.Count + river.Count);
        Assert.Empty(await solver.ShowAllLines(Street.Flop));
    }

    [Fact]
    public async Task Numbers_AreReadAndWrittenWithAPeriodUnderACommaCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes 0.25 as 0,25; the solver's numbers must still be parsed and written with a
        // period.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var solver = new UpiSolver(SolverStandIn.Path());
            var reports = new List<float>();
            await solver.SolveScriptAsync(SolverStandIn.FlopScript("AhKd2c7s3h"), new SynchronousProgress(reports.Add));

            Assert.True(reports.Last() <= 0.5f);
            Assert.Equal(100, (await solver.CalcResultsAsync()).EvOop + (await solver.CalcResultsAsync()).EvIp, 1);
            // NaN entries are dropped before taking Max.
            Assert.InRange((await solver.CalcEvAsync(RelativePosition.OOP, "r:0")).Where(ev => !float.IsNaN(ev)).Max(), 1, 100);
            Assert.Equal("set_strategy ok!", await solver.SetStrategy("r:0", 1, Enumerable.Repeat(0.25f, 1326).ToList()));
            Assert.Equal(0.25f, (await solver.ShowStrategyAsync("r:0"))[1][0]);
        }
        finally
        {
            // Restores the thread's culture so later tests on it run under the culture they
            // expect.
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// Blocks with Wait so that synchronous tests can call it; every call solves again and writes
    /// into a new temporary directory.
    /// </summary>
    private static string SolvedTreeFile()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "flop tree.cfr");
        using var solver = new UpiSolver(SolverStandIn.Path());
        solver.SolveScriptAsync(SolverStandIn.FlopScript(), new SynchronousProgress(_ => { })).Wait();
        solver.DumpTree(file, UpiSolver.DumpTreeType.full).Wait();
        return file;
    }
}

/// <summary>Reports on the caller's thread, unlike Progress, so a test sees every report before the solve returns.</summary>
public class SynchronousProgress(Action<float> report) : IProgress<float>
{
    /// <summary>
    /// Calls the action on the reporting thread, before Report returns.
    /// </summary>
    public void Report(float value) => report(value);
}

/*
 * Tests of HrcSolver that write an HRC sim by hand into bytes and load it either from a temporary
 * file or straight from the array. WriteHrcFile lays out the header, one gzip block per entry of
 * Blocks, an uncompressed terminal block, an index of each block's id with its start and end
 * offsets, and finally the index's own offset. The Blocks table is the single source for both the
 * file and the expected strategies, frequencies and ranges in the tests.
 */
using System.IO.Compression;
using Poker.Enums;
using Poker.Hrc;

namespace Tests.Hrc;

public class HrcSolverTests
{
    /// <summary>
    /// One value per preflop combo group; every range, EV and strategy row has this length.
    /// </summary>
    private const int Hands = 169;

    // Node blocks: (id, acting player index, range, actions, EV rows, stored strategy rows).
    private static readonly (string Id, int Player, float Range, string[] Actions, int Evs, float[][] Strategies)[] Blocks =
    [
        ("r:0", 0, 1f, ["F", "C", "R25"], 3, [Row(0.25f), Row(0.25f), Row(0.5f)]),
        ("r:0:c", 1, 1f, ["X"], 1, []),
        ("r:0:b25", 1, 1f, ["F", "C"], 2, [Row(0.75f)]),
    ];

    /// <summary>
    /// Every group gets the same value, so the first element of a row read back stands for all of
    /// them.
    /// </summary>
    private static float[] Row(float value) => Enumerable.Repeat(value, Hands).ToArray();

    /// <summary>Writes the layout LoadSim reads: header, gzip node blocks, a plain terminal block and the index.</summary>
    private static byte[] WriteHrcFile(int seats = 2)
    {
        using var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(2); // file version
        writer.Write(0); // meta
        writer.Write(150); // pot
        writer.Write(seats);
        // Seat 0 gets 10000 and each later seat 2000 less, so two seats get 10000 and 8000.
        for (int seat = 0; seat < seats; seat++) writer.Write(10000 - 2000 * seat);
        writer.Write(100); // bb
        writer.Write(50); // sb
        writer.Write(0); // ante
        writer.Write(0f); // rake
        writer.Write(0); // rake cap
        writer.Write((int)StraddleType.Off);

        var index = new List<(string, long, long)>();
        foreach (var block in Blocks)
        {
            // Flush so that the start offset taken next counts every byte written so far.
            writer.Flush();
            long start = stream.Position;
            // leaveOpen keeps the MemoryStream usable after the gzip stream is disposed. Leaving
            // this inner block finishes the compressed data, so the end offset taken below covers
            // the whole block.
            using (var gzip = new GZipStream(stream, CompressionLevel.Fastest, leaveOpen: true))
            using (var node = new BinaryWriter(gzip))
            {
                node.Write(block.Player);
                foreach (var f in Row(block.Range)) node.Write(f);
                node.Write(block.Actions.Length);
                foreach (var a in block.Actions) node.Write(a);
                node.Write(block.Evs);
                // EV row e is filled with e + 1, so the root's third action (raise 25) has an EV
                // of 3.
                for (int e = 0; e < block.Evs; e++) foreach (var f in Row(e + 1)) node.Write(f);
                // There may be fewer stored strategy rows than actions: r:0:c has none, and
                // r:0:b25 has one for its two actions.
                node.Write(block.Strategies.Length);
                foreach (var s in block.Strategies) foreach (var f in s) node.Write(f);
            }

            index.Add((block.Id, start, stream.Position));
        }

        long terminalStart = stream.Position;
        // The tests expect r:0:c:x to be listed as r:0:c:c by GetAllNodeIds.
        string[] terminals = ["r:0:f", "r:0:c:x", "r:0:b25:f", "r:0:b25:c"];
        writer.Write(terminals.Length);
        foreach (var t in terminals) writer.Write(t);
        writer.Flush();
        // The terminal block is written as plain data and is indexed under terminal_nodes like any
        // node.
        index.Add(("terminal_nodes", terminalStart, stream.Position));

        long indexStart = stream.Position;
        writer.Write(index.Count);
        foreach (var (id, start, end) in index)
        {
            writer.Write(id);
            writer.Write(start);
            writer.Write(end);
        }

        // The footer holds the index's start offset followed by a zero long.
        writer.Write(indexStart);
        writer.Write(0L);
        writer.Flush();
        return stream.ToArray();
    }

    private static HrcSolver LoadFromFile()
    {
        // The file is deleted right after loading, so each test's later queries rely on what
        // LoadSim kept.
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, WriteHrcFile());
        var solver = new HrcSolver();
        Assert.True(solver.LoadSim(path));
        File.Delete(path);
        return solver;
    }

    [Fact]
    public void LoadSim_ReadsHeaderAndNodeIds()
    {
        var solver = LoadFromFile();

        Assert.Equal(150, solver.Sim!.Pot);
        // Decision ids come first in index order, then the terminal ids.
        Assert.Equal(["r:0", "r:0:c", "r:0:b25", "r:0:f", "r:0:c:c", "r:0:b25:f", "r:0:b25:c"], solver.GetAllNodeIds());
        // Two seats map to SB and BB with the stacks written by WriteHrcFile.
        Assert.Equal(new Dictionary<AbsolutePosition, float> { [AbsolutePosition.SB] = 10000, [AbsolutePosition.BB] = 8000 },
            solver.GetStartingStacks().Result);
    }

    [Fact]
    public void Root_HasItsPlayerChildrenAndStoredStrategy()
    {
        var solver = LoadFromFile();

        var root = solver.GetNode("r:0")!;
        var strategy = solver.GetStrategy("r:0");

        Assert.Equal(AbsolutePosition.SmallBlind, root.Player);
        Assert.Equal(NodeType.PlayerDecision, root.Type);
        Assert.Equal(["r:0:f", "r:0:c", "r:0:b25"], root.ChildrenIds);
        Assert.Equal([ActionType.Fold, ActionType.Call, ActionType.Raise], strategy.Select(s => s.ActionType));
        // The R25 token becomes a raise with an amount of 25.
        Assert.Equal(25, strategy[2].ActionAmount);
        Assert.Equal(0.5f, strategy[2].Frequencies[0]);
        Assert.Equal(3f, strategy[2].Evs[0]);
        // A second lookup returns the same node object.
        Assert.Same(root, solver.GetNode("r:0"));
    }

    [Fact]
    public void Children_AreDecisionsOrTerminalNodes()
    {
        var solver = LoadFromFile();

        var children = solver.GetNodeChildren("r:0");

        Assert.Equal(["r:0:f", "r:0:c", "r:0:b25"], children.Select(c => c.Id));
        Assert.Equal([NodeType.EndNode, NodeType.PlayerDecision, NodeType.PlayerDecision], children.Select(c => c.Type));
        // The check after the call is expected as a split node, not an end node.
        Assert.Equal(NodeType.SplitNode, solver.GetNodeChildren("r:0:c").Single().Type);
        Assert.Empty(solver.GetStrategy("r:0:f"));
        Assert.Null(solver.GetNode("r:9"));
    }

    [Fact]
    public void UnstoredLastAction_GetsTheRemainingFrequency()
    {
        var solver = LoadFromFile();

        var strategy = solver.GetStrategy("r:0:b25");

        Assert.Equal(AbsolutePosition.BB, solver.GetNode("r:0:b25")!.Player);
        // Only the fold row (0.75) is stored, so the call gets 1 − 0.75 = 0.25.
        Assert.Equal(0.25f, strategy[1].Frequencies[0], 4);
        Assert.Equal(1f, solver.GetStrategy("r:0:c").Single().Frequencies[0], 4);
    }

    [Fact]
    public void PlayerRange_IsNarrowedByTheActionTaken()
    {
        var solver = LoadFromFile();

        // SB starts at 1 and raises with frequency 0.5, so its range at r:0:b25 is 0.5 for every
        // group. BB has not acted yet, so its range stays at 1.
        Assert.All(solver.GetPlayerComboGroupRangeAtNode(AbsolutePosition.SB, "r:0:b25"), f => Assert.Equal(0.5f, f));
        Assert.All(solver.GetPlayerComboGroupRangeAtNode(AbsolutePosition.BB, "r:0"), f => Assert.Equal(1f, f));
        Assert.All(solver.GetPlayerComboGroupRangeAtNode(AbsolutePosition.BB, "r:0:b25"), f => Assert.Equal(1f, f));
    }

    [Fact]
    public void LoadSim_AgainAnswersFromTheNewFileAlone()
    {
        var solver = new HrcSolver();
        // With three seats, player 0 is BTN. Loading the two-seat file after it must leave exactly
        // that file's 7 ids, with SB as the root player.
        Assert.True(solver.LoadSim(WriteHrcFile(3)));
        Assert.Equal(AbsolutePosition.BTN, solver.GetNode("r:0")!.Player);

        Assert.True(solver.LoadSim(WriteHrcFile()));

        Assert.Equal(7, solver.GetAllNodeIds().Count);
        Assert.Equal(AbsolutePosition.SB, solver.GetNode("r:0")!.Player);
    }
}

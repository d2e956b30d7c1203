/*
 * Tests UpiSolverRaw, which loads a solved tree from a gzip-compressed binary dump and answers
 * node, range, strategy and EV queries from memory. RawSim writes a small tree by hand: OOP checks
 * or bets 50 on the flop, IP answers, and one turn card follows check-check. Every combo gets the
 * same value, so each expected number can be worked out by hand. The tests check node types,
 * rebuilt strategies, ranges narrowed along a line, EVs averaged over both strategies, dealt turn
 * cards and the unsupported process commands.
 */
using System.IO.Compression;
using Poker.Enums;
using Poker.UniversalPokerInterface;

namespace Tests.UniversalPokerInterface;

public class UpiSolverRawTests
{
    private const int Combos = 1326;
    /// <summary>
    /// Every node id in the dump, whether decision, split or end node.
    /// </summary>
    private static readonly string[] Ids =
        ["r", "r:0", "r:0:c", "r:0:b50", "r:0:c:c", "r:0:c:b50", "r:0:b50:f", "r:0:b50:c", "r:0:c:b50:f", "r:0:c:b50:c", "r:0:c:c:Kh"];

    /// <summary>
    /// One value for each of the 1326 combos.
    /// </summary>
    private static float[] Filled(float value) => Enumerable.Repeat(value, Combos).ToArray();

    /// <summary>Writes a gzip file in the layout LoadTreeAsync reads; the last child's strategy of r:0 is left out.</summary>
    internal static byte[] RawSim()
    {
        using var output = new MemoryStream();
        // The inner using block disposes the GZipStream before output.ToArray, so its final
        // compressed block is written.
        using (var gzip = new GZipStream(output, CompressionLevel.Fastest))
        using (var writer = new BinaryWriter(gzip))
        {
            // Five result floats; the last one, 1.5, is read back as ExploitableFor.
            foreach (var result in new[] { 40f, 60f, 41f, 61f, 1.5f }) writer.Write(result);
            // BinaryWriter writes strings with a length prefix.
            writer.Write("Ah Kd 2c");
            writer.Write(500); // effective stack
            writer.Write(0);
            writer.Write(0);
            writer.Write(100); // pot
            // OOP's starting range is 1 for every combo and IP's is 0.5.
            foreach (var f in Filled(1f)) writer.Write(f);
            foreach (var f in Filled(0.5f)) writer.Write(f);
            writer.Write(string.Join(' ', Ids));

            // Decision nodes in id order: r:0 (one of two stored), r:0:c, r:0:b50, r:0:c:b50, r:0:c:c:Kh (no children).
            writer.Write(5);
            (int Stored, float Value)[] strategies = [(1, 0.25f), (2, 0.5f), (2, 0.5f), (2, 0.5f), (0, 0f)];
            // Each node writes how many child strategies it stores, then that many blocks of 1326
            // floats.
            foreach (var (stored, value) in strategies)
            {
                writer.Write(stored);
                for (int s = 0; s < stored; s++) foreach (var f in Filled(value)) writer.Write(f);
            }

            // EVs of the split and end nodes, OOP then IP, in id order.
            for (int player = 0; player < 2; player++)
            {
                foreach (var id in new[] { "r:0:c:c", "r:0:b50:f", "r:0:b50:c", "r:0:c:b50:f", "r:0:c:b50:c" })
                {
                    // Fold ends are worth 10 to OOP and 20 to IP. Every other end and split node
                    // is worth 40 to both players.
                    foreach (var f in Filled(id.EndsWith('f') ? 10f * (player + 1) : 40f)) writer.Write(f);
                }
            }
        }

        return output.ToArray();
    }

    [Fact]
    public async Task LoadTree_ReadsNodesAndFillsTheLastStrategy()
    {
        var solver = new UpiSolverRaw();
        Assert.True(await solver.LoadTreeAsync(RawSim()));

        var root = solver.ShowNode("r:0");
        var strategy = solver.ShowStrategy("r:0");

        Assert.Equal(NodeType.OOP_DEC, root.Type);
        Assert.Equal(2, root.ChildCount);
        Assert.Equal(NodeType.IP_DEC, solver.ShowNode("r:0:b50").Type);
        Assert.Equal(NodeType.END_NODE, solver.ShowNode("r:0:b50:f").Type);
        // After betting 50, OOP has 50 chips invested.
        Assert.Equal(50, solver.ShowNode("r:0:b50").OOPChipsInvested);
        // Reversed: the rebuilt last child (b50, 0.75) comes first.
        Assert.Equal(0.75f, strategy[0][0]);
        Assert.Equal(0.25f, strategy[1][0]);
        // The effective stack comes straight from the dump header.
        Assert.Equal(500, solver.ShowEffectiveStack());
        Assert.Equal(1.5f, solver.CalcResults().ExploitableFor);
        // An unknown id gives null instead of throwing.
        Assert.Null(await solver.TryShowNode("r:0:x"));
    }

    [Fact]
    public async Task Boards_FollowEachNodesOwnId()
    {
        var solver = new UpiSolverRaw();
        await solver.LoadTreeAsync(RawSim());

        Assert.Equal(["Ah", "Kd", "2c"], solver.ShowNode("r:0").Board);
        // The board grows by the card named in the node's id.
        Assert.Equal(["Ah", "Kd", "2c", "Kh"], solver.ShowNode("r:0:c:c:Kh").Board);
    }

    [Fact]
    public async Task Ranges_AreNarrowedDownTheLine()
    {
        var solver = new UpiSolverRaw();
        await solver.LoadTreeAsync(RawSim());

        Assert.Equal(1f, solver.ShowRange(RelativePosition.OOP, "r:0")[0]);
        // OOP bets with 0.75, so 1 × 0.75 = 0.75. IP keeps 0.5 until it acts, and calling half
        // gives 0.25. OOP checks with 0.25 and calls half of that, giving 0.125.
        Assert.Equal(0.75f, solver.ShowRange(RelativePosition.OOP, "r:0:b50")[0]);
        Assert.Equal(0.5f, solver.ShowRange(RelativePosition.IP, "r:0:b50")[0]);
        Assert.Equal(0.25f, solver.ShowRange(RelativePosition.IP, "r:0:b50:c")[0]);
        Assert.Equal(0.25f, solver.ShowRange(RelativePosition.OOP, "r:0:c:b50")[0]);
        Assert.Equal(0.125f, solver.ShowRange(RelativePosition.OOP, "r:0:c:b50:c")[0]);
    }

    [Fact]
    public async Task Evs_WalkTheTreeByBothStrategies()
    {
        var solver = new UpiSolverRaw();
        await solver.LoadTreeAsync(RawSim());

        // IP facing the bet folds or calls half the time: 0.5 * 10 + 0.5 * 40.
        Assert.Equal(25f, (await solver.CalcEvAsync(RelativePosition.OOP, "r:0:b50"))[0], 3);
        Assert.Equal(30f, solver.CalcEv(RelativePosition.OOP, "r:0:b50:f", 20)[0], 3);
        // IP decides here: half folds (20), half calls (40).
        Assert.Equal(30f, solver.CalcEv(RelativePosition.IP, "r:0:b50")[0], 3);
    }

    [Fact]
    public async Task SplitNode_DealsEveryCardLeft()
    {
        var solver = new UpiSolverRaw();
        await solver.LoadTreeAsync(RawSim());

        var children = solver.ShowChildren("r:0:c:c");

        // 52 cards minus the three on the board leaves 49 turn cards, even though only Kh appears
        // in the id list. Each child has a four-card board.
        Assert.Equal(49, children.Length);
        Assert.All(children, c => Assert.Equal(4, c.Board.Count));
        Assert.Equal(NodeType.OOP_DEC, children[0].Type);
        // Children come in the same reversed order as the strategy.
        Assert.Equal(["r:0:b50", "r:0:c"], solver.ShowChildren("r:0").Select(c => c.Id));
    }

    [Fact]
    public void ProcessCommands_AreNotSupported()
    {
        var solver = new UpiSolverRaw();

        // Activate returns false, and commands that would need a solver process throw
        // NotSupportedException.
        Assert.False(solver.Activate("key"));
        Assert.Throws<NotSupportedException>(() => solver.SendCommand("is_ready"));
        Assert.Throws<NotSupportedException>(() => solver.PrintAllStrats());
    }
}

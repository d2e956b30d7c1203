/*
 * Reads a preflop solver file held in memory and serves its game-tree nodes on demand. LoadSim
 * parses the header into Sim, then follows an Int64 stored 16 bytes before the end of the file to
 * an index that maps node IDs to byte ranges, plus a block listing terminal node IDs. GetNode
 * decodes one gzip-compressed decision node from its offset, or builds a terminal node from its ID
 * alone, and caches the result. GetNodeChildren, GetStrategy and GetPlayerComboGroupRangeAtNode
 * all go through GetNode, so LoadSim must run before them.
 */
using System.IO.Compression;
using System.Runtime.InteropServices;
using Poker.Enums;

namespace Poker.Hrc;

/// <summary>
/// Represents a solver for Hold'em Resources (HRC) game trees.
/// </summary>
public class HrcSolver
{
    /// <summary>
    /// Holds the whole file; GetNode opens a fresh stream over it at each decision node's start
    /// offset.
    /// </summary>
    private byte[]? _data;
    /// <summary>
    /// Cache of nodes built so far, searched linearly by Id; cleared on each LoadSim so nodes from
    /// an earlier file are not returned.
    /// </summary>
    private List<Node> _nodes = new List<Node>();
    /// <summary>
    /// Indexed decision node IDs followed by terminal node IDs; used to check that an ID exists and
    /// to find children by prefix.
    /// </summary>
    private List<string> _allNodeIds = new List<string>();

    /// <summary>
    /// Gets the simulation data.
    /// </summary>
    public RawSim? Sim;

    /// <summary>
    /// Maps a node ID to its start and end offsets in _data; the key "terminal_nodes" marks the
    /// block of terminal IDs rather than a node.
    /// </summary>
    private Dictionary<string, (long Start, long End)>? _nodeOffsetLookup;

    /// <summary>
    /// Loads simulation data from a file.
    /// </summary>
    /// <param name="filePath">The path of the simulation file.</param>
    /// <returns>True if the simulation data was loaded successfully; otherwise, false.</returns>
    public bool LoadSim(string filePath)
    {
        // The whole file is read into memory because GetNode later seeks into the raw bytes by
        // offset.
        var data = File.ReadAllBytes(filePath);
        return LoadSim(data);
    }

    /// <summary>
    /// Loads simulation data from a byte array.
    /// </summary>
    /// <param name="data">The byte array containing the simulation data.</param>
    /// <returns>True if the simulation data was loaded successfully; otherwise, false.</returns>
    public bool LoadSim(byte[] data)
    {
        // All per-file state is reset here, and the offset index is replaced further down, so
        // loading a second file starts clean.
        _data = data;
        Sim = new RawSim();
        _nodes.Clear();
        _allNodeIds.Clear();

        using var memoryStream = new MemoryStream(data);
        using var stream = new BufferedStream(memoryStream);
        using var reader = new BinaryReader(stream);

        // Header fields are read in fixed order; the second Int32 is not used, but reading it
        // keeps the following fields aligned.
        var fileVersion = reader.ReadInt32();

        var meta = reader.ReadInt32();
        Sim.Pot = reader.ReadInt32();

        // An Int32 count is followed by one Int32 stack per seat; GetStartingStacks pairs stack i
        // with the i-th position from GetAbsolutePositions.
        var stackCount = reader.ReadInt32();
        List<int> stacks = new List<int>();

        for (int i = 0; i < stackCount; i++)
        {
            stacks.Add(reader.ReadInt32());
        }

        Sim.Stacks = stacks.ToArray();

        Sim.Bb = reader.ReadInt32();
        Sim.Sb = reader.ReadInt32();
        Sim.Ante = reader.ReadInt32();
        Sim.Rake = reader.ReadSingle();
        Sim.RakeCap = reader.ReadInt32();
        // Files below version 2 carry no straddle field, so StraddleType keeps its default value.
        if (fileVersion >= 2)
        {
            Sim.StraddleType = (StraddleType)reader.ReadInt32();
        }

        Console.WriteLine($"Straddle is: {Sim.StraddleType}");
        Console.WriteLine($"Pot is: {Sim.Pot}");

        _nodeOffsetLookup = new Dictionary<string, (long Start, long End)>();

        // The Int64 at 16 bytes before the end gives the index's offset; the last 8 bytes are not
        // read here.
        stream.Seek(-16, SeekOrigin.End);
        long offsetLocation = reader.ReadInt64();
        stream.Seek(offsetLocation, SeekOrigin.Begin);

        // Each index entry is a length-prefixed BinaryReader string and two Int64 offsets; a
        // duplicate ID makes Add throw.
        var count = reader.ReadInt32();

        for (var i = 0; i < count; i++)
        {
            var nodeId = reader.ReadString();
            var start = reader.ReadInt64();
            var end = reader.ReadInt64();

            _nodeOffsetLookup.Add(nodeId, (start, end));
        }

        // The "terminal_nodes" entry must exist, or the indexer throws KeyNotFoundException.
        var terminalNodesInfo = _nodeOffsetLookup["terminal_nodes"];

        var startTerminalNodes = terminalNodesInfo.Start;
        // The block spans End minus Start bytes and holds an Int32 count followed by that many
        // strings.
        var compressedTerminalData = new byte[terminalNodesInfo.End - startTerminalNodes];

        stream.Seek(startTerminalNodes, SeekOrigin.Begin);
        stream.Read(compressedTerminalData, 0, compressedTerminalData.Length);

        using var terminalNodeStream = new MemoryStream(compressedTerminalData);
        using var terminalReader = new BinaryReader(terminalNodeStream);

        var terminalNodeCount = terminalReader.ReadInt32();
        var terminalNodeIds = new List<string>();

        for (var i = 0; i < terminalNodeCount; i++)
        {
            // Any 'x' or 'X' becomes 'c', so a terminal ID such as "r:x" becomes "r:c", matching
            // the child IDs GetNode builds, where 'X' is also mapped to 'c'.
            terminalNodeIds.Add(terminalReader.ReadString().Replace("x", "c", StringComparison.OrdinalIgnoreCase));
        }

        // Decision IDs come first, in dictionary enumeration order, and terminal IDs follow.
        _allNodeIds.AddRange(_nodeOffsetLookup.Keys.Where(k => k != "terminal_nodes"));
        _allNodeIds.AddRange(terminalNodeIds);

        // Every completed path returns true; malformed data throws rather than returning false.
        return true;
    }

    /// <summary>
    /// Gets a node with the specified ID.
    /// </summary>
    /// <param name="nodeId">The ID of the node.</param>
    /// <returns>The node with the specified ID, or null if not found.</returns>
    public Node? GetNode(string nodeId)
    {
        // Sim is null until LoadSim has run.
        if (_nodes == null || Sim == null) return null;

        var existingNode = _nodes.FirstOrDefault(n => n.Id == nodeId);

        if (existingNode != null)
        {
            return existingNode;
        }

        if (_nodeOffsetLookup == null)
        {
            return null;
        }

        // An ID missing from the index but present in _allNodeIds is terminal and is built from
        // its ID alone, with no range, strategy or children.
        if (!_nodeOffsetLookup.TryGetValue(nodeId, out var nodeOffsets))
        {
            if (!_allNodeIds.Contains(nodeId))
            {
                return null;
            }

            // Replays the ID's actions to count the players still in; more than one gives a
            // SplitNode and exactly one an EndNode.
            var positions = GetPositionInfoFromNodeId(nodeId);
            var playerCount = positions.Positions.Count;

            var terminalNode = new Node
            {
                Id = nodeId,
                Pot = Sim.Pot,
                Street = Street.Preflop,
                Type = playerCount > 1 ? NodeType.SplitNode : NodeType.EndNode,
            };

            _nodes.Add(terminalNode);
            return terminalNode;
        }

        var startRead = nodeOffsets.Start;

        // The stream is positioned at the node's start so GZipStream decompresses only this node's
        // data; the end offset is not used.
        using var stream = new MemoryStream(_data!);
        stream.Position = startRead;

        using var gZipData = new GZipStream(stream, CompressionMode.Decompress);
        using var reader = new BinaryReader(gZipData);

        // The decompressed layout is an Int32 player index, a range row, an Int32 action count
        // with that many strings, counted EV rows, then counted strategy rows.
        var playerIndex = reader.ReadInt32();
        // Every range, EV and strategy row in the file holds one value per preflop hand class, in
        // this fixed order.
        var range = new float[PokerHelper.TWO_CARD_COMBO_GROUP_COUNT];

        for (int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
        {
            range[i] = reader.ReadSingle();
        }

        int actionCount = reader.ReadInt32();

        var actions = new List<string>();

        for (int i = 0; i < actionCount; i++)
        {
            actions.Add(reader.ReadString());
        }

        int evCount = reader.ReadInt32();

        List<List<float>> evs = new List<List<float>>(evCount);

        for (int j = 0; j < evCount; j++)
        {
            evs.Add(new List<float>());

            for (int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
            {
                evs[j].Add(reader.ReadSingle());
            }
        }

        int strategyCount = reader.ReadInt32();
        List<List<float>> strategies = new List<List<float>>(strategyCount);

        for (int j = 0; j < strategyCount; j++)
        {
            strategies.Add(new List<float>());

            for (int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
            {
                strategies[j].Add(reader.ReadSingle());
            }
        }

        // With one strategy row fewer than EV rows, the last action's row is derived as 1 minus
        // the others; fold 0.25 and call 0.5 give 0.25, and classes with zero range get 0.
        if (strategies.Count < evs.Count)
        {
            List<float> lastSection = new List<float>(PokerHelper.TWO_CARD_COMBO_GROUP_COUNT);
            for (int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
            {
                if (range[i] == 0)
                {
                    lastSection.Add(0);
                }
                else
                {
                    var sum = strategies.Sum(s => s[i]);
                    lastSection.Add(1 - sum);
                }
            }

            strategies.Add(lastSection);
        }

        reader.Close();
        gZipData.Close();
        stream.Close();

        // The file's player index selects a seat from the position list for this player count and
        // straddle type.
        var absolutePositions = PokerHelper.GetAbsolutePositions(Sim.Stacks.Length, Sim.StraddleType);
        var actingPlayer = absolutePositions[playerIndex];

        var childrenIds = new List<string>();

        foreach (var action in actions)
        {
            // A child ID is the parent ID plus ":" and the action with 'R' mapped to 'b' and 'X'
            // to 'c', lowercased; parent "r" with action "R250" gives "r:b250".
            childrenIds.Add(nodeId + ":" + action
                .Replace("R", "b")
                .Replace("X", "c")
                .ToLowerInvariant());
        }

        List<PlayerActionOption> options = new List<PlayerActionOption>();

        // Action i, EV row i and strategy row i describe the same option, so there must be at
        // least as many actions as strategy rows.
        for (int i = 0; i < strategies.Count; i++)
        {
            var strategy = strategies[i];
            var ev = evs[i];

            var type = actions[i].ToUpperInvariant();
            float amount = 0;

            // A 'B' or 'R' is followed by an integer amount, so "R250" gives 250; a non-integer
            // suffix makes int.Parse throw.
            if (type.StartsWith('B') || type.StartsWith('R'))
            {
                amount = int.Parse(type.Substring(1, type.Length - 1));
            }

            // The type comes from the file's own letter, so "R250" is a Raise here even though its
            // child ID uses 'b'.
            ActionType actionType = type.ToLowerInvariant()[0] switch
            {
                'f' => ActionType.Fold,
                'x' => ActionType.Check,
                'c' => ActionType.Call,
                'b' => ActionType.Bet,
                'r' => ActionType.Raise,
                _ => throw new Exception("Unknown action type")
            };

            PlayerActionOption option = new PlayerActionOption
            {
                ActionAmount = amount,
                ActionType = actionType,
                Evs = ev.ToList(),
                Frequencies = strategy.ToList(),
                NodeId = childrenIds[i]
            };

            options.Add(option);
        }

        // A node decoded from the file is always a PlayerDecision.
        var node = new Node
        {
            ActingPlayerRange = range.ToList(),
            ActingPlayerStrategy = options,
            ChildrenIds = childrenIds,
            Id = nodeId,
            Player = actingPlayer,
            Pot = Sim.Pot,
            Street = Street.Preflop,
            Type = NodeType.PlayerDecision,
        };

        _nodes.Add(node);

        return node;
    }

    /// <summary>
    /// Gets a list of all node IDs.
    /// </summary>
    /// <returns>A list of all node IDs.</returns>
    public List<string> GetAllNodeIds()
    {
        // Returns a copy, so callers cannot change the solver's list.
        return _allNodeIds.ToList();
    }

    /// <summary>
    /// Gets the children nodes of a node with the specified ID.
    /// </summary>
    /// <param name="id">The ID of the node.</param>
    /// <returns>A list of the children nodes.</returns>
    public List<Node> GetNodeChildren(string id)
    {
        // A child has exactly one more ':' segment than id. Children are ordered by the first
        // letter of that segment (r, 0, f, x, c, b); any other letter makes the switch throw.
        var childIds = _allNodeIds
            .Where(n => n.StartsWith(id + ":")
                && n.Split(':').Length == id.Split(':').Length + 1)
            .ToList()
            .OrderBy(childId => childId.Split(':').Last()[0] switch
            {
                'r' => 0,
                '0' => 1,
                'f' => 2,
                'x' => 3,
                'c' => 4,
                'b' => 5,
            })
            .ThenBy(childId =>
            {
                // Bets are then ordered by numeric size, so "b250" comes before "b1000", which a
                // string sort would reverse.
                if (childId.Split(':').Last()[0] != 'b') return 0;
                var betSizeStr = childId.Split(':').Last();
                return float.Parse(betSizeStr.Substring(1, betSizeStr.Length - 1));
            })
            .ToList();

        var retVal = new List<Node>();

        foreach (var childId in childIds)
        {
            // Each child ID comes from _allNodeIds, so GetNode can resolve it.
            retVal.Add(GetNode(childId)!);
        }

        return retVal;
    }

    /// <summary>
    /// Gets the player's combo group range at the specified node.
    /// </summary>
    /// <param name="playerPosition">The position of the player.</param>
    /// <param name="id">The ID of the node.</param>
    /// <returns>A list of floats representing the player's combo group range.</returns>
    public List<float> GetPlayerComboGroupRangeAtNode(AbsolutePosition playerPosition, string id)
    {
        var node = GetNode(id);

        if (node == null)
        {
            return new List<float>();
        }

        // The acting player's own range is stored on the node.
        if (node.Player == playerPosition)
        {
            return node.ActingPlayerRange;
        }

        // Walks toward the root by dropping the last segment. At the nearest node where the player
        // acted, that range is scaled by the frequency of the option leading toward id; range 0.8
        // and frequency 0.5 give 0.4.
        var splitNodeIdParts = id.Split(':').ToList();

        string lastNodeId = "";
        string parentId;

        while (true)
        {
            parentId = string.Join(':', splitNodeIdParts);

            // The walk stops at the root ID "r" without checking it; if the player never acted
            // along the path, the full range is returned.
            if (parentId == "r")
            {
                break;
            }

            var parentNode = GetNode(parentId)!;

            if (parentNode.Player == playerPosition)
            {
                var parentRange = parentNode.ActingPlayerRange;

                // The option's NodeId equals the child ID built in GetNode, so it matches the
                // segment path just removed.
                var takenOption = GetStrategy(parentId)
                    .First(s => s.NodeId == lastNodeId);

                var childRange = new List<float>();

                for (int i = 0; i < takenOption.Frequencies.Count; i++)
                {
                    var freq = takenOption.Frequencies[i];
                    childRange.Add(parentRange[i] * freq);
                }

                return childRange;
            }

            lastNodeId = parentId;
            splitNodeIdParts.RemoveAt(splitNodeIdParts.Count - 1);
        }

        // Full range is 1.0 for each hand class.
        var retVal = new List<float>(PokerHelper.TWO_CARD_COMBO_GROUP_COUNT);

        for (int j = 0; j < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; j++)
        {
            retVal.Add(1);
        }

        return retVal;
    }

    /// <summary>
    /// Gets the strategy options for a node with the specified ID.
    /// </summary>
    /// <param name="nodeId">The ID of the node.</param>
    /// <returns>A list of PlayerActionOption objects representing the strategy options.</returns>
    public List<PlayerActionOption> GetStrategy(string nodeId)
    {
        // The ID must resolve to a node; options are sorted by ActionType value, then by amount.
        var node = GetNode(nodeId)!;

        if (node.Type != NodeType.PlayerDecision)
        {
            return new List<PlayerActionOption>();
        }

        return node!.ActingPlayerStrategy
            .OrderBy(s => (int)s.ActionType)
            .ThenBy(s => s.ActionAmount)
            .ToList();
    }

    /// <summary>
    /// Gets the starting stacks for each player asynchronously.
    /// </summary>
    /// <returns>A task representing the asynchronous operation, containing a dictionary of absolute positions and stack sizes.</returns>
    public Task<Dictionary<AbsolutePosition, float>> GetStartingStacks()
    {
        // Requires LoadSim first; the task is already complete when returned.
        var absPositions = PokerHelper.GetAbsolutePositions(Sim!.Stacks!.Length, Sim.StraddleType);

        Dictionary<AbsolutePosition, float> stacks = new Dictionary<AbsolutePosition, float>();

        for (int i = 0; i < Sim.Stacks.Length; i++)
        {
            int stack = Sim.Stacks[i];
            var position = absPositions[i];
            stacks.Add(position, stack);
        }

        return Task.FromResult(stacks);
    }

    /// <summary>
    /// Replays a node ID to find the players still in and who acts next. "R" and "0" segments are
    /// skipped (the root "r" is uppercased first). An "F" removes the current player, so the next
    /// player moves into that index; other actions advance the index, which wraps to 0. With [A, B,
    /// C], "F" then "C" leaves [B, C] and C to act.
    /// </summary>
    private (List<AbsolutePosition> Positions,
             AbsolutePosition? Player) GetPositionInfoFromNodeId(string nodeId)
    {
        var playerCount = Sim!.Stacks!.Length;
        var livePositions = PokerHelper.GetAbsolutePositions(playerCount, Sim.StraddleType);
        nodeId = nodeId.ToUpperInvariant();

        var actions = nodeId.Split(':');
        int playerIndex = 0;

        foreach (var action in actions)
        {
            if (action == "R" || action == "0") continue;

            // A segment with card matches resets the turn to index 0; with more than one match,
            // heads-up order becomes BigBlind then SmallBlind, otherwise positions are sorted by
            // enum value.
            var cardCount = PokerHelper.CARD_REGEX.Matches(action).Count;

            if (cardCount > 1)
            {
                livePositions = playerCount == 2
                    ? new List<AbsolutePosition>(2)
                    {
                        AbsolutePosition.BigBlind,
                        AbsolutePosition.SmallBlind
                    }
                    : livePositions
                        .OrderBy(x => (int)x)
                        .ToList();
            }

            if (cardCount > 0) playerIndex = 0;
            else
            {
                if (playerIndex >= livePositions.Count) playerIndex = 0;

                if (action == "F")
                {
                    livePositions.RemoveAt(playerIndex);
                }
                else
                {
                    playerIndex++;
                }
            }
        }

        if (playerIndex >= livePositions.Count) playerIndex = 0;

        // With a single live player there is no one left to act, so the position is null.
        AbsolutePosition? actingPosition = livePositions.Count > 1
            ? livePositions[playerIndex]
            : null;

        return (livePositions, actingPosition);
    }
}

/// <summary>
/// Represents a node in the game tree.
/// </summary>
public class Node
{
    public string Id { get; set; }
    public NodeType Type { get; set; }
    public Street Street { get; set; }
    /// <summary>
    /// Null on terminal nodes.
    /// </summary>
    public AbsolutePosition? Player { get; set; }
    /// <summary>
    /// Left unset on terminal nodes, as are the strategy and range.
    /// </summary>
    public List<string> ChildrenIds { get; set; }
    /// <summary>
    /// Always the header pot from Sim, not a per-node amount.
    /// </summary>
    public int Pot { get; set; }
    public List<PlayerActionOption> ActingPlayerStrategy { get; set; }
    public List<float> ActingPlayerRange { get; set; }
}

/// <summary>
/// Represents an option for a player's action.
/// </summary>
public class PlayerActionOption
{
    public ActionType ActionType { get; set; }
    /// <summary>
    /// Parsed from 'B' or 'R' actions; 0 for every other action.
    /// </summary>
    public float ActionAmount { get; set; }
    public string NodeId { get; set; } = "";
    /// <summary>
    /// One value per hand class, index-aligned with the acting player's range.
    /// </summary>
    public List<float> Frequencies { get; set; } = new List<float>();
    public List<float> Evs { get; set; } = new List<float>();
}

/// <summary>
/// Represents the raw simulation data.
/// </summary>
public class RawSim
{
    public List<string> AllNodeIds { get; set; } = new List<string>();
    public int Pot { get; set; }
    /// <summary>
    /// One stack per seat, in file order.
    /// </summary>
    public int[] Stacks { get; set; }
    public int Bb { get; set; }
    public int Sb { get; set; }
    public StraddleType StraddleType { get; set; }
    public int Ante { get; set; }
    public float Rake { get; set; }
    public int RakeCap { get; set; }

    public Dictionary<string, List<string>> ActionSubnodeIds { get; set; } =
        new Dictionary<string, List<string>>();

    public Dictionary<string, List<float[]>> Evs { get; set; } = new Dictionary<string, List<float[]>>();

    public Dictionary<string, List<float[]>> Strategies { get; set; } =
        new Dictionary<string, List<float[]>>();

    public Dictionary<string, float[]> Ranges { get; set; } = new Dictionary<string, float[]>();
    /// <summary>
    /// True when exactly two stacks were read.
    /// </summary>
    public bool IsPreAndHu => Stacks.Length == 2;
}

/// <summary>
/// Represents simulation data.
/// </summary>
public class SimData
{
    public Dictionary<AbsolutePosition, float> Stacks { get; set; } =
        new Dictionary<AbsolutePosition, float>();

    public int Pot { get; set; }
    public int Bb { get; set; }
    public int Sb { get; set; }
    public int Ante { get; set; }
    public StraddleType StraddleType { get; set; }
    public float Rake { get; set; }
    public int RakeCap { get; set; }
}

/// <summary>
/// Represents the type of a node in the game tree.
/// </summary>
public enum NodeType
{
    /// <summary>
    /// Decoded from the file, with a range and strategy.
    /// </summary>
    PlayerDecision = 0,
    /// <summary>
    /// Terminal node with more than one player still in.
    /// </summary>
    SplitNode = 1,
    /// <summary>
    /// Terminal node with one player left.
    /// </summary>
    EndNode = 2,
}

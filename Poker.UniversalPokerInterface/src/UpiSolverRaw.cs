/*
 * Loads a gzip-compressed binary solver tree and answers queries on it: nodes, children,
 * strategies, ranges and per-hand EVs. LoadTreeAsync reads header values, starting ranges and a
 * space-separated list of colon-path node ids, then builds the child, node and blocked-hand
 * lookups from those ids. It then reads strategies for decision nodes and EVs for end and split
 * nodes, both in id order, and finally precomputes every node's range. A node's parent is its id
 * with the last segment removed. CalcEvAsync walks the tree once per hand, weighting child EVs by
 * the hero's own strategy or by the villain's unblocked action frequency.
 */
using System.Collections;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Poker;
using Poker.Enums;

namespace Poker.UniversalPokerInterface;

public partial class UpiSolverRaw : IUpiSolver
{
	/// <summary>
	/// When true, ShowChildrenAsync and ShowStrategyAsync both reverse their output, so children
	/// and strategies stay aligned index for index.
	/// </summary>
	public bool ReverseActionOrder { get; set; } = true;
	public bool NeedsActivation { get; set; } = true;

	/// <summary>
	/// Null until LoadTreeAsync runs; each load replaces it.
	/// </summary>
	private RawSim? _sim;
	private Dictionary<string, Node> _nodeLookup = new();
	/// <summary>
	/// Children in the order they appear in AllNodeIds; the code pairs child i with
	/// Strategies[parent][i].
	/// </summary>
	private Dictionary<string, string[]> _nodeChildrenLookup = new();
	/// <summary>
	/// For each hand index, 1326 flags marking the hands that share a card with it, including the
	/// hand itself.
	/// </summary>
	private Dictionary<int, bool[]> _blockedHandsLookup = new();

	/// <summary>
	/// Per position and node id, that position's starting range multiplied by its own strategy
	/// frequencies along the path to the node.
	/// </summary>
	private Dictionary<RelativePosition, Dictionary<string, float[]>> _cachedRanges = new();

	/// <summary>
	/// Runs one task per combo and returns the EVs in hand-index order. Throws if no
	/// sim is loaded.
	/// </summary>
	public async Task<float[]> CalcEvAsync(RelativePosition position, string nodeId, int chipsOut = 0, CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("Sim not loaded");
		}

		List<Task<float>> tasks = new(PokerHelper.TWO_CARD_HANDS_COUNT);

		var heroEvs = (position == RelativePosition.Ip ? _sim.EvsIp : _sim.EvsOop);

		for (int handIndex = 0; handIndex < PokerHelper.TWO_CARD_HANDS_COUNT; handIndex++)
		{
			// Copies the loop variable so each closure keeps its own index instead of the final
			// loop value.
			int innerHandIndex = handIndex;
			tasks.Add(Task.Run(() =>
			{
				// Leaf nodes return the stored EV directly; other nodes recurse starting from
				// reach frequency 1. chipsOut is added to every hand's result.
				return (_nodeChildrenLookup[nodeId].Length == 0
					? heroEvs[nodeId][innerHandIndex]
					: CalcEvHand(position, nodeId, innerHandIndex, 1, heroEvs, _blockedHandsLookup[innerHandIndex])) + chipsOut;
			}, token));
		}
		// WhenAll keeps the order of the task list, so each result's index is its hand index.
		return await Task.WhenAll(tasks).ConfigureAwait(false);
	}

	/// <summary>
	/// Returns this hand's EV from the subtree, weighted by how often it reaches the node. At hero
	/// nodes that weight is the hero's own strategy for the hand. At villain nodes it is the share
	/// of villain's unblocked range taking that action.
	/// </summary>
	private float CalcEvHand(RelativePosition pos, string nodeId, int handIndex, float handGotHereFreq, IReadOnlyDictionary<string, float[]> heroEvs, bool[] blockedHands)
	{
		// A zero reach frequency prunes the whole subtree.
		if (handGotHereFreq == 0) return 0;

		if (_nodeChildrenLookup[nodeId].Length == 0)
		{
			// NaN, infinite, zero and subnormal EVs all contribute 0.
			if (!float.IsNormal(heroEvs[nodeId][handIndex]))
			{
				return 0;
			}

			return heroEvs[nodeId][handIndex] * handGotHereFreq;
		}

		// Every node type other than IP_DEC is treated as OOP to act.
		RelativePosition relativePositionToActAtCurrentNode = _nodeLookup[nodeId].Type == NodeType.IP_DEC ? RelativePosition.Ip : RelativePosition.Oop;

		float currentNodeEv = 0;

		for (var i = 0; i < _nodeChildrenLookup[nodeId].Length; i++)
		{
			var childNodeId = _nodeChildrenLookup[nodeId][i];
			var childNodeStrategy = _sim!.Strategies[nodeId][i];

			float newHandFreq;
			if (relativePositionToActAtCurrentNode == pos)
			{
				newHandFreq = handGotHereFreq * childNodeStrategy[handIndex];
			}
			else
			{
				// Example: two unblocked villain combos with range weight 0.5 each, choosing this
				// action at 1 and 0, give 0.5 / 1.0 = 0.5. A reach of 0.8 then becomes 0.4.
				var combosNotBlocked = 0f;
				var combosSelectedForBoth = 0f;
				var allRangeStratProductInOrder = _cachedRanges[relativePositionToActAtCurrentNode][nodeId];
				for (int j = 0; j < allRangeStratProductInOrder.Length; j++)
				{
					if (blockedHands[j]) continue;
					combosNotBlocked += allRangeStratProductInOrder[j];
					combosSelectedForBoth += allRangeStratProductInOrder[j] * childNodeStrategy[j];
				}

				// If the villain's whole range is blocked or empty, the action is treated as never
				// reached.
				if (combosNotBlocked == 0)
				{
					newHandFreq = 0;
				}
				else
				{
					newHandFreq = handGotHereFreq * (combosSelectedForBoth / combosNotBlocked);
				}
			}

			currentNodeEv += CalcEvHand(pos, childNodeId, handIndex, newHandFreq, heroEvs, blockedHands);
		}

		return currentNodeEv;
	}

	public Task<SimResult> CalcResultsAsync(CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		return Task.FromResult(_sim.Result);
	}

	public async Task<bool> LoadTreeAsync(string filePath, CancellationToken token = default)
	{
		// Reads the whole file into memory and passes it to the byte overload.
		return await LoadTreeAsync(await File.ReadAllBytesAsync(filePath, token), token).ConfigureAwait(false);
	}

	/// <summary>
	/// The reads below must follow the stream's field order exactly, since BinaryReader has no
	/// markers.
	/// </summary>
	public async Task<bool> LoadTreeAsync(byte[] data, CancellationToken token = default)
	{
		_cachedRanges.Clear();
		_cachedRanges.Add(RelativePosition.Oop, new Dictionary<string, float[]>());
		_cachedRanges.Add(RelativePosition.Ip, new Dictionary<string, float[]>());

		_sim = new RawSim();
		using var stream = new MemoryStream(data);
		// The payload is gzip; the reader consumes the decompressed bytes.
		await using var decompressed = new GZipStream(stream, CompressionMode.Decompress);
		using BinaryReader reader = new BinaryReader(decompressed);

		// Overall Sim Result
		_sim.Result.EvOop = reader.ReadSingle();
		_sim.Result.EvIp = reader.ReadSingle();
		_sim.Result.OopMes = reader.ReadSingle();
		_sim.Result.IpMes = reader.ReadSingle();
		_sim.Result.ExploitableFor = reader.ReadSingle();

		// Board (5)
		_sim.Board.AddRange(reader.ReadString().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

		// Effective Stack
		_sim.EffectiveStack = reader.ReadInt32();
		_sim.ChipsOutOop = reader.ReadInt32();
		_sim.ChipsOutIp = reader.ReadInt32();
		_sim.Pot = reader.ReadInt32();

		// Starting Ranges (1326 * 2)
		for (int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
		{
			_sim.StartingRangeOop[i] = reader.ReadSingle();
		}
		for (int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
		{
			_sim.StartingRangeIp[i] = reader.ReadSingle();
		}

		// Node IDs (varies)
		_sim.AllNodeIds.AddRange(reader.ReadString().Split(' '));

		// The child lookup must be built first, because SetNodeLookup reads it for ChildCount, and
		// GetNodeType and range code need both.
		SetChildNodeLookup();
		SetNodeLookup();
		SetBlockedHandsLookup();

		// Queues decision node ids in AllNodeIds order; the stream's strategy blocks are consumed
		// in that same order.
		Queue<string> nodeIdsWithStratsSaved = new();
		foreach (var id in _sim.AllNodeIds)
		{
			var nodeType = GetNodeType(id, _sim.EffectiveStack);
			if (nodeType is NodeType.OOP_DEC or NodeType.IP_DEC)
			{
				nodeIdsWithStratsSaved.Enqueue(id);
			}
		}

		// Nodes (varies)
		// Note: These don't correspond Directly to the NodeIds, we need to map them by order of child count
		var numNodesWithStrats = reader.ReadInt32();
		for (var i = 0; i < numNodesWithStrats; i++)
		{
			// If the stream declares more blocks than queued ids, Dequeue throws
			// InvalidOperationException.
			var id = nodeIdsWithStratsSaved.Dequeue();

			_sim.Strategies.Add(id, new List<float[]>());

			var numChildrenWithStrats = reader.ReadInt32();
			for (var j = 0; j < numChildrenWithStrats; j++)
			{
				_sim.Strategies[id].Add(new float[PokerHelper.TWO_CARD_HANDS_COUNT]);
				for (int k = 0; k < PokerHelper.TWO_CARD_HANDS_COUNT; k++)
				{
					_sim.Strategies[id][j][k] = reader.ReadSingle();
				}
			}

			// When fewer strategies are stored than there are children, the missing final action
			// gets the remaining frequency.
			if (_sim.Strategies[id].Count < _nodeChildrenLookup[id].Length)
			{
				var actingPosition = _nodeLookup[id].Type == NodeType.IP_DEC ? "IP" : "OOP";
				var startingRange = actingPosition == "IP" ? _sim.StartingRangeIp : _sim.StartingRangeOop;
				float[] checkStrat = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
				for (int handIndex = 0; handIndex < PokerHelper.TWO_CARD_HANDS_COUNT; handIndex++)
				{
					if (startingRange[handIndex] == 0)
					{
						// this hand isnt in the range at all, when it gets here a hero should never choose a strategy as the amount
						// they bet should never be accessed
						checkStrat[handIndex] = 0;
						continue;
					}
					float total = 0;
					_sim.Strategies[id].ForEach(s => total += s[handIndex]);
					// Example: stored actions of 0.3 and 0.5 leave 0.2 for the last child; a total
					// above 1 is clamped so the remainder is 0.
					checkStrat[handIndex] = 1 - (total > 1.0f ? 1 : total);
				}
				_sim.Strategies[id].Add(checkStrat);
			}
		}

		// String IDs (varies)
		foreach (var id in _sim.AllNodeIds)
		{
			// EV arrays are stored only for end and split nodes, all OOP arrays first and then all
			// IP arrays, each in AllNodeIds order.
			if (_nodeLookup[id].Type is NodeType.END_NODE or NodeType.SPLIT_NODE)
			{
				_sim.EvsOop[id] = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
				for (int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
				{
					_sim.EvsOop[id][i] = reader.ReadSingle();
				}
			}
		}

		// String IDs (varies)
		foreach (var id in _sim.AllNodeIds)
		{
			if (_nodeLookup[id].Type is NodeType.END_NODE or NodeType.SPLIT_NODE)
			{
				_sim.EvsIp[id] = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
				for (int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
				{
					_sim.EvsIp[id][i] = reader.ReadSingle();
				}
			}
		}

		// Ranges depend on the strategies just read, so they are computed last.
		SetRangeLookup();

		return true;
	}

	public Task<List<List<int>>> ShowCategoriesAsync(IEnumerable<string> board, CancellationToken token = default)
	{
		// Cards are joined with no separator; the result holds made-hand values first, then
		// draw-hand values, as ints.
		HandValues results = BoardEvaluator.GetHandValues(string.Join("", board));
		return Task.FromResult(new List<List<int>>()
			{
					results.MadeHandValues.Select(v => (int)v.Value).ToList(),
					results.DrawHandValues.Select(v => (int)v.Value).ToList(),
			});
	}
	public Task<Node[]> ShowChildrenAsync(string nodeId, CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Split nodes get generated children, one per card not yet on this node's board, rather
		// than children from the lookup.
		if (_nodeLookup[nodeId].Type == NodeType.SPLIT_NODE)
		{
			List<Node> newCardNodes = new List<Node>();
			var validCards = PokerHelper.GetNewDeck();
			validCards.RemoveAll(c => _nodeLookup[nodeId].Board.Contains(c));

			// The type is computed once from an id with the card Ac appended and reused for every
			// dealt card.
			NodeType type = GetNodeType(nodeId + ":Ac", _sim.EffectiveStack);

			foreach (var card in validCards)
			{
				var newBoard = new List<string>(_nodeLookup[nodeId].Board) { card };
				// Chips invested restart at 0 on the new street, and the starting pot is the
				// parent's current pot.
				newCardNodes.Add(new Node()
				{
					Board = newBoard,
					ChildCount = 0,
					Id = nodeId + ":" + card,
					IPChipsInvested = 0,
					OOPChipsInvested = 0,
					StartingPot = _nodeLookup[nodeId].CurrentPot,
					Type = type
				});
			}
			if (ReverseActionOrder)
			{
				newCardNodes.Reverse();
			}

			return Task.FromResult(newCardNodes.ToArray());
		}
		// Non-split nodes return the stored child nodes in lookup order.
		var retVal = new Node[_nodeChildrenLookup[nodeId].Length];

		for (int i = 0; i < _nodeChildrenLookup[nodeId].Length; i++)
		{
			retVal[i] = _nodeLookup[_nodeChildrenLookup[nodeId][i]];
		}

		if (ReverseActionOrder)
		{
			Array.Reverse(retVal);
		}

		return Task.FromResult(retVal);
	}
	public Task<int> ShowEffectiveStackAsync(CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}
		return Task.FromResult(_sim.EffectiveStack);
	}

	public Task<Node> ShowNodeAsync(string nodeId, CancellationToken token = default)
	{
		// Throws KeyNotFoundException for an unknown id; TryShowNode returns null instead.
		return Task.FromResult(_nodeLookup[nodeId]);
	}

	public Task<Node?> TryShowNode(string nodeId, CancellationToken token = default)
	{
		_nodeLookup.TryGetValue(nodeId, out var node);
		return Task.FromResult(node);
	}

	public Task<float[]> ShowRangeAsync(RelativePosition position, string nodeId, CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}
		// Root ids return the starting range; others return the cached range. Both are copies, so
		// callers cannot alter stored data.
		if (nodeId == "r" || nodeId == "r:0")
		{
			return Task.FromResult(position == RelativePosition.Oop ? _sim.StartingRangeOop.ToArray() : _sim.StartingRangeIp.ToArray());
		}
		return Task.FromResult(_cachedRanges[position][nodeId].ToArray());
	}

	/// <summary>
	/// Fills the cache entry for one position and node. Only this position's own decisions reduce
	/// its range.
	/// </summary>
	private float[] CalculateRange(RelativePosition pos, string nodeId)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Cache hits return a copy, but a first computation returns the cached array itself.
		if (_cachedRanges[pos].TryGetValue(nodeId, out float[]? cached))
		{
			var toRet = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
			cached.CopyTo(toRet, 0);
			return toRet;
		}

		float[] range = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
		if (pos == RelativePosition.Ip)
		{
			_sim.StartingRangeIp.CopyTo(range, 0);
		}
		else
		{
			_sim.StartingRangeOop.CopyTo(range, 0);
		}

		if (nodeId == "r" || nodeId == "r:0")
		{
			_cachedRanges[pos][nodeId] = range;
			return range;
		}

		// Rebuilds the path segment by segment from r:0. For example, r:0:c:b50 visits parents r:0
		// and then r:0:c. Segments equal to r or 0 are skipped wherever they appear.
		string currentId = "r:0";
		foreach (string id in nodeId.Split(':'))
		{
			if (id != "r" && id != "0")
			{
				string parentId = currentId;
				currentId = currentId + ":" + id;

				// Decisions made by the other player leave this range unchanged.
				if (pos == RelativePosition.Oop && _nodeLookup[parentId].Type != NodeType.OOP_DEC)
				{
					continue;
				}
				if (pos == RelativePosition.Ip && _nodeLookup[parentId].Type != NodeType.IP_DEC)
				{
					continue;
				}

				// The child's position among its parent's children selects the matching strategy.
				var index = _nodeChildrenLookup[parentId].ToList().IndexOf(currentId);
				var strategy = _sim.Strategies[parentId][index];

				for (var j = 0; j < strategy.Length; j++)
				{
					range[j] *= strategy[j];
				}
			}
		}

		_cachedRanges[pos][nodeId] = range;
		return range;
	}

	public Task<float[][]> ShowStrategyAsync(string nodeId, CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Only the outer array is new; each inner float[] is the stored strategy array.
		var retVal = _sim.Strategies[nodeId].ToArray();

		if (ReverseActionOrder)
		{
			Array.Reverse(retVal);
		}

		return Task.FromResult(retVal);
	}

	public Node[] GetAllNodes()
	{
		// Nodes come in the dictionary's enumeration order.
		return _nodeLookup.Select(s => s.Value).ToArray();
	}

	public Task<List<string>> ShowAllLines(Street? street = default, CancellationToken token = default)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Returns a new list of every node id on each call.
		return Task.FromResult(_sim.AllNodeIds.ToList());
	}

	public void Dispose()
	{
		// Nothing to clean up
	}

	private void SetNodeLookup()
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Each node's starting pot is the sim pot, and its chips invested come from Helpers for
		// the current street.
		_nodeLookup = new Dictionary<string, Node>();
		foreach (var nodeid in _sim.AllNodeIds)
		{
			var nodeType = GetNodeType(nodeid, _sim.EffectiveStack);
			// Each node's board is the sim's board plus the cards dealt in its own id.
			var board = _sim.Board.ToList();
			// Segments that match a rank plus suit, such as Ah, are cards dealt along the path.
			board.AddRange(nodeid.Split(':').Where(part => Regex.IsMatch(part, "^[AKQJTakqjt98765432][SDHCsdhc]$")));
			var chipsOut = Helpers.ChipsOutOnCurrentStreet(nodeid, _sim.ChipsOutOop, _sim.ChipsOutIp);
			Node node = new Node()
			{
				Board = board,
				ChildCount = _nodeChildrenLookup[nodeid].Length,
				OOPChipsInvested = chipsOut["OOP"],
				IPChipsInvested = chipsOut["IP"],
				StartingPot = _sim.Pot,
				Id = nodeid,
				Type = nodeType,
			};
			_nodeLookup.Add(nodeid, node);
		}
	}

	private void SetChildNodeLookup()
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		var childLookup = new Dictionary<string, List<string>>();

		_nodeChildrenLookup = new Dictionary<string, string[]>();
		foreach (string nodeId in _sim.AllNodeIds)
		{
			if (!childLookup.ContainsKey(nodeId))
			{
				childLookup[nodeId] = new List<string>();
			}

			// Trims the last segment; for example, r:0:c gives parent r:0. Each parent must appear
			// before its children in AllNodeIds, or childLookup[parent] throws.
			if (nodeId != "r")
			{
				var parent = nodeId.Remove(nodeId.LastIndexOf(':'));
				childLookup[parent].Add(nodeId);
			}
		}

		foreach (var (nodeId, children) in childLookup)
		{
			_nodeChildrenLookup[nodeId] = children.ToArray();
		}
	}

	private void SetBlockedHandsLookup()
	{
		_blockedHandsLookup = new Dictionary<int, bool[]>();
		var blockedByHandIndex = new Dictionary<int, List<bool>>();
		// HAND_ORDER entries are indexed as rank, suit, rank, suit.
		for (int heroIndex = 0; heroIndex < Helpers.HAND_ORDER.Count; heroIndex++)
		{
			var heroCombo = Helpers.HAND_ORDER[heroIndex];
			blockedByHandIndex[heroIndex] = new List<bool>();
			for (int villainIndex = 0; villainIndex < PokerHelper.TWO_CARD_HANDS_COUNT; villainIndex++)
			{
				var villCombo = Helpers.HAND_ORDER[villainIndex];
				// Compares each card of the other hand, by rank and suit, with each card of the
				// hero hand.
				var sharesCard = villCombo[0] == heroCombo[0] && villCombo[1] == heroCombo[1] ||
							villCombo[2] == heroCombo[0] && villCombo[3] == heroCombo[1] ||
							villCombo[0] == heroCombo[2] && villCombo[1] == heroCombo[3] ||
							villCombo[2] == heroCombo[2] && villCombo[3] == heroCombo[3];

				blockedByHandIndex[heroIndex].Add(sharesCard);
			}
		}
		foreach (var (key, value) in blockedByHandIndex)
		{
			_blockedHandsLookup[key] = value.ToArray();
		}
	}

	private void SetRangeLookup()
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Discards earlier ranges, because they were built from the previous strategies.
		_cachedRanges = new Dictionary<RelativePosition, Dictionary<string, float[]>>();

		_cachedRanges[RelativePosition.Oop] = new Dictionary<string, float[]>();
		_cachedRanges[RelativePosition.Ip] = new Dictionary<string, float[]>();
		// Every node of both positions is cached here, so later reads in ShowRangeAsync and
		// CalcEvHand find entries.
		foreach (var nodeId in _sim.AllNodeIds)
		{
			_ = CalculateRange(RelativePosition.Oop, nodeId);
			_ = CalculateRange(RelativePosition.Ip, nodeId);
		}
	}

	private NodeType GetNodeType(string nodeId, int effStack)
	{
		if (_sim == null)
		{
			throw new InvalidOperationException("No sim loaded");
		}

		// Uppercasing lets lowercase actions such as c and f match.
		nodeId = nodeId.ToUpperInvariant();
		if (nodeId == "R")
		{
			return NodeType.ROOT;
		}

		var lastAction = nodeId.Split(':').Last();
		var secondLast = nodeId.Split(':')[^2];

		if (lastAction == "C")
		{
			// A call after a bet, or a check after a check, closes the street.
			if (secondLast.Substring(0, 1) == "B" || secondLast == "C")
			{
				// node is river call or open call. If size is effstack, it will show 0. If not or a C,  we need to check if a later card was shown.
				if (secondLast.Substring(0, 1) == "B" && int.Parse(secondLast.Substring(1)) == effStack)
				{
					return NodeType.END_NODE;
				}

				// Example: with a 3-card board and no card in the id, 3 + 0 is not 5, so the next
				// step deals a card.
				if (_sim.Board.Count + Regex.Matches(nodeId, "[AKQJTakqjt98765432][SDHCsdhc]").Count != 5)
				{
					return NodeType.SPLIT_NODE;
				}

				return NodeType.END_NODE;
			}
		}

		// last action at End node is fold
		if (lastAction == "F")
		{
			// A fold always ends the hand.
			return NodeType.END_NODE;
		}

		// figure out if IP or OOP is next to act
		return Helpers.NextPlayerToAct(nodeId, _sim.IsPreAndHu) == "IP" ? NodeType.IP_DEC : NodeType.OOP_DEC;
	}
}

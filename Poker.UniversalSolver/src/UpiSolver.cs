/*
 * Adapts an IUpiSolver engine to IUniversalSolver by translating the engine's IP/OOP view of a
 * two-player tree into absolute table seats. LoadSim or SolveScript must run first. Each one
 * rebuilds the seat map and the sim file whose TableSize the stack lookups read, and each may
 * reset the preflop chip baseline taken from root node "r:0". Node reads then pass through
 * ConvertUpiNodeToNode. It splits chips into main pot and current-street bets, fills stacks for
 * every seat, and parses the last action label into a PlayerAction sized as a fraction of the pot.
 */
using Poker.Enums;
using Poker.UniversalPokerInterface;

namespace Poker.UniversalSolver
{
    public class UpiSolver : BaseSolver, IUniversalSolver
    {
        /// <summary>
        /// Either an executable-backed engine or UpiSolverRaw, depending on the constructor used.
        /// Every query goes through this field, and Dispose releases it.
        /// </summary>
        private readonly IUpiSolver _upiSolver;
        private SimFile? _loadedSimFile;
        /// <summary>
        /// Chips each player had invested at a preflop root, passed to
        /// GetLastActionLabelFromNodeId. Both stay 0 until a load or solve sees a preflop root.
        /// </summary>
        private int _preIpChips;
        private int _preOopChips;
        /// <summary>
        /// Holds exactly the two players in the tree, keyed IP and OOP. Conversions index it
        /// directly, so node reads made before LoadSim or SolveScript throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<RelativePosition, AbsolutePosition> _absolutePositionLookup = new();

        public UpiSolver(string solverExePath, SimFileType simFileType)
        {
            // Only the executable-backed formats are accepted here. BelrirelPost uses the other
            // constructor, which takes no path.
            if(simFileType != SimFileType.PioSolver && simFileType != SimFileType.Jesolver ) 
            {
                throw new ArgumentException("Invalid sim file type", nameof(simFileType));
            }

            _upiSolver = new Poker.UniversalPokerInterface.UpiSolver(solverExePath);
        }

        public UpiSolver(SimFileType simFileType)
        {
            // Takes no executable path, because LoadSim feeds BelrirelPost files to the engine
            // from SolveBytes rather than from a file.
            if (simFileType != SimFileType.BelrirelPost)
            {
                throw new ArgumentException("Invalid sim file type", nameof(simFileType));
            }

            _upiSolver = new UpiSolverRaw();
        }

        public SimFile? SimFile => _loadedSimFile;

        public Task<bool> IsActivated()
        {
            return Task.FromResult(!_upiSolver.NeedsActivation);
        }

        public Task<bool> Activate(string license)
        {
            return Task.FromResult(_upiSolver.Activate(license));
        }

        /// <summary>
        /// Stores the sim and rebuilds the seat map before loading, so the map reflects this sim
        /// even if the load then fails or returns false.
        /// </summary>
        public async Task<bool> LoadSim(SimFile simFile, CancellationToken token)
        {
            _loadedSimFile = simFile;

            _absolutePositionLookup.Clear();

            var activePlayerPositions = _loadedSimFile.ActivePlayerPositions;

            if(_loadedSimFile.IsPreflop)
            {
                // Heads-up the small blind holds the button and is always in position, the big
                // blind always out of position, whatever ActivePlayerPositions holds.
                if(_loadedSimFile.TableSize == 2)
                {
                    _absolutePositionLookup.Add(RelativePosition.IP, AbsolutePosition.SB);
                    _absolutePositionLookup.Add(RelativePosition.OOP, AbsolutePosition.BB);
                }
                else
                {
                    // GetRelativePositionPreflop decides which key each seat gets. If both calls
                    // return the same RelativePosition, Add throws on the duplicate key.
                    var oopRelativePosition = PokerHelper.GetRelativePositionPreflop(activePlayerPositions[0], activePlayerPositions[1]);
                    var ipRelativePosition = PokerHelper.GetRelativePositionPreflop(activePlayerPositions[1], activePlayerPositions[0]);
                    _absolutePositionLookup.Add(oopRelativePosition, activePlayerPositions[0]);
                    _absolutePositionLookup.Add(ipRelativePosition, activePlayerPositions[1]);
                }
            }
            else
            {
                if (_loadedSimFile.TableSize == 2)
                {
                    _absolutePositionLookup.Add(RelativePosition.IP, AbsolutePosition.SB);
                    _absolutePositionLookup.Add(RelativePosition.OOP, AbsolutePosition.BB);
                }
                else
                {                    
                    // Postflop, the seat with the lower enum value becomes OOP and the higher one
                    // IP. For seats valued 2 and 5, OOP maps to 2 and IP to 5.
                    _absolutePositionLookup.Add(RelativePosition.OOP, (int)activePlayerPositions[0] < (int)activePlayerPositions[1] ? activePlayerPositions[0] : activePlayerPositions[1]);
                    _absolutePositionLookup.Add(RelativePosition.IP, (int)activePlayerPositions[0] > (int)activePlayerPositions[1] ? activePlayerPositions[0] : activePlayerPositions[1]);
                }
            }

            // BelrirelPost trees load from in-memory bytes and skip the root lookup, so the preflop
            // chip baseline keeps whatever a previous load left there.
            if(simFile.FileType == SimFileType.BelrirelPost)
            {
                return await _upiSolver.LoadTreeAsync(simFile.SolveBytes!, token);
            }
            else
            {
                var loaded = await _upiSolver.LoadTreeAsync(simFile.LocalFilePath!, token);

                // The root is read after loading to learn whether the tree starts preflop. A root
                // with a board leaves the baseline from any earlier load unchanged.
                var rootNode = await _upiSolver.ShowNodeAsync("r:0", token);

                if (!rootNode.Board.Any())
                {
                    _preIpChips = rootNode.IPChipsInvested;
                    _preOopChips = rootNode.OOPChipsInvested;
                }

                return loaded;
            }
        }

        /// <summary>
        /// The solve is cancelled through cancelSolveToken and the follow-up root query through
        /// token. The seat map and sim file are replaced only after the solve completes, so a solve
        /// that throws leaves the earlier ones in place.
        /// </summary>
        public async Task SolveScript(string script, float bbInChips,
            int tableSize, List<AbsolutePosition> positions, Progress<float> progress, CancellationToken cancelSolveToken, CancellationToken token)
        {
            await _upiSolver.SolveScriptAsync(script, progress, cancelSolveToken);

            var rootNode = await _upiSolver.ShowNodeAsync("r:0", token);

            _absolutePositionLookup.Clear();

            // Preflop positions are mapped even when tableSize is 2, unlike LoadSim, which
            // hard-codes small blind and big blind heads-up.
            if (rootNode.IsPreflop)
            {
                // As in LoadSim, the root's blinds and antes become the preflop label baseline.
                _preIpChips = rootNode.IPChipsInvested;
                _preOopChips = rootNode.OOPChipsInvested;

                var oopRelativePosition = PokerHelper.GetRelativePositionPreflop(positions[0], positions[1]);
                var ipRelativePosition = PokerHelper.GetRelativePositionPreflop(positions[1], positions[0]);
                _absolutePositionLookup.Add(oopRelativePosition, positions[0]);
                _absolutePositionLookup.Add(ipRelativePosition, positions[1]);
            }
            else
            {
                if (tableSize == 2)
                {
                    _absolutePositionLookup.Add(RelativePosition.IP, AbsolutePosition.SB);
                    _absolutePositionLookup.Add(RelativePosition.OOP, AbsolutePosition.BB);
                }
                else
                {
                    // Same lower-value-is-OOP rule that LoadSim applies postflop.
                    _absolutePositionLookup.Add(RelativePosition.OOP, (int)positions[0] < (int)positions[1] ? positions[0] : positions[1]);
                    _absolutePositionLookup.Add(RelativePosition.IP, (int)positions[0] > (int)positions[1] ? positions[0] : positions[1]);
                }
            }

            // The new SimFile, tagged PioSolver, replaces any loaded one so that GetPlayersStacks
            // and GetStartingStacks can read tableSize.
            _loadedSimFile = new SimFile(positions, bbInChips, false, tableSize, SimFileType.PioSolver);
        }

        private static NodeType ConvertUpiNodeType(Poker.UniversalPokerInterface.NodeType nodeType)
        {
            // Both player node types collapse to Decision, and ConvertUpiNodeToNode recovers the
            // acting seat from the raw type. Any other value throws.
            return nodeType switch
            {
                Poker.UniversalPokerInterface.NodeType.ROOT => NodeType.Root,
                Poker.UniversalPokerInterface.NodeType.PLAYER_IP => NodeType.Decision,
                Poker.UniversalPokerInterface.NodeType.PLAYER_OOP => NodeType.Decision,
                Poker.UniversalPokerInterface.NodeType.SPLIT => NodeType.Split,
                Poker.UniversalPokerInterface.NodeType.TERMINAL => NodeType.End,
                _ => throw new ArgumentException("Invalid node type", nameof(nodeType)),
            };
        }

        /// <summary>
        /// Returns totals across all streets for each absolute seat, not current-street amounts. It
        /// completes synchronously despite returning a Task.
        /// </summary>
        private Task<Dictionary<AbsolutePosition, float>> GetPlayersChipsInvested(Poker.UniversalPokerInterface.Node upiNode)
        {
            return Task.FromResult((new Dictionary<AbsolutePosition, float>() { { _absolutePositionLookup[RelativePosition.OOP], upiNode.OOPChipsInvested }, { _absolutePositionLookup[RelativePosition.IP], upiNode.IPChipsInvested } }));
        }

        public async Task<Node> GetNode(string id, CancellationToken token)
        {
            var upiNode = await _upiSolver.ShowNodeAsync(id, token);

            return await ConvertUpiNodeToNode(upiNode, token);
        }

        /// <summary>
        /// Fills every field except PlayerAction first, then derives PlayerAction from the last
        /// action label. Nodes whose label is blank keep PlayerAction null.
        /// </summary>
        private async Task<Node> ConvertUpiNodeToNode(Poker.UniversalPokerInterface.Node upiNode, CancellationToken token)
        {
            var preflopOopChips = 0;
            var preflopIpChips = 0;

            // Preflop nodes (empty board) need the root's invested chips as a baseline for street
            // chips, which costs one extra root query per preflop node. Postflop nodes pass 0 for
            // both players.
            if (upiNode.Board.Count == 0)
            {
                var rootNode = await _upiSolver.ShowNodeAsync("r:0", token);
                preflopOopChips = rootNode.OOPChipsInvested;
                preflopIpChips = rootNode.IPChipsInvested;
            }

            var chipsOutOnCurrentStreet = Poker.UniversalPokerInterface.Helpers.ChipsOutOnCurrentStreet(upiNode.Id, preflopOopChips, preflopIpChips);

            // The helper keys its result by the strings "OOP" and "IP", which are re-keyed here to
            // absolute seats.
            var chipsOut = new Dictionary<AbsolutePosition, float>
            {
                [_absolutePositionLookup[RelativePosition.OOP]] = chipsOutOnCurrentStreet["OOP"],
                [_absolutePositionLookup[RelativePosition.IP]] = chipsOutOnCurrentStreet["IP"],
            };

            // MainPot removes current-street chips from CurrentPot: a pot of 130 with 30 out by
            // OOP and 0 by IP gives a main pot of 100. Flags drops its first six characters and
            // splits the rest on whitespace.
            var node = new Node
            {
                Id = upiNode.Id,
                ChildCount = upiNode.ChildCount,
                MainPot = upiNode.CurrentPot - chipsOutOnCurrentStreet.Values.Sum(),
                Type = ConvertUpiNodeType(upiNode.Type),
                ActingPlayerPosition = upiNode.Type switch
                {
                    Poker.UniversalPokerInterface.NodeType.PLAYER_OOP => _absolutePositionLookup[RelativePosition.OOP],
                    Poker.UniversalPokerInterface.NodeType.PLAYER_IP => _absolutePositionLookup[RelativePosition.IP],
                    _ => null,
                },
                Board = upiNode.Board,
                Flags = upiNode.Flags?.Substring(6).Split().ToList(),
                PlayerStacks = await GetPlayersStacks(upiNode, StraddleType.None, token),
                PlayersChipsOut = chipsOut,
                PlayerAction = null,
            };

            // Uses the baseline stored by the last load or solve, not the root chips read above.
            var parentActionName = Poker.UniversalPokerInterface.Helpers.GetLastActionLabelFromNodeId(upiNode.Id, _preOopChips, _preIpChips);

            if (string.IsNullOrWhiteSpace(parentActionName))
            {
                return node;
            }

            var actionParts = parentActionName.Split(' ');

            // Parsing ignores case. A first word that names no ActionType throws.
            var actionType = Enum.Parse<ActionType>(actionParts[0], true);

            // Unsized actions get an amount of 0 and a pot fraction of 0.
            if (actionType == ActionType.Fold || actionType == ActionType.Check || actionType == ActionType.Call || actionType == ActionType.Begin || actionType == ActionType.Deal)
            {
                node.PlayerAction = new PlayerAction(actionType, 0, 0);
                return node;
            }

            // float.Parse reads the amount using the current culture.
            var betAmount = actionParts.Length > 1 ? float.Parse(actionParts[1]) : 0;

            // The player acting at this node is the one facing the sized action. If this node has
            // no acting player, .Value throws.
            var nextPlayerPos = node.ActingPlayerPosition!.Value;

            // The bettor's street chips minus the label amount.
            var nextPlayersCurrentBet = chipsOut.First(x => x.Key != nextPlayerPos).Value - betAmount;

            var nextBetAmount = chipsOut[nextPlayerPos] - nextPlayersCurrentBet;

            var currentPot = node.TotalPot - betAmount;

            // Raise example: OOP bets 30 and IP raises, with label amount 90, chipsOut OOP 30 and
            // IP 90, and TotalPot 220. Then nextPlayersCurrentBet = 0, nextBetAmount = 30,
            // currentPot = 130, and percentOfPot = (90 - 0 - 30) / (130 + 30) = 0.375. A 30 bet
            // into 100 with TotalPot 130 gives 30 / 100 = 0.3.
            var percentOfPot = (betAmount - nextPlayersCurrentBet - nextBetAmount) / (currentPot + nextBetAmount);

            node.PlayerAction = new PlayerAction(actionType, betAmount, percentOfPot);

            return node;
        }

        public async Task<List<Node>> GetNodeChildren(string id, CancellationToken token)
        {
            // Children are converted one at a time in engine order, and each preflop child
            // triggers its own root query.
            var upiNodeChildren = (await _upiSolver.ShowChildrenAsync(id, token)).ToList();

            var children = new List<Node>();

            foreach (var upiNode in upiNodeChildren)
            {
                children.Add(await ConvertUpiNodeToNode(upiNode, token));
            };

            return children;
        }

        public async Task<Dictionary<string, float>> GetPlayerRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token)
        {
            // Reverse lookup from seat to relative position. A seat that is neither mapped player
            // makes First throw InvalidOperationException.
            var relativePosition = _absolutePositionLookup.First(x => x.Value == playerPosition).Key;
            var playerRangeComboWeights = (await _upiSolver.ShowRangeAsync(relativePosition, id, token)).ToList();
            return PokerHelper.MapComboFloatsToComboNames(playerRangeComboWeights);
        }

        public async Task<Dictionary<string, float>> GetPlayerComboGroupRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token)
        {
            var relativePosition = _absolutePositionLookup.First(x => x.Value == playerPosition).Key;
            // Same lookup as GetPlayerRangeAtNode, but weights are grouped by combo group instead
            // of listed per combo.
            var playerRangeComboWeights = (await _upiSolver.ShowRangeAsync(relativePosition, id, token));
            return PokerHelper.MapComboWeightsToComboGroupNames(playerRangeComboWeights);
        }

        /// <summary>
        /// Builds one option per child action, pairing child i with strategy[i] and
        /// comboGroupStrategy[i]. The engine's children and strategy rows must therefore share the
        /// same order.
        /// </summary>
        public async Task<List<PlayerActionOption>> GetPlayerStrategy(string id, bool isEvIncludingChipsOut, CancellationToken token)
        {
            var node = await _upiSolver.ShowNodeAsync(id, token);

            // Only player nodes have a strategy; any other node type throws.
            var actingRelativePosition = node.Type switch
            {
                Poker.UniversalPokerInterface.NodeType.PLAYER_OOP => RelativePosition.OOP,
                Poker.UniversalPokerInterface.NodeType.PLAYER_IP => RelativePosition.IP,
                _ => throw new ArgumentException("This node doesn't have a strategy"),
            };

            var upiChildren = await _upiSolver.ShowChildrenAsync(id, token);

            var strategy = await _upiSolver.ShowStrategyAsync(id, token);
            var result = new List<PlayerActionOption>();

            // The acting player's range weights both the combo-group strategy and the combo-group
            // EVs.
            var range = await _upiSolver.ShowRangeAsync(actingRelativePosition, id, token);

            var comboGroupStrategy = PokerHelper.ConvertComboStrategyToComboGroups(strategy, range);

            var chipsInvested = 0;

            // With the flag set, CalcEvAsync receives the acting player's total invested chips at
            // this node; otherwise it receives 0.
            if (isEvIncludingChipsOut) {
                chipsInvested = actingRelativePosition == RelativePosition.IP ? node.IPChipsInvested : node.OOPChipsInvested;
            }

            for (var i = 0; i < upiChildren.Length; i++)
            {
                var upiChildNode = upiChildren[i];

                var parentActionName = Poker.UniversalPokerInterface.Helpers.GetLastActionLabelFromNodeId(upiChildNode.Id, _preOopChips, _preIpChips);

                var actionParts = parentActionName.Split(' ');

                var actionType = Enum.Parse<ActionType>(actionParts[0], true);

                // The amount is the raw label amount, parsed with the current culture.
                var actionAmount = actionParts.Length > 1 ? float.Parse(actionParts[1]) : 0;

                var actingPlayersEvs = await _upiSolver.CalcEvAsync(actingRelativePosition, upiChildNode.Id, chipsInvested, token);
                var comboGroupEvs = PokerHelper.ConvertComboEvsToComboGroups(actingPlayersEvs, range);

                // The child is converted so its pot fraction can be reused; unsized actions report
                // 0 there.
                var childNode = await ConvertUpiNodeToNode(upiChildNode, token);

                result.Add(new PlayerActionOption()
                {
                    NodeId = upiChildNode.Id,
                    PlayerAction = new PlayerAction(actionType, actionAmount, childNode.PlayerAction?.PercentOfPot ?? 0),
                    ComboEvs = PokerHelper.MapComboFloatsToComboNames(actingPlayersEvs),
                    ComboFrequencies = PokerHelper.MapComboFloatsToComboNames(strategy[i]),
                    ComboGroupEvs = PokerHelper.MapComboGroupFloatsToComboGroupNames(comboGroupEvs),
                    ComboGroupFrequencies = PokerHelper.MapComboGroupFloatsToComboGroupNames(comboGroupStrategy[i]),
                });
            }

            return result;
        }

        public async Task<List<string>> GetAllNodeIds(Street? street, CancellationToken token)
        {
            return await _upiSolver.ShowAllLines(street,token);
        }

        /// <summary>
        /// Seats come from the sim's TableSize, so a load or solve must run first. The two mapped
        /// players get the effective stack minus their total invested chips (1000 with 130 invested
        /// gives 870). Every other seat keeps the full effective stack.
        /// </summary>
        private async Task<Dictionary<AbsolutePosition, float>> GetPlayersStacks(Poker.UniversalPokerInterface.Node upiNode, StraddleType straddleType, CancellationToken token)
        {
            var startingStack = await _upiSolver.ShowEffectiveStackAsync(token);

            var chipsInvested = await GetPlayersChipsInvested(upiNode);

            var availableSeats = PokerHelper.GetAbsolutePositions(_loadedSimFile!.TableSize, StraddleType.None);

            var results = new Dictionary<AbsolutePosition, float>();
            foreach (var availableSeat in availableSeats)
            {
                if (!chipsInvested.ContainsKey(availableSeat))
                {
                    results[availableSeat] = startingStack;
                }
                else
                {
                    results[availableSeat] = startingStack - chipsInvested[availableSeat];
                }
            }

            return results;
        }

        public async Task<Dictionary<AbsolutePosition, float>> GetStartingStacks(CancellationToken token)
        {
            // Every seat for the table size gets the same effective stack.
            var startingStack = await _upiSolver.ShowEffectiveStackAsync(token);

            var availableSeats = PokerHelper.GetAbsolutePositions(_loadedSimFile!.TableSize, StraddleType.None);

            var results = new Dictionary<AbsolutePosition, float>();
            foreach (var availableSeat in availableSeats)
            {
                results[availableSeat] = startingStack;
            }

            return results;
        }

        /// <summary>
        /// A path is valid when constructing the engine succeeds. The instance is disposed straight
        /// away, and any exception yields false.
        /// </summary>
        public static bool IsValidUpiSolverExePath(string? path)
        {
            if(path == null)
            {
                return false;
            }

            try
            {
                var upiSolver = new Poker.UniversalPokerInterface.UpiSolver(path);

                upiSolver.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            _upiSolver.Dispose();
        }

        public async Task<Node?> TryGetNode(string id, CancellationToken token)
        {
            // A missing node comes back as null rather than an exception. Found nodes go through
            // the same conversion as GetNode.
            var upiNode = await _upiSolver.TryShowNode(id, token);

            if (upiNode == null)
            {
                return null;
            }

            return await ConvertUpiNodeToNode(upiNode, token);
        }      
    }
}

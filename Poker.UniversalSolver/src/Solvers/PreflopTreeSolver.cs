/*
 * Serves a fixed preflop game tree through the solver interface without running any solve; the
 * tree is given only as colon-separated node ids. The constructor turns every id, and each prefix
 * of it, into an entry of a parent-to-children lookup, which node and child queries then read and
 * nothing changes afterwards. GetNode derives a node's chips out, acting player and last action
 * from the id itself through NodeId, and takes stacks given in big blinds times the big blind in
 * chips. Ranges and strategies come back with every hand at zero, activation and loading report
 * success, and solving a script throws.
 */
using Poker.Enums;
using Poker.UniversalPokerInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Poker.UniversalSolver.Solvers
{
    public class PreflopTreeSolver : IUniversalSolver
    {
        public SimFile SimFile { get; set; }

        /// <summary>
        /// Ids exactly as passed in; GetNode marks a node End by membership here, so a listed id is
        /// End even when a longer listed id has it as prefix.
        /// </summary>
        private readonly IList<string> _allNodeIds;

        private readonly int _tableSize;

        private readonly float _sbChips;

        private readonly float _bbChips;

        private readonly float _ante;

        /// <summary>
        /// Starting stacks in big blinds, read by index in the order
        /// PokerHelper.GetAbsolutePositions returns; fewer entries than positions makes GetNode and
        /// GetStartingStacks fail on the list indexer.
        /// </summary>
        private readonly List<float> _stacks;

        private readonly StraddleType _straddleType;

        /// <summary>
        /// Maps each id and every prefix of it to its distinct direct children, in first-seen
        /// order; a full id that no longer id extends maps to an empty list.
        /// </summary>
        private readonly Dictionary<string, List<string>> _nodeChildLookup = new Dictionary<string, List<string>>();

        public PreflopTreeSolver(
            IList<string> allNodeIds,
            int tableSize, float sbChips, float bbChips, float ante, List<float> stacks, StraddleType straddleType = StraddleType.None)
        {
            _allNodeIds = allNodeIds;
            _tableSize = tableSize;
            _sbChips = sbChips;
            _bbChips = bbChips;
            _stacks = stacks;
            _straddleType = straddleType;
            _ante = ante;

            SimFile = new SimFile(PokerHelper.GetAbsolutePositions(tableSize, _straddleType),
                bbChips, true, tableSize, SimFileType.NodeIdTree);

            foreach(string id in _allNodeIds)
            {
                // For "a:b:c" this adds a→a:b and a:b→a:b:c, and a:b:c as a key with no
                // children.
                string[] parts = id.Split(':');

                for(int i = 0; i < parts.Length; i++)
                {
                    string key = string.Join(":", parts.Take(i + 1));
                    // At the last part Take(i + 2) yields the whole id again, so child equals key
                    // there, which is why the add below is limited to i < parts.Length - 1.
                    string child = string.Join(":", parts.Take(i + 2));

                    if (!_nodeChildLookup.ContainsKey(key))
                    {
                        _nodeChildLookup.Add(key, new List<string>());
                    }

                    // The Contains check keeps children distinct: for ids a:b and a:b:c, a gets
                    // a:b once, and a repeated id adds nothing new.
                    if (i < parts.Length - 1 && !_nodeChildLookup[key].Contains(child))
                    {
                        _nodeChildLookup[key].Add(child);
                    }
                }
            }
        }
        /// <summary>
        /// No license is checked; like IsActivated and LoadSim this reports success whatever it is
        /// given.
        /// </summary>
        public Task<bool> Activate(string license)
        {
            return Task.FromResult(true);
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// The street is ignored. Every child is also added as a key by the constructor, so the set
        /// equals the lookup's keys, and HashSet order gives callers no particular ordering.
        /// </summary>
        public Task<List<string>> GetAllNodeIds(Street? street, CancellationToken token)
        {
            HashSet<string> allIds = new HashSet<string>();

            foreach(KeyValuePair<string, List<string>> kvp in _nodeChildLookup)
            {
                allIds.Add(kvp.Key);

                foreach(string child in kvp.Value)
                {
                    allIds.Add(child);
                }
            }

            return Task.FromResult( allIds.ToList() );
        }

        /// <summary>
        /// An id unknown to the lookup fails with KeyNotFoundException at the latest when
        /// ChildCount is read; TryGetNode is the call that returns null instead.
        /// </summary>
        public Task<Node> GetNode(string id, CancellationToken token)
        {
            // Takes the final entry of the chips-out sequence, which is the state after the last
            // action in the id.
            KeyValuePair<string, Dictionary<AbsolutePosition, List<float>>> chipsOutLookup = NodeId.GetPlayersChipsOut(id, _tableSize, _sbChips, _bbChips, _ante, _straddleType).Last();

            Dictionary<AbsolutePosition, List<float>> chipsOut = chipsOutLookup.Value;

            Dictionary<AbsolutePosition, float> latestContribution = new Dictionary<AbsolutePosition, float>();

            foreach(KeyValuePair<AbsolutePosition, List<float>> kvp in chipsOut)
            {
                AbsolutePosition position = kvp.Key;

                // Only the first value in each position's list is taken as that position's
                // contribution at this node.
                float chips = kvp.Value.First();

                latestContribution.Add(position, chips);
            }

            List<AbsolutePosition> positions = PokerHelper.GetAbsolutePositions(_tableSize, _straddleType);

            Dictionary<AbsolutePosition, float> stacks = new Dictionary<AbsolutePosition, float>();

            int i = 0;

            foreach(AbsolutePosition position in positions)
            {
                // Example: a stack of 100 big blinds with _bbChips of 2 and 6 chips put in gives
                // 100 * 2 - 6 = 194 chips. A position missing from the chips out throws at the
                // next line.
                float chips = _stacks[i] * _bbChips;

                chips -= latestContribution[position];

                stacks.Add(position, chips);

                i++;
            }

            PlayerAction? lastAction = NodeId.GetLastAction(id, _tableSize, _sbChips, _bbChips, _ante, _straddleType);

            // Any id that was passed in is reported as End, and every shorter prefix as
            // Decision. Preflop every chip put in is in the chips out, so the main pot is empty.
            Node result = new Node()
            {
                ActingPlayerPosition = NodeId.GetActingPlayerPosition(id, _tableSize, _straddleType),
                Board = new List<string>(),
                ChildCount = _nodeChildLookup[id].Count,
                Id = id,
                MainPot = 0,
                PlayersChipsOut = latestContribution,
                PlayerStacks = stacks,
                Type = _allNodeIds.Contains(id) ? NodeType.End : NodeType.Decision,
                PlayerAction = lastAction
            };

            return Task.FromResult(result);
        }

        public async Task<List<Node>> GetNodeChildren(string id, CancellationToken token)
        {
            // Children are built one at a time, in the order they were first seen in the id list;
            // an unknown id throws KeyNotFoundException.
            List<string> childIds = _nodeChildLookup[id];

            List<Node> nodes = new List<Node>();

            foreach(string childId in childIds)
            {
                nodes.Add( await GetNode(childId, token));
            }

            return nodes;
        }

        public Task<Dictionary<string, float>> GetPlayerComboGroupRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token)
        {
            Dictionary<string, float> range = new Dictionary<string, float>();

            // Every combo group is present with weight 0, whatever the player or id, neither of
            // which is read.
            for(int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
            {
                string hand = PokerHelper.ComboGroupOrder[i];

                range.Add(hand, 0);
            }

            return Task.FromResult(range);
        }

        public Task<Dictionary<string, float>> GetPlayerRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token)
        {
            Dictionary<string, float> range = new Dictionary<string, float>();

            // Same as the combo group range, but keyed by individual hands, all at 0.
            for(int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
            {
                string hand = PokerHelper.HandOrder[i];

                range.Add(hand, 0);
            }

            return Task.FromResult(range);
        }

        public Task<List<PlayerActionOption>> GetPlayerStrategy(string id, bool isEvIncludingChipsOut, CancellationToken token)
        {
            List<string> childIds = _nodeChildLookup[id];

            List<PlayerActionOption> results = new List<PlayerActionOption>();

            Dictionary<string, float> comboFreqs = new Dictionary<string, float>();

            Dictionary<string, float> comboGroupFreqs = new Dictionary<string, float>();

            for(int i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
            {
                string hand = PokerHelper.HandOrder[i];

                comboFreqs.Add(hand, 0f);
            }

            for(int i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
            {
                string comboGroup = PokerHelper.ComboGroupOrder[i];

                comboGroupFreqs.Add(comboGroup, 0f);
            }

            foreach (string childId in childIds)
            {
                // Every option references the same two all-zero dictionaries, so a change made
                // through one option shows in every option and in both its EV and frequency
                // fields.
                PlayerActionOption option = new PlayerActionOption()
                {
                    ComboEvs = comboFreqs,
                    ComboFrequencies = comboFreqs,
                    ComboGroupEvs = comboGroupFreqs,
                    ComboGroupFrequencies = comboGroupFreqs,
                    NodeId = childId,
                    PlayerAction = NodeId.GetLastAction(childId, _tableSize, _sbChips, _bbChips, _ante, _straddleType)
                };

                results.Add(option);
            }

            return Task.FromResult(results);
        }

        /// <summary>
        /// Uses the same big-blind-to-chips scaling as GetNode, with nothing yet subtracted for
        /// blinds or antes.
        /// </summary>
        public Task<Dictionary<AbsolutePosition, float>> GetStartingStacks(CancellationToken token)
        {
            List<AbsolutePosition> positions = PokerHelper.GetAbsolutePositions(_tableSize, _straddleType);

            Dictionary<AbsolutePosition, float> stacks = new Dictionary<AbsolutePosition, float>();

            int i = 0;

            foreach (AbsolutePosition position in positions)
            {
                // Stacks follow the position list order, as in GetNode.
                stacks.Add(position, _stacks[i] * _bbChips);

                i++;
            }

            return Task.FromResult(stacks);
        }

        /// <summary>
        /// A tree given as node ids has nothing to solve.
        /// </summary>
        public Task SolveScript(string script, float bbInChips, int tableSize, List<AbsolutePosition> positions, Progress<float> progress, CancellationToken stopSolveToken, CancellationToken token)
        {
            throw new NotSupportedException("A preflop id tree cannot solve scripts");
        }

        public Task<bool> IsActivated()
        {
            return Task.FromResult(true);
        }

        public Task<bool> LoadSim(SimFile simFile, CancellationToken token)
        {
            return Task.FromResult(true);
        }

        public async Task<Node?> TryGetNode(string id, CancellationToken token)
        {
            // Because every child is also a key, an id passes only if it or a longer id starting
            // with it was given to the constructor; any other id returns null before GetNode is
            // reached.
            if (!_nodeChildLookup.ContainsKey(id) &&
                !_nodeChildLookup.Any(x => x.Value.Contains(id)))
            {
                return null;
            }

            return await GetNode(id, token);
        }
    }
}

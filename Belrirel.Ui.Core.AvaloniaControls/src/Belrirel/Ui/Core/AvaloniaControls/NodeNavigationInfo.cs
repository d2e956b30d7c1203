/*
 * Turns solver node ids into per-street rows of decision items for a navigation view: each row is
 * a point where one player acts, and its children are that player's possible actions, labelled and
 * sorted. Preflop ids arrive as strings through UpdatePreflopNodes, while flop, turn and river
 * arrive as Node lists whose ids also carry the board cards and, when enabled, the action
 * percentages used as labels. Setting SelectedNodeId, whether directly, through SetSelectedNodeId
 * or from a relay command, runs AddMissingNodes, SetActiveItem and SetMostRecentSelection, which
 * add rows, move the selection and active flags, and drop later streets when a new branch is
 * chosen. The preflop, flop and turn updates reset every later street, so streets are loaded in
 * order. Each command handler then raises NodeChangedCommand with the resulting id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belrirel.Ui.Core.Models;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace Belrirel.Ui.Core.AvaloniaControls;

public partial class NodeNavigationInfo : ObservableObject
{
    /// <summary>
    /// Each tree maps a node id to its direct child ids, filled by BuildNodeIdTree. The preflop
    /// tree uses the default "r" start, so "r:0:c:f" gives "r" → ["r:0"], "r:0" → ["r:0:c"] and
    /// "r:0:c" → ["r:0:c:f"].
    /// </summary>
    private readonly Dictionary<string, List<string>> _preflopNodeTree = new();
    /// <summary>
    /// Postflop trees only record prefixes from the segment equal to the street's card string
    /// onward, so preflop prefixes never appear in them.
    /// </summary>
    private readonly Dictionary<string, List<string>> _flopNodeIdTree = new();
    private readonly Dictionary<string, List<string>> _turnNodeIdTree = new();
    private readonly Dictionary<string, List<string>> _riverNodeIdTree = new();

    /// <summary>
    /// Kept so ChildNodesToSelectableItems can find a node by id and read its PlayerAction for the
    /// label.
    /// </summary>
    private List<Node> _flopNodes = new();
    private List<Node> _turnNodes = new();
    private List<Node> _riverNodes = new();

    /// <summary>
    /// Rows are the path currently shown: every row after the first has a ParentNodeId equal to a
    /// child of the row before it, the first child when built, the selected child after a click.
    /// </summary>
    [ObservableProperty] private ObservableCollection<NodeDecisionItem> _preflopNodeDecisions = new();
    [ObservableProperty] private ObservableCollection<NodeDecisionItem> _flopNodeDecisions = new();
    [ObservableProperty] private ObservableCollection<NodeDecisionItem> _turnNodeDecisions = new();
    [ObservableProperty] private ObservableCollection<NodeDecisionItem> _riverNodeDecisions = new();

    /// <summary>
    /// The generated setter calls OnSelectedNodeIdChanged only when the value actually changes.
    /// </summary>
    [ObservableProperty] private string _selectedNodeId;

    /// <summary>
    /// Board cards parsed from node ids; ClearForStreet resets them to empty when an earlier street
    /// changes.
    /// </summary>
    [ObservableProperty] private List<string> _flopCards;
    [ObservableProperty] private string _turnCard;
    [ObservableProperty] private string _riverCard;

    [ObservableProperty] private bool _isShowingCards;

    private readonly float _sbInChipsPre;
    /// <summary>
    /// Divisor that turns preflop chip amounts into big blinds for labels.
    /// </summary>
    private readonly float _bbInChipsPre;
    private readonly float _ante;
    private readonly int _tableSize;

    /// <summary>
    /// When true, every preflop action is enabled even if no flop start node lies beneath it.
    /// </summary>
    private readonly bool _isAllowingNonPostflopNodes;
    private readonly StraddleType _straddleType;
    private readonly bool _isShowingPercentPostflop;
    /// <summary>
    /// Ids used to decide whether a preflop action leads to a flop; may be null, which counts as no
    /// flop nodes.
    /// </summary>
    private readonly IList<string> _flopStartingNodes;

    public NodeNavigationInfo(IList<string> flopStartNodes, float sbInChipsPre, float bbInChipsPre, float ante,
        int tableSize, bool isAllowingNonPostflopNodes, StraddleType straddleType, bool isShowingPercentPostflop)
    {
        _flopStartingNodes = flopStartNodes;
        _sbInChipsPre = sbInChipsPre;
        _bbInChipsPre = bbInChipsPre;
        _ante = ante;
        _tableSize = tableSize;
        _isAllowingNonPostflopNodes = isAllowingNonPostflopNodes;
        _straddleType = straddleType;
        _isShowingPercentPostflop = isShowingPercentPostflop;
    }

    /// <summary>
    /// Divisor for postflop chip amounts; it must be set before postflop rows are built, since
    /// every postflop bet label divides by it.
    /// </summary>
    public float BbInChipsPost { get; set; }


    /// <summary>
    /// Raised with SelectedNodeId after each command handler finishes.
    /// </summary>
    public event EventHandler<string>? NodeChangedCommand;

    /// <summary>
    /// Goes through the property, so the change handler runs; passing the current id does nothing.
    /// </summary>
    public void SetSelectedNodeId(string nodeId)
    {
        SelectedNodeId = nodeId;
    }

    /// <summary>
    /// Rebuilds nodeTree from scratch: for each id, every prefix from the cardsString segment
    /// onward becomes a parent of the prefix one segment longer, with duplicate children skipped,
    /// so ids sharing a path merge into one tree.
    /// </summary>
    private static void BuildNodeIdTree(IEnumerable<string> nodeIds, Dictionary<string, List<string>> nodeTree,
        string cardsString = "r")
    {
        nodeTree.Clear();
        foreach (var nodeId in nodeIds)
        {
            var hasFlop = false;
            var segments = nodeId.Split(':');

            // The last segment is never a parent, because a leaf only appears as a child.
            for (var i = 0; i < segments.Length - 1; i++)
            {
                // Once the start segment is seen, every later segment of this id is recorded too.
                if (segments[i] == cardsString) hasFlop = true;

                if (!hasFlop) continue;

                var parentId = string.Join(":", segments.Take(i + 1));
                var childId = string.Join(":", segments.Take(i + 2));

                if (!nodeTree.ContainsKey(parentId))
                {
                    nodeTree.Add(parentId, new List<string>());
                }

                if (!nodeTree[parentId].Contains(childId))
                {
                    nodeTree[parentId].Add(childId);
                }
            }
        }
    }

    /// <summary>
    /// Makes sure every prefix of nodeId that is a parent on its street has a row, so a selection
    /// coming from outside the rows can still be shown. For each new row it also follows first
    /// children down to a leaf, as the street builders do.
    /// </summary>
    private void AddMissingNodes(string nodeId)
    {
        var sequenceOfActions = nodeId.Split(':');
        var tempIds = new List<string>();
        Street street = Street.Preflop;

        for (var i = 0; i < sequenceOfActions.Length - 1; i++)
        {
            var token = sequenceOfActions[i];
            tempIds.Add(token);

            // The root token is skipped, so rows start at "r:0" and never at "r" alone.
            if (token == "r") continue;

            // A card segment only moves the street on by one and is itself never a row; a segment
            // holding all three flop cards still counts once.
            if (PokerHelper.CARD_REGEX.IsMatch(token))
            {
                street = street + 1;
                continue;
            }

            var (tree, nodeDecisions) = street switch
            {
                Street.Preflop => (_preflopNodeTree, PreflopNodeDecisions),
                Street.Flop => (_flopNodeIdTree, FlopNodeDecisions),
                Street.Turn => (_turnNodeIdTree, TurnNodeDecisions),
                Street.River => (_riverNodeIdTree, RiverNodeDecisions),
                _ => throw new NotImplementedException()
            };
            var partialNodeId = string.Join(':', tempIds);

            // A prefix that already heads a row, or has no children on this street, needs no new
            // row.
            if (nodeDecisions.Any(n => n.ParentNodeId == partialNodeId) ||
                !tree.TryGetValue(partialNodeId, out var childNodes))
            {
                continue;
            }

            var selectableItems = ChildNodesToSelectableItems(childNodes);

            nodeDecisions.Add(new NodeDecisionItem
            {
                ParentNodeId = partialNodeId,
                Street = street,
                Position = NodeId.GetActingPlayerPosition(partialNodeId, _tableSize, _straddleType).ToString(),
                Children = new ObservableCollection<NodeChildItem>(selectableItems)
            });

            // Follows first children until an id with no children in this street's tree; those
            // rows show the default line below the added prefix.
            while (true)
            {
                var selectedId = nodeDecisions.Last().Children.First().Id;

                if (!tree.TryGetValue(selectedId, out var selectedChildNodes))
                {
                    break;
                }

                var selectableDecisionItems = ChildNodesToSelectableItems(selectedChildNodes);
                var actingPlayerPosition = NodeId.GetActingPlayerPosition(selectedId, _tableSize, _straddleType)
                    .ToString();
                nodeDecisions.Add(new NodeDecisionItem
                {
                    ParentNodeId = selectedId,
                    Street = street,
                    Position = actingPlayerPosition,
                    Children = new ObservableCollection<NodeChildItem>(selectableDecisionItems)
                });
            }

            // Provisional flag; SetActiveItem, which runs right after from the change handler,
            // recomputes it for all rows.
            nodeDecisions.First().IsCurrentlyActive = true;
        }
    }

    /// <summary>
    /// Resets every street after the given one: rows, board cards and trees. Preflop clears flop,
    /// turn and river; Flop clears turn and river; Turn clears river; River clears nothing.
    /// </summary>
    private void ClearForStreet(Street street)
    {
        if (street == Street.Preflop)
        {
            FlopNodeDecisions.Clear();
            TurnNodeDecisions.Clear();
            RiverNodeDecisions.Clear();
            FlopCards = new List<string>();
            TurnCard = "";
            RiverCard = "";
            _flopNodeIdTree.Clear();
            _turnNodeIdTree.Clear();
            _riverNodeIdTree.Clear();
        }
        else if (street == Street.Flop)
        {
            TurnNodeDecisions.Clear();
            RiverNodeDecisions.Clear();
            TurnCard = "";
            RiverCard = "";
            _turnNodeIdTree.Clear();
            _riverNodeIdTree.Clear();
        }
        else if (street == Street.Turn)
        {
            RiverNodeDecisions.Clear();
            RiverCard = "";
            _riverNodeIdTree.Clear();
        }
    }

    /// <summary>
    /// Rebuilds the preflop tree and rows from the given ids and resets all postflop state. The
    /// first row belongs to positions[0], and further rows follow first children down to a leaf.
    /// </summary>
    public void UpdatePreflopNodes(IList<string> nodesIds)
    {
        BuildNodeIdTree(nodesIds, _preflopNodeTree);
        // Runs after the tree is built, since postflop rows and trees hang on the old preflop
        // line.
        ClearForStreet(Street.Preflop);

        var positions = PokerHelper.GetAbsolutePositions(_tableSize, _straddleType);

        // The indexer throws KeyNotFoundException unless some id has "r:0" followed by at least
        // one more segment.
        var rootChildIds = _preflopNodeTree["r:0"];
        var childItems = ChildNodesToSelectableItems(rootChildIds);

        PreflopNodeDecisions = new ObservableCollection<NodeDecisionItem>
        {
            new()
            {
                ParentNodeId = "r:0",
                Street = Street.Preflop,
                Position = positions[0].ToString(),
                Children = new ObservableCollection<NodeChildItem>(childItems)
            }
        };

        // Each pass appends the row headed by the first child of the last row; it ends at a child
        // with no entry in the tree.
        while (true)
        {
            var selectedId = PreflopNodeDecisions.Last().Children.First().Id;
            if (!_preflopNodeTree.TryGetValue(selectedId, out var selectableChildNodes))
            {
                break;
            }

            var selectableItems = ChildNodesToSelectableItems(selectableChildNodes);
            var actingPlayerPosition = NodeId.GetActingPlayerPosition(selectedId, _tableSize, _straddleType).ToString();
            PreflopNodeDecisions.Add(new NodeDecisionItem
            {
                ParentNodeId = selectedId,
                Street = Street.Preflop,
                Position = actingPlayerPosition,
                Children = new ObservableCollection<NodeChildItem>(selectableItems)
            });
        }

        // Provisional flag; SetActiveItem recomputes it once a node is selected.
        PreflopNodeDecisions.First().IsCurrentlyActive = true;
    }

    /// <summary>
    /// Replaces the flop nodes, takes the flop cards from the first node's id, builds the flop tree
    /// rooted at the card segment and rebuilds the flop rows. An empty list resets turn and river
    /// state and returns.
    /// </summary>
    public void UpdateFlopNodes(IList<Node> nodes)
    {
        _flopNodes = nodes.ToList();

        if (!nodes.Any())
        {
            ClearForStreet(Street.Flop);

            return;
        }

        var cardString = nodes.First().Id;
        // Every card match in the first id becomes part of FlopCards.
        var cardMatches = PokerHelper.CARD_REGEX.Matches(cardString).Select(m => m.Value);
        FlopCards = cardMatches.ToList();

        // The cards joined without separators must equal the id's card segment exactly, or no
        // prefix is recorded and the tree stays empty.
        BuildNodeIdTree(nodes.Select(n => n.Id), _flopNodeIdTree, string.Join("", FlopCards));
        // Only turn and river are reset here; FlopCards set above is kept.
        ClearForStreet(Street.Flop);

        // The tree's first entry is used as the street root, as BuildNodeIdTree adds the
        // card-segment prefix of the first id before any other key. First throws
        // InvalidOperationException on an empty tree.
        var playerPositions = NodeId.GetActivePlayersAtNode(_flopNodeIdTree.First().Value.First(), _tableSize,
            _straddleType);
        FlopNodeDecisions = new ObservableCollection<NodeDecisionItem>();
        PopulateNodeSelectionItems(_flopNodeIdTree, playerPositions, FlopNodeDecisions, Street.Flop);
        FlopNodeDecisions.First().IsCurrentlyActive = true;
    }

    public void UpdateTurnNodes(IList<Node> nodes)
    {
        // An empty list resets turn and river state and returns.
        _turnNodes = nodes.ToList();

        if (!nodes.Any())
        {
            ClearForStreet(Street.Flop);

            return;
        }

        var nodeIds = nodes.Select(n => n.Id);

        // The turn card is the last card match in the first id, the one furthest right.
        TurnCard = PokerHelper.CARD_REGEX.Matches(nodes.First().Id).Select(m => m.Value).Last();
        BuildNodeIdTree(nodeIds, _turnNodeIdTree, TurnCard);

        // Only the river is reset; TurnCard set above is kept.
        ClearForStreet(Street.Turn);

        var playerPositions = NodeId.GetActivePlayersAtNode(_turnNodeIdTree.First().Value.First(), _tableSize,
            _straddleType);
        TurnNodeDecisions = new ObservableCollection<NodeDecisionItem>();
        PopulateNodeSelectionItems(_turnNodeIdTree, playerPositions, TurnNodeDecisions, Street.Turn);
        TurnNodeDecisions.First().IsCurrentlyActive = true;
    }

    public void UpdateRiverNodes(IList<Node> nodes)
    {
        // An empty list resets river state and returns.
        _riverNodes = nodes.ToList();

        if (!nodes.Any())
        {
            ClearForStreet(Street.Turn);

            return;
        }

        // No ClearForStreet call is made: BuildNodeIdTree clears the river tree itself and a new
        // rows collection is assigned below.
        RiverCard = PokerHelper.CARD_REGEX.Matches(nodes.First().Id).Select(m => m.Value).Last();
        BuildNodeIdTree(nodes.Select(n => n.Id), _riverNodeIdTree, RiverCard);

        var playerPositions = NodeId.GetActivePlayersAtNode(_riverNodeIdTree.First().Value.First(), _tableSize,
            _straddleType);
        RiverNodeDecisions = new ObservableCollection<NodeDecisionItem>();
        PopulateNodeSelectionItems(_riverNodeIdTree, playerPositions, RiverNodeDecisions, Street.River);
        RiverNodeDecisions.First().IsCurrentlyActive = true;
    }

    /// <summary>
    /// Appends the street's first row, headed by the tree's first key and labelled with
    /// positions[0], then follows first children down to a leaf, one row per parent.
    /// </summary>
    private void PopulateNodeSelectionItems(Dictionary<string, List<string>> nodeIdTree, List<AbsolutePosition> positions,
        ObservableCollection<NodeDecisionItem> nodeSelectionItems, Street street)
    {
        var rootChildIds = nodeIdTree.First().Value;
        var childItems = ChildNodesToSelectableItems(rootChildIds);

        nodeSelectionItems.Add(new()
        {
            ParentNodeId = nodeIdTree.First().Key,
            Street = street,
            Position = positions[0].ToString(),
            Children = new ObservableCollection<NodeChildItem>(childItems)
        });

        while (true)
        {
            var selectedId = nodeSelectionItems.Last().Children.First().Id;
            if (!nodeIdTree.TryGetValue(selectedId, out var selectableChildNodes))
            {
                break;
            }

            var selectableItems = ChildNodesToSelectableItems(selectableChildNodes);
            var actingPlayerPosition = NodeId.GetActingPlayerPosition(selectedId, _tableSize, _straddleType).ToString();
            nodeSelectionItems.Add(new NodeDecisionItem
            {
                ParentNodeId = selectedId,
                Street = street,
                Position = actingPlayerPosition,
                Children = new ObservableCollection<NodeChildItem>(selectableItems)
            });
        }
    }

    /// <summary>
    /// Builds one labelled child item per id. The street comes from the number of card matches in
    /// the first id, so all ids are taken to be on the same street. Labels come from
    /// ConvertIdToActionString, or from the node's PlayerAction when postflop percentages are
    /// shown. An empty list returns an empty list.
    /// </summary>
    private List<NodeChildItem> ChildNodesToSelectableItems(List<string> nodeIds)
    {
        if (!nodeIds.Any()) return new List<NodeChildItem>();

        var street = PokerHelper.GetStreetFromCardCount(PokerHelper.CARD_REGEX.Matches(nodeIds.First()).Count);

        // Preflop has no node list, so no solution is found and the id-derived label stays.
        var streetNodes = street switch
        {
            Street.Flop => _flopNodes,
            Street.Turn => _turnNodes,
            Street.River => _riverNodes,
            _ => new List<Node>()
        };

        var items = new List<NodeChildItem>();

        foreach (var nodeId in nodeIds)
        {
            var actionString = ConvertIdToActionString(nodeId, street == Street.Preflop, _tableSize);

            var solution = streetNodes.FirstOrDefault(n => n.Id == nodeId);

            // Types ordered before Bet use the plain ToString, other types the overload taking
            // true.
            if (street >= Street.Flop && _isShowingPercentPostflop)
            {
                if (solution?.PlayerAction != null)
                {
                    actionString = solution.PlayerAction.Type < ActionType.Bet
                        ? solution.PlayerAction.ToString()
                        : solution.PlayerAction.ToString(true);
                }
            }

            // A preflop action counts as leading to a flop when some flop start id is its id or
            // begins with its id and ":". Without that, it is enabled only when non-postflop nodes
            // are allowed.
            var hasPostflopNodes = street < Street.Flop
                ? _flopStartingNodes?.Any(id => id == nodeId || id.StartsWith(nodeId + ":")) ?? false
                : true;

            // Postflop actions are always enabled; preflop ones need either the allow flag or a
            // flop beneath them.
            var isEnabled = street >= Street.Flop || _isAllowingNonPostflopNodes ||
                            hasPostflopNodes;

            var info = new NodeChildItem(nodeId, actionString)
            {
                IsEnabled = isEnabled,
                HasPostflopNodes = hasPostflopNodes,
                Street = street
            };
            items.Add(info);
        }

        // Sort key is the label's first word as an index into the order times 1,000,000, plus its
        // number times 100. "Fold" gives 0, "Call" 2,000,000, "Raise 2.5" 4,000,250, so a type
        // always sorts before later types and sizes sort within a type.
        items = items
            .OrderBy(si =>
            {
                var parts = si.ActionLabel.Split(' ');
                var order = new[] { "Fold", "Check", "Call", "Bet", "Raise" };
                var orderIndex = Array.IndexOf(order, parts[0]); // "Fold", "Check", "Call", "Bet", "Raise"
                if (orderIndex == -1) return int.MaxValue; // unknown goes last

                var percent = parts.Length > 1 ? float.Parse(parts[1].Replace("%", "")) : 0;
                return (orderIndex * 1000000) + (int)(percent * 100); // sort by type then percent
            })
            .ToList();

        return items;
    }

    /// <summary>
    /// Builds the button label for the last action in nodeId. A preflop bet returns at once: "b250"
    /// with a preflop big blind of 100 gives "Raise 2.5". Otherwise the whole id is replayed to
    /// track who acts, whether a bet is open on the street and whether it was raised, and the text
    /// of the last bet or call token is returned.
    /// </summary>
    private string ConvertIdToActionString(string nodeId, bool isPreflop, int tableSize)
    {
        var actions = nodeId.Split(':');

        var bbInChips = isPreflop ? _bbInChipsPre : BbInChipsPost;

        if (isPreflop && actions.Last().StartsWith("b"))
        {
            var raiseAmount = double.Parse(actions.Last().Substring(1));
            raiseAmount = Math.Round(raiseAmount / bbInChips, 2);

            return $"Raise {raiseAmount:0.##}";
        }

        // Fold
        if (actions.Last() == "f")
        {
            return "Fold";
        }

        var isBetOpen = true;
        var isRaised = false;
        var betCallText = string.Empty;
        var positions = PokerHelper.GetAbsolutePositions(tableSize, _straddleType);
        var positionIndex = 0;

        // Process the list of actions for the node and find the resulting text
        foreach (var action in actions)
        {
            // "r" and "0" are the root segments and belong to no player.
            if (action == "r" || action == "0")
                continue;

            // Wraps around the table once every remaining player has acted.
            if (positionIndex >= positions.Count()) positionIndex = 0;

            if (action[0] == 'f')
            {
                // The folding player leaves the list, and the index does not advance, because the
                // next player moves into the same slot.
                positions.Remove(positions[positionIndex]);
                continue;
            }

            if (PokerHelper.CARD_REGEX.IsMatch(action))
            {
                // On each new street, multiway order follows the position enum's values, and
                // heads-up order is BB then SB.
                positions = tableSize > 2
                    ? positions.OrderBy(p => (int)p).ToList()
                    : new List<AbsolutePosition> { AbsolutePosition.BB, AbsolutePosition.SB };
                // isBetOpen starts true so the preflop blinds count as an open bet, and each card
                // resets it. A first postflop bet reads "Bet" and any later one reads "Raise".
                isBetOpen = false;
                isRaised = false;
                positionIndex = 0;
                continue;
            }

            // Bet or raise
            if (action.StartsWith('b'))
            {
                // The chip amount follows the 'b'. "b50" with BbInChipsPost 10 gives 5, read as
                // "Bet 5" on an unopened street and as "Raise 5" otherwise.
                var size = double.Parse(action[1..^0]);
                size = Math.Round(size / bbInChips, 2);

                // If we've done a bet on this street it's a raise
                betCallText = (isBetOpen ? "Raise " : "Bet ") + $"{size:0.##}";
                // Records whether this bet raised an earlier one, which decides the preflop BB
                // check case below.
                isRaised = isBetOpen;
                isBetOpen = true;
            }
            else if (action.StartsWith('c'))
            {
                var position = positions[positionIndex];

                if (isPreflop && position == AbsolutePosition.BB && !isRaised)
                {
                    // Just the BB
                    betCallText = "Check";
                }
                else if (isBetOpen)
                {
                    betCallText = "Call";
                }
                else
                {
                    betCallText = "Check";
                }
            }

            // Every bet, call or other non-fold action moves to the next player.
            positionIndex++;
        }

        return betCallText;
    }

    /// <summary>
    /// Runs UpdateActionItems street by street in order, and a new branch on one street resets all
    /// later streets. Then it marks as active each row holding a child exactly one segment deeper
    /// than nodeId that starts with it: for "r:0:c" that is the row containing "r:0:c:f".
    /// </summary>
    private void SetActiveItem(string nodeId)
    {
        if (string.IsNullOrWhiteSpace(nodeId)) return;

        (PreflopNodeDecisions, var isNewBranching) = UpdateActionItems(PreflopNodeDecisions, _preflopNodeTree,
            nodeId,
            Street.Preflop);

        if (isNewBranching) ClearForStreet(Street.Preflop);

        (FlopNodeDecisions, isNewBranching) = UpdateActionItems(FlopNodeDecisions, _flopNodeIdTree, nodeId,
            Street.Flop);

        if (isNewBranching) ClearForStreet(Street.Flop);

        (TurnNodeDecisions, isNewBranching) = UpdateActionItems(TurnNodeDecisions, _turnNodeIdTree,
            nodeId, Street.Turn);

        if (isNewBranching) ClearForStreet(Street.Turn);

        (RiverNodeDecisions, isNewBranching) = UpdateActionItems(RiverNodeDecisions, _riverNodeIdTree,
            nodeId, Street.River);

        if (isNewBranching) ClearForStreet(Street.River);

        // Counted before any card is trimmed, so postflop rows are matched against the full depth
        // of the original id.
        var segmentCount = nodeId.Split(':').Length;

        foreach (var pnd in PreflopNodeDecisions)
        {
            pnd.IsCurrentlyActive = pnd.Children.Any(n =>
                n.Id.Split(':').Length == segmentCount + 1 && n.Id.StartsWith(nodeId));
        }

        // An id ending with a dealt card loses that card, so the first actions after it, on the
        // street it starts, still match.
        var parts = nodeId.Split(':');
        if (PokerHelper.CARD_REGEX.IsMatch(parts.Last()))
        {
            nodeId = nodeId[..(nodeId.LastIndexOf(':') + 1)];
        }

        foreach (var fnd in FlopNodeDecisions)
        {
            fnd.IsCurrentlyActive = fnd.Children.Any(n =>
                n.Id.Split(':').Length == segmentCount + 1 && n.Id.StartsWith(nodeId));
        }

        foreach (var tnd in TurnNodeDecisions)
        {
            tnd.IsCurrentlyActive = tnd.Children.Any(n =>
                n.Id.Split(':').Length == segmentCount + 1 && n.Id.StartsWith(nodeId));
        }

        foreach (var rnd in RiverNodeDecisions)
            rnd.IsCurrentlyActive = rnd.Children.Any(n =>
                n.Id.Split(':').Length == segmentCount + 1 && n.Id.StartsWith(nodeId));
    }

    /// <summary>
    /// Clears the flag on every child of every row on all four streets, so at most the given item
    /// keeps it.
    /// </summary>
    public void SetMostRecentSelection(NodeChildItem selectedItem)
    {
        foreach (var nsi in PreflopNodeDecisions)
        {
            foreach (var si in nsi.Children)
            {
                si.IsMostRecentSelection = false;
            }
        }

        foreach (var nsi in FlopNodeDecisions)
        {
            foreach (var si in nsi.Children)
            {
                si.IsMostRecentSelection = false;
            }
        }

        foreach (var nsi in TurnNodeDecisions)
        {
            foreach (var si in nsi.Children)
            {
                si.IsMostRecentSelection = false;
            }
        }

        foreach (var nsi in RiverNodeDecisions)
        {
            foreach (var si in nsi.Children)
            {
                si.IsMostRecentSelection = false;
            }
        }

        selectedItem.IsMostRecentSelection = true;
    }

    /// <summary>
    /// Updates selection flags for one street and returns the rows to keep, plus whether a new
    /// branch was chosen. Rows are kept up to and including the first row where nodeId is an
    /// unselected child; later rows are dropped. In a row holding nodeId, only that child stays
    /// selected; elsewhere children that are prefixes of nodeId become selected. When nodeId was
    /// already selected, or is not a child on this street, the rows are returned as they are with
    /// false.
    /// </summary>
    private (ObservableCollection<NodeDecisionItem>, bool) UpdateActionItems(
        ObservableCollection<NodeDecisionItem> nodeSelectionItems, Dictionary<string, List<string>> nodeTree,
        string nodeId, Street street)
    {
        var parentFound = false;
        var branchResolved = true;
        var stageActions = new ObservableCollection<NodeDecisionItem>();
        foreach (var nsi in nodeSelectionItems)
        {
            if (!parentFound) stageActions.Add(nsi);

            // When this row holds nodeId itself, exactly that child ends up selected and all its
            // siblings are deselected.
            var hasDirectHit = nsi.Children.Any(i => i.Id == nodeId);

            foreach (var item in nsi.Children)
            {
                var childNodeId = item.Id;

                if (nodeId == childNodeId && !item.IsSelected)
                {
                    parentFound = true;

                    if (!item.IsSelected)
                        branchResolved = false;
                }

                if (hasDirectHit)
                {
                    item.IsSelected = nodeId == childNodeId;
                }
                else
                {
                    if (nodeId.StartsWith(childNodeId + ":"))
                    {
                        item.IsSelected = true;
                    }
                    else if (!branchResolved)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        if (branchResolved) return (stageActions, false);

        // The last kept row is the one holding nodeId, which was just selected above, so this
        // First finds a match.
        var selectedChild = stageActions.Last().Children.First(i => i.IsSelected).Id;

        if (!nodeTree.TryGetValue(selectedChild, out var selectableChildNodes))
        {
            // A leaf still reports a new branch, so the caller resets the later streets.
            return (stageActions, true);
        }

        var selectableItems = ChildNodesToSelectableItems(selectableChildNodes);
        var actingPlayerPosition = NodeId.GetActingPlayerPosition(selectedChild, _tableSize, _straddleType).ToString();
        stageActions.Add(new NodeDecisionItem
        {
            ParentNodeId = selectedChild,
            Street = street,
            Position = actingPlayerPosition,
            Children = new ObservableCollection<NodeChildItem>(selectableItems)
        });

        // Below the new choice, the rows follow first children down to a leaf, as a fresh street
        // build would.
        while (true)
        {
            var selectedId = stageActions.Last().Children.First().Id;

            if (!nodeTree.TryGetValue(selectedId, out var selectedChildNodes))
            {
                break;
            }

            selectableChildNodes = selectedChildNodes;
            selectableItems = ChildNodesToSelectableItems(selectableChildNodes);
            actingPlayerPosition = NodeId.GetActingPlayerPosition(selectedId, _tableSize, _straddleType).ToString();
            stageActions.Add(new NodeDecisionItem
            {
                ParentNodeId = selectedId,
                Street = street,
                Position = actingPlayerPosition,
                Children = new ObservableCollection<NodeChildItem>(selectableItems)
            });
        }

        return (stageActions, true);
    }

    /// <summary>
    /// Selects the node a row's player acts at. SetActiveItem is also called directly so the rows
    /// update even when the id is unchanged and the change handler does not run.
    /// </summary>
    [RelayCommand]
    public void PlayerLabelClicked(NodeDecisionItem decisionItem)
    {
        var parentNodeId = decisionItem.ParentNodeId;
        SelectedNodeId = parentNodeId;
        SetActiveItem(parentNodeId);

        NodeChangedCommand?.Invoke(this, SelectedNodeId);
    }

    /// <summary>
    /// Selects the chosen child of the last preflop row, the node where the flop starts; First
    /// throws if no child in that row is selected.
    /// </summary>
    [RelayCommand]
    public void FlopSectionClicked(IList<NodeDecisionItem> preflopNodeDecisions)
    {
        var activeNodeId = preflopNodeDecisions.Last().Children.First(c => c.IsSelected).Id;

        SelectedNodeId = activeNodeId;
        SetActiveItem(activeNodeId);

        NodeChangedCommand?.Invoke(this, SelectedNodeId);
    }

    /// <summary>
    /// Same as the flop section, using the selected child of the last flop row.
    /// </summary>
    [RelayCommand]
    public void TurnSectionClicked(IList<NodeDecisionItem> flopNodeDecisions)
    {
        var activeNodeId = flopNodeDecisions.Last().Children.First(c => c.IsSelected).Id;

        SelectedNodeId = activeNodeId;
        SetActiveItem(activeNodeId);

        NodeChangedCommand?.Invoke(this, SelectedNodeId);
    }

    /// <summary>
    /// Same as the flop section, using the selected child of the last turn row.
    /// </summary>
    [RelayCommand]
    public void RiverSectionClicked(IList<NodeDecisionItem> turnNodeDecisions)
    {
        var activeNodeId = turnNodeDecisions.Last().Children.First(c => c.IsSelected).Id;

        SelectedNodeId = activeNodeId;
        SetActiveItem(activeNodeId);

        NodeChangedCommand?.Invoke(this, SelectedNodeId);
    }

    /// <summary>
    /// Sends the click to the handler for the child's street; each handler sets SelectedNodeId, so
    /// the rows are rebuilt before the event carries the new id.
    /// </summary>
    [RelayCommand]
    public void ActionClicked(NodeChildItem childItem)
    {
        if (childItem.Street == Street.Preflop)
        {
            PreflopActionButton_Click(childItem);
        }

        if (childItem.Street == Street.Flop)
        {
            FlopActionButton_Click(childItem);
        }

        if (childItem.Street == Street.Turn)
        {
            TurnActionButton_Click(childItem);
        }

        if (childItem.Street == Street.River)
        {
            RiverActionButton_Click(childItem);
        }

        NodeChangedCommand?.Invoke(this, SelectedNodeId);
    }


    /// <summary>
    /// MoveScrollViewer is called only when the next street has no rows yet.
    /// </summary>
    private void PreflopActionButton_Click(NodeChildItem item)
    {
        SelectedNodeId = item.Id;
        if (!FlopNodeDecisions.Any())
        {
            MoveScrollViewer();
        }
    }

    private void FlopActionButton_Click(NodeChildItem item)
    {
        SelectedNodeId = item.Id;
        if (!TurnNodeDecisions.Any())
        {
            MoveScrollViewer();
        }
    }

    private void TurnActionButton_Click(NodeChildItem item)
    {
        SelectedNodeId = item.Id;

        if (!RiverNodeDecisions.Any())
        {
            MoveScrollViewer();
        }
    }

    private void RiverActionButton_Click(NodeChildItem item)
    {
        SelectedNodeId = item.Id;
        MoveScrollViewer();
    }

    private void MoveScrollViewer()
    {
    }

    /// <summary>
    /// Runs after SelectedNodeId changes to a non-null value. AddMissingNodes runs first so that
    /// every prefix has a row before SetActiveItem moves the selection flags. The item with this id
    /// is then searched preflop first, then flop, turn and river, and marked as the most recent
    /// selection if found.
    /// </summary>
    partial void OnSelectedNodeIdChanged(string? value)
    {
        if (value == null)
            return;

        AddMissingNodes(value);
        SetActiveItem(value);

        NodeChildItem? found = PreflopNodeDecisions.SelectMany(i => i.Children).FirstOrDefault(c => c.Id == value) ??
                               FlopNodeDecisions.SelectMany(i => i.Children).FirstOrDefault(c => c.Id == value) ??
                               TurnNodeDecisions.SelectMany(i => i.Children).FirstOrDefault(c => c.Id == value) ??
                               RiverNodeDecisions.SelectMany(i => i.Children).FirstOrDefault(c => c.Id == value);


        if (found != null)
            SetMostRecentSelection(found);
    }
}

/*
 * Reads sim node ids, which are colon-separated action tokens ("r", "0", "c", "f", or "b" plus an
 * amount) with card tokens between streets. From them it derives who acted, action labels, chips
 * put in per street, remaining stacks and node types. It also folds per-hand range and strategy
 * arrays into per-category totals, and maps a chosen action onto the nearest child node.
 * GetActionLabelsFromNodeId rebuilds the id one action at a time, using LastPlayerToAct and
 * ChipsOutOnStreets; GetPlayersStackAtNode uses ChipsOutOnStreets, and GetNodeType uses
 * NextPlayerToAct. Nonzero preflop chips mark a preflop sim, and IP having fewer chips in than OOP
 * makes IP open.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Poker.Enums;

namespace Poker.UniversalPokerInterface;

public static class Helpers
{
    /// <summary>
    /// HandOrderIndexOf and the combo-group cache both return positions in this list, and
    /// Player.GetStrategyForHand uses such a position to index the per-hand strategy arrays.
    /// </summary>
    public static readonly ImmutableList<string> HAND_ORDER = PokerHelper.HandOrder;

    public static IEnumerable<string> GetActionLabelsFromNodeId(string nodeId, int oopPreflopChips, int ipPreflopChips)
    {
        var actionLabels = new List<string>();

        // Any nonzero preflop chips mark the sim as preflop; with both at zero every street is
        // read as postflop.
        var isPreflop = oopPreflopChips + ipPreflopChips > 0;
        var opUsedToActFirst = ipPreflopChips < oopPreflopChips;

        // Starts from the root prefix so each rebuilt id has the same part count, and so the same
        // acting-player parity, as the full id would have at that action.
        string runningNodeId = "r:0";
        // Card tokens such as ":Ks" split the id into one segment per street; the pattern also
        // eats a following colon, so later segments start at their first action.
        foreach (var streetNodeId in Regex.Split(nodeId, ":[AKQJT98765432][sdhc]:?", RegexOptions.IgnoreCase))
        {

            var betSeen = false;
            foreach (var action in streetNodeId.ToUpperInvariant().Split(':'))
            {
                // Finds who made this action by appending it to the rebuilt id; for example,
                // postflop "r:0:c" has three parts, so the check is OOP's.
                var actingRelPos = LastPlayerToAct(runningNodeId + ":" + action, isPreflop && opUsedToActFirst);

                if (action != "R" && action != "0")
                {
                    if (action == "F")
                    {
                        actionLabels.Add($"FOLD");
                    }
                    else if (action == "C")
                    {
                        if (isPreflop)
                        {
                            var firstActionSpot =
                                ipPreflopChips < oopPreflopChips ? RelativePosition.IP : RelativePosition.OOP;
                            // Preflop with no bet seen, a call by the player who opens the street
                            // is labelled CALL, and one by the other player is labelled CHECK.
                            actionLabels.Add(betSeen ? "CALL" : (isPreflop && actingRelPos == firstActionSpot ? "CALL" : "CHECK"));
                        }
                        else
                        {
                            actionLabels.Add(betSeen ? "CALL" : "CHECK");
                        }
                    }
                    else if (action.Contains('B'))
                    {
                        // Preflop every bet is labelled RAISE; postflop only bets after an earlier
                        // bet on the same street are.
                        var keyword = betSeen | isPreflop ? "RAISE" : "BET";
                        // The label shows that player's total for the street after this action, read
                        // from the id up to it, so "b30" then "b90" gives "RAISE 90", not the 60 added.
                        var newAmount = ChipsOutOnCurrentStreet(runningNodeId + ":" + action, oopPreflopChips, ipPreflopChips)[$"{actingRelPos}"];
                        actionLabels.Add($"{keyword} {newAmount}");

                        betSeen = true;
                    }

                    // R and 0 are not appended, because the rebuilt id already starts with "r:0".
                    runningNodeId += ":" + action;
                }
            }
            // The placeholder card closes the street in the rebuilt id, so the next segment's
            // actions start a new street for both LastPlayerToAct and ChipsOutOnStreets.
            runningNodeId += ":As"; // (Add some rank betting suit to the end of the flop node)
        }
        return actionLabels;
    }

    public static string GetLastActionLabelFromNodeId(string nodeId, int oopPreflopChips, int ipPreflopChips)
    {
        // Returns an empty string when the id holds no labelled action, for example "r:0".
        return GetActionLabelsFromNodeId(nodeId, oopPreflopChips, ipPreflopChips).LastOrDefault() ?? "";
    }


    /*
    * Returns the player in position to act next given a nodeId. 
    */
    public static RelativePosition? LastPlayerToAct(string nodeId, bool isPreflopHeadsup)
    {
        if (string.IsNullOrWhiteSpace(nodeId))
        {
            throw new ArgumentNullException(nameof(nodeId));
        }

        // Special case when custom preflop sim starts. IP always acts first
        if (nodeId.ToUpperInvariant() == "R:0")
        {
            // The bare root has no acting player, so callers get null; the match ignores case.
            return null;
        }

        nodeId = Regex.Split(nodeId, ":[AKQJT98765432][sdhc]:?", RegexOptions.IgnoreCase).Last();

        // Only the current street's segment is counted. Postflop, "r:0:b30" (3 parts) is OOP's
        // bet, "r:0:b30:c" (4 parts) is IP's call, and a later-street segment "b50" (1 part) is
        // OOP's. The preflop heads-up flag swaps both answers.
        var isOOPFirstAction = nodeId.Split(':').Length % 2 == 0;

        return isPreflopHeadsup
                ? (isOOPFirstAction ? RelativePosition.OOP : RelativePosition.IP)
                : (isOOPFirstAction ? RelativePosition.IP : RelativePosition.OOP);
    }

    public static string NextPlayerToAct(string nodeId, bool isPreflopAndHeadsup)
    {
        // This pattern has no colons, so "r:0:c:c:As" splits into a last segment that is empty, 0
        // parts, making OOP next postflop. Parity is the reverse of LastPlayerToAct: postflop
        // "r:0:c" (3 parts) gives IP next.
        nodeId = Regex.Split(nodeId, "[AKQJT98765432][sdhc]", RegexOptions.IgnoreCase).Last();

        var isOOPFirstAction = nodeId.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries).Length % 2 == 0;

        if (isPreflopAndHeadsup)
        {
            return isOOPFirstAction ? "IP" : "OOP";
        }

        return isOOPFirstAction ? "OOP" : "IP";
    }

    public static List<Dictionary<string, int>> ChipsOutOnStreets(string nodeId, int oopPreflopChips, int ipPreflopChips)
    {
        var isPreflop = oopPreflopChips + ipPreflopChips > 0;
        // Each street entry below starts from the preflop chips, so a preflop sim is only handled
        // while the id stays on one street.
        if (isPreflop && Regex.IsMatch(nodeId, @"[AKQJTakqjt98765432][SDHCsdhc]"))
        {
            throw new InvalidOperationException("ChipsOutOnStreets not supported for preflop sims that go to a flop");
        }

        List<Dictionary<string, int>> chipsOutOnStreets = new();

        // Running totals from earlier streets. Bet tokens carry a player's total across all
        // streets, and subtracting these totals gives the amount for the current street.
        var chipsAlreadyCounted = new Dictionary<string, int> { { "OOP", 0 }, { "IP", 0 } };

        // The bare root, matched case-sensitively, returns one entry holding just the preflop
        // chips.
        if (nodeId == "r:0")
        {
            chipsOutOnStreets.Add(new Dictionary<string, int> { { "OOP", oopPreflopChips }, { "IP", ipPreflopChips } });
            return chipsOutOnStreets;
        }

        foreach (var streetNodeId in Regex.Split(nodeId, ":[AKQJT98765432][sdhc]:?", RegexOptions.IgnoreCase))
        {
            // Holds chips put in on this street only; for a postflop sim both start at zero. A
            // trailing card token leaves an empty segment that still adds an all-zero entry.
            var chipsOutOnThisStreet = new Dictionary<string, int> { { "OOP", oopPreflopChips }, { "IP", ipPreflopChips } };

            // Preflop a bet is treated as already faced, so the first call matches the other
            // player's chips instead of acting as a check.
            var betSeen = isPreflop;

            int actionsThisStreet = 0;
            string prevAction = "";
            foreach (var action in streetNodeId.ToUpperInvariant().Split(':'))
            {

                if (action == "R" || action == "0" || string.IsNullOrWhiteSpace(action))
                {
                    continue;
                }

                // The acting player alternates from the opener: IP opens preflop when OOP has more
                // chips in, and OOP opens otherwise.
                string nextActingSpot = isPreflop && oopPreflopChips > ipPreflopChips ?
                    (actionsThisStreet % 2 == 0 ? "IP" : "OOP")
                    : (actionsThisStreet % 2 == 0 ? "OOP" : "IP");

                if (action.Contains('B'))
                {
                    var totalBetWithoutPreflopChips = int.Parse(action.AsSpan(1), CultureInfo.InvariantCulture);
                    // For example, flop "b30" then "c" puts in 30 each; on the turn, "b90" by OOP
                    // records 90 - 30 = 60.
                    chipsOutOnThisStreet[nextActingSpot] = totalBetWithoutPreflopChips - chipsAlreadyCounted[nextActingSpot];

                    betSeen = true;
                }
                else if (action.Contains('C') && betSeen && prevAction != "C")
                {
                    // A call after a bet sets the caller's street amount equal to the other
                    // player's. With no bet seen, or straight after another call, it changes
                    // nothing, as for a check.
                    var otherPlayerChips = chipsOutOnThisStreet[nextActingSpot == "IP" ? "OOP" : "IP"];
                    chipsOutOnThisStreet[nextActingSpot] = otherPlayerChips;
                }
                prevAction = action;
                actionsThisStreet++;
            }

            // Added only once the street ends, so every bet on a street subtracts the same earlier
            // total.
            chipsAlreadyCounted["IP"] += chipsOutOnThisStreet["IP"];
            chipsAlreadyCounted["OOP"] += chipsOutOnThisStreet["OOP"];

            chipsOutOnStreets.Add(chipsOutOnThisStreet);
        }

        return chipsOutOnStreets;
    }

    public static Dictionary<string, int> ChipsOutOnCurrentStreet(string nodeId, int oopPreflopChips, int ipPreflopChips)
    {
        // The last entry is the current street, including the all-zero street after a trailing
        // card token.
        return ChipsOutOnStreets(nodeId, oopPreflopChips, ipPreflopChips).Last();
    }

    public static int HandOrderIndexOf(List<string> hand)
    {
        // Cards are joined as given, so ["Ks","Ah"] gives "KsAh"; if that is absent, "AhKs" is
        // tried, and -1 is returned when neither is found.
        var handIdx = HAND_ORDER.IndexOf($"{string.Join("", hand)}");
        if (handIdx != -1)
        {
            return handIdx;
        }

        // ToList makes a new list, so reversing it leaves the caller's list unchanged.
        var flipped = hand.ToList();
        flipped.Reverse();
        handIdx = HAND_ORDER.IndexOf($"{string.Join("", flipped)}");

        return handIdx;
    }

    /// <summary>
    /// Two fixed name lists, 19 made-hand names then 5 draw names; the capacities passed match
    /// those counts.
    /// </summary>
    public static List<List<string>> CategoryNameGroups = new(2)
    {
        new List<string>(19) {
                "nothing",
                "king high",
                "ace high",
                "low pair",
                "3rd pair",
                "2nd pair",
                "underpair",
                "top pair",
                "top pair tp",
                "overpair",
                "two pair",
                "trips",
                "set",
                "straight",
                "flush",
                "fullhouse",
                "top fullhouse",
                "quads",
                "straight flush" },
        new List<string>(5){
                "no_draw",
                "4out straight draw",
                "8out straight draw",
                "flush draw",
                "combo draw" }
    };

    /// <summary>
    /// Built once on first use with thread-safe Lazy initialization. It maps each combo group id to
    /// the HAND_ORDER positions of its combos, in ascending order.
    /// </summary>
    private static readonly Lazy<ConcurrentDictionary<string, List<int>>> _comboIndexesFromComboGroupCache = new(() =>
    {
        var cache = new ConcurrentDictionary<string, List<int>>();

        for (var i = 0; i < HAND_ORDER.Count; i++)
        {
            var comboGroupId = PokerHelper.GetComboGroupFromCombo(HAND_ORDER[i]);
            if (!cache.ContainsKey(comboGroupId))
            {
                cache[comboGroupId] = [];
            }

            cache[comboGroupId].Add(i);
        }

        return cache;
    }, true);

    public static List<int> ComboIndexesFromComboGroup(string comboGroup)
    {
        // A group id that GetComboGroupFromCombo never produced for any combo throws
        // KeyNotFoundException.
        return _comboIndexesFromComboGroupCache.Value[comboGroup];
    }

    public static Dictionary<int, List<int>> HandIndexesInHandCategoryGroup(IList<int> categoryGroup, IList<float> range)
    {
        if (categoryGroup == null)
        {
            throw new ArgumentNullException(nameof(categoryGroup));
        }

        if (range == null)
        {
            throw new ArgumentNullException(nameof(range));
        }

        var indexesByCategoryId = new Dictionary<int, List<int>>();
        for (var i = 0; i < categoryGroup.Count; i++)
        {
            // Zero-weight hands are skipped, so a category whose hands all have zero weight gets
            // no key; range must be at least as long as categoryGroup.
            if (range[i] == 0f)
            {
                continue;
            }

            var categoryIndex = categoryGroup[i];
            if (!indexesByCategoryId.ContainsKey(categoryIndex))
            {
                indexesByCategoryId[categoryIndex] = [];
            }
            indexesByCategoryId[categoryIndex].Add(i);
        }

        return indexesByCategoryId;
    }

    public static Dictionary<int, List<float>> StrategiesForCategoryGroup(IList<int> catByHandIndex, IList<float> range, IList<IList<float>> strategy)
    {
        if (catByHandIndex == null)
        {
            throw new ArgumentNullException(nameof(catByHandIndex));
        }

        if (range == null)
        {
            throw new ArgumentNullException(nameof(range));
        }

        if (strategy == null)
        {
            throw new ArgumentNullException(nameof(strategy));
        }

        var categoryGroupStratsById = new Dictionary<int, List<float>>();

        // Each list passed in must have an entry for every two-card combo.
        for (var handIndex = 0; handIndex < PokerHelper.TWO_CARD_HANDS_COUNT; handIndex++)
        {
            // Every hand adds its category, even at zero weight, so such categories appear here
            // unlike in HandIndexesInHandCategoryGroup.
            var catIndex = catByHandIndex[handIndex];

            var weightOfThisHand = range[handIndex];

            // Gives one value per action: that action's frequency for the hand times the hand's
            // weight.
            var weightedStratForThisHand = strategy.Select(s =>
            {
                return s[handIndex] * weightOfThisHand;
            }).ToList();

            if (!categoryGroupStratsById.ContainsKey(catIndex))
            {
                categoryGroupStratsById[catIndex] = [];
            }

            // The first hand in a category seeds the sums; later hands add to them action by
            // action.
            if (categoryGroupStratsById[catIndex].Count == 0)
            {
                categoryGroupStratsById[catIndex].AddRange(weightedStratForThisHand);
            }
            else
            {
                for (var i = 0; i < strategy.Count; i++)
                {
                    categoryGroupStratsById[catIndex][i] += weightedStratForThisHand[i];
                }
            }
        }

        // For each strategy divide by the sum of weights for that category group
        foreach (var kvp in categoryGroupStratsById)
        {
            var handGroupId = kvp.Key;
            var strats = kvp.Value;

            // Divides by the sum of the weighted frequencies, which equals the category's total
            // weight when each hand's frequencies add to 1. For example, weights 1 and 0.5 with
            // [0.2, 0.8] and [1, 0] sum to [0.7, 0.8], which gives [0.467, 0.533]. If all weights
            // are zero, 0/0 yields NaN.
            var totalWeight = strats.Sum();
            for (var i = 0; i < strats.Count; i++)
            {
                categoryGroupStratsById[handGroupId][i] /= totalWeight;
            }
        }

        return categoryGroupStratsById;
    }

    public static Dictionary<int, float> WeightForCategoryGroup(IList<int> categoryGroup, IList<float> range)
    {
        if (categoryGroup == null)
        {
            throw new ArgumentNullException(nameof(categoryGroup));
        }

        if (range == null)
        {
            throw new ArgumentNullException(nameof(range));
        }

        var categoryGroupWeightsById = new Dictionary<int, float>();
        for (var i = 0; i < categoryGroup.Count; i++)
        {
            var catId = categoryGroup[i];
            // Zero-weight hands still create their category, with a weight of 0.
            categoryGroupWeightsById.TryAdd(catId, 0f);
            categoryGroupWeightsById[catId] += range[i];
        }

        return categoryGroupWeightsById;
    }

    public static bool WouldNextBetBeADonk(string nodeId, bool isPreflopAndHu)
    {
        // Only a card token at the very end is removed, so the check reads the last actions before
        // that card.
        nodeId = Regex.Replace(nodeId, @":[AKQJTakqjt98765432][SDHCsdhc]$", "");

        nodeId = nodeId.ToUpperInvariant();
        var actions = nodeId.Split(':');
        // Postflop "r:0:c:b30:c" has five parts, so OOP made the closing call and the result is
        // true; "r:0:b30:c" ends with IP's call and gives false.
        return LastPlayerToAct(nodeId, isPreflopAndHu) == RelativePosition.OOP
            && actions.Last() == "C"
            && actions[actions.Length - 2].Contains('B');
    }

    public static NodeType GetNodeType(string nodeId, int effStack, bool isPreflop, bool isHeadsUp)
    {
        nodeId = nodeId.ToUpperInvariant();

        // Only the bare "r" is ROOT; any other id is read as having at least two parts.
        if (nodeId == "R")
        {
            return NodeType.ROOT;
        }

        var nodeParts = nodeId.Split(':');
        var lastAction = nodeParts[nodeParts.Length - 1];
        var prevAction = nodeParts[nodeParts.Length - 2];

        // A call after a bet, or a second check, closes the street.
        if (lastAction == "C")
        {
            if (prevAction.Substring(0, 1) == "B" || prevAction == "C")
            {
                if (prevAction.Substring(0, 1) == "B")
                {
                    // Calling a bet equal to effStack ends the hand: with effStack 100,
                    // "r:0:b100:c" is END_NODE.
                    if (int.Parse(prevAction.Substring(1, prevAction.Length - 1)) == effStack)
                    {
                        return NodeType.END_NODE;
                    }
                }

                // Preflop, or with other than two card tokens in the id, the closing call is a
                // SPLIT_NODE. Postflop with exactly two, as in "r:0:c:c:Ks:c:c:7d:b50:c", it is
                // END_NODE.
                if (isPreflop || Regex.Matches(nodeId, "[AKQJTakqjt98765432][SDHCsdhc]").Count != 2)
                {
                    return NodeType.SPLIT_NODE;
                }
                else
                {
                    return NodeType.END_NODE;
                }
            }
        }
        if (lastAction == "F")
        {
            return NodeType.END_NODE;
        }

        // Every other id is a decision node for whichever player NextPlayerToAct names.
        return NextPlayerToAct(nodeId, isPreflop && isHeadsUp) == "IP"
            ? NodeType.IP_DEC
            : NodeType.OOP_DEC;
    }
    /// <summary>
    /// Follows the same rules as the int overload, but the bet is parsed as decimal, so a
    /// fractional amount can match a fractional effStack.
    /// </summary>
    public static NodeType GetNodeType(string nodeId, float effStack, bool isPreflop, bool isHeadsUp)
    {
        nodeId = nodeId.ToUpperInvariant();

        if (nodeId == "R")
        {
            return NodeType.ROOT;
        }

        var nodeParts = nodeId.Split(':');
        var lastAction = nodeParts[nodeParts.Length - 1];
        var prevAction = nodeParts[nodeParts.Length - 2];

        if (lastAction == "C")
        {
            if (prevAction[..1] == "B" || prevAction == "C")
            {
                if (prevAction[..1] == "B" && decimal.Parse(prevAction.Substring(1)) == (decimal)effStack)
                {
                    return NodeType.END_NODE;
                }

                if (isPreflop || Regex.Matches(nodeId, "[AKQJTakqjt98765432][SDHCsdhc]").Count != 2)
                {
                    return NodeType.SPLIT_NODE;
                }
                else
                {
                    return NodeType.END_NODE;
                }
            }
        }
        if (lastAction == "F")
        {
            return NodeType.END_NODE;
        }

        return NextPlayerToAct(nodeId, isPreflop && isHeadsUp) == "IP"
            ? NodeType.IP_DEC
            : NodeType.OOP_DEC;
    }


    public static int GetPlayersStackAtNode(RelativePosition pos, int startingStack, string nodeId, int oopPreflopChips = 0, int ipPreflopChips = 0)
    {
        // The enum name is upper-cased to match the "OOP" and "IP" keys.
        string posStr = pos.ToString().ToUpperInvariant();

        var chipsOutOnStreets = ChipsOutOnStreets(nodeId, oopPreflopChips, ipPreflopChips);
        int chipsOut = 0;
        foreach (var chipsOnStreet in chipsOutOnStreets)
        {
            // Sums the per-street amounts. For example, starting at 100, "r:0:b30:c:Ks:b90" gives
            // OOP 30 + 60, leaving 10.
            chipsOut += chipsOnStreet.Where(c => c.Key == posStr).Last().Value;
        }

        return startingStack - chipsOut;
    }

    // In order to stay the same with node locking, the UPI bot compares the amount it want's to bet with the amounts that were simmed
    // And then gets the result from the nearest simmmed bet size.
    public static Node GetClosestMatchingChildNode(ActionType chosenActionType, decimal chosenActionAmount, IEnumerable<Node> nodes, decimal simBb, decimal hhBb)
    {
        string actSymbol = GetUpiActionSymbol(chosenActionType);

        // Fold, check, call and all-in all pick the first child id ending in ":f" or ":c", or null
        // if there is none.
        if (actSymbol == "f" || actSymbol == "c")
        {
            return nodes.FirstOrDefault(n => n.Id.EndsWith(":" + actSymbol)); // :c or :f 
        }

        // At this point we know we're betting
        decimal actAmount = Math.Round(chosenActionAmount / hhBb, 1);
        Dictionary<decimal, Node> bbNodes = new();

        foreach (Node node in nodes)
        {
            string bAmt = node.Id.Split(':').Last();
            // Only children whose last token starts with a lower-case "b" are considered.
            if (bAmt.StartsWith('b'))
            {
                decimal nodeBAmount = Math.Round(decimal.Parse(bAmt[1..], CultureInfo.InvariantCulture) / simBb, 1);
                // Of two bet sizes that round to the same bb value, the first is kept.
                bbNodes.TryAdd(nodeBAmount, node);
            }
        }

        // With hhBb 2 and 26 chosen, the target is 13 bb; children "b10" and "b15" at simBb 1 give
        // 10 and 15, so b15 is returned. With no bet children, the default pair's Value, null, is
        // returned.
        Node closestMatchingNode = bbNodes.OrderBy(n => Math.Abs(actAmount - n.Key)).FirstOrDefault().Value;

        return closestMatchingNode;
    }



    public static string GetUpiActionSymbol(ActionType actionType)
    {
        if (actionType == ActionType.Fold)
        {
            return "f";
        }
        if (actionType == ActionType.AllIn || actionType == ActionType.Call || actionType == ActionType.Check)
        {
            return "c";
        }
        if (actionType == ActionType.Raise || actionType == ActionType.Bet)
        {
            return "b";
        }
        // Any other action type throws.
        throw new Exception();
    }
}

/*
 * Provides static poker helpers over two-character card strings, rank then suit as in "Ah": deck
 * and hand enumeration, conversion of per-combo vectors to per-group vectors, weighted random
 * picks, flop classification, suit remapping of boards and hole cards, seat and position
 * assignment, preflop node-id matching and flop enumeration. Lookup tables are built once on first
 * read through Lazy values and then shared by every thread. HandOrder fixes the index used by
 * every 1326-long per-combo list. ComboGroupOrder fixes the index of every 169-long per-group
 * list. Suit remapping is a two-step path: GetSimilarBoardFromList finds a listed flop with the
 * same ranks and suit pattern and carries turn and river suits over, then MatchHolecardsToIsoBoard
 * applies the same substitution to hole cards.
 */
#nullable disable
namespace Poker;

using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using Poker.Enums;
using static Poker.Enums.Street;

public static class PokerHelper
{
    /// <summary>
    /// Result of GetFlopPairedness, which looks only at the ranks of the first three cards.
    /// </summary>
    public enum FlopPairedness
    {
        Unpaired,
        Paired,
        Trips
    }

    /// <summary>
    /// Three-way summary of FlopSuitedness produced by GetFlopTone: XYZ is Rainbow, SSS is
    /// Monotone, and every other pattern is TwoTone.
    /// </summary>
    public enum FlopTone
    {
        Rainbow,
        TwoTone,
        Monotone
    }

    /// <summary>
    /// Ordered from weakest to strongest, so IndexOf gives rank strength (2 is 0, A is 12);
    /// ConvertComboToComboGroup and the deck order both depend on this.
    /// </summary>
    public static readonly ReadOnlyCollection<string> RANKS = new("2 3 4 5 6 7 8 9 T J Q K A".Split());

    /// <summary>
    /// The order c, d, h, s is the tiebreak between equal ranks in the deck and in SortCards, and
    /// it is also the order in which the "first unused suit" searches below pick a suit.
    /// </summary>
    public static readonly ReadOnlyCollection<string> SUITS = new("c d h s".Split());

    /// <summary>
    /// Accepts either case for letters, while the deck built here uses uppercase ranks and
    /// lowercase suits, so text matched in another case will not be found by the deck-based
    /// lookups.
    /// </summary>
    public const string CARD_REGEX_STR = "[AKQJTakqjt98765432][SDHCsdhc]";
    /// <summary>
    /// The pattern is unanchored, so a match can occur anywhere inside longer text.
    /// </summary>
    public static readonly Regex CARD_REGEX = new(CARD_REGEX_STR, RegexOptions.Compiled);

    /// <summary>
    /// 52 choose 2 = 1326, the length of HandOrder and of every per-combo weight, strategy row or
    /// EV list passed to this class.
    /// </summary>
    public const int TWO_CARD_HANDS_COUNT = 1326;

    /// <summary>
    /// 13 pairs + 78 suited + 78 offsuit = 169, the length of ComboGroupOrder and of every
    /// per-group list produced here.
    /// </summary>
    public const int TWO_CARD_COMBO_GROUP_COUNT = 169;

    // Lazy initialization of HandOrder and its related structures
    private static readonly Lazy<ConcurrentDictionary<string, int>> _handOrderIndexLookup = new Lazy<ConcurrentDictionary<string, int>>(() =>
    {
        // Maps each HandOrder string to its position so that per-combo lists can be indexed by
        // hand name without a linear search.
        var dictionary = new ConcurrentDictionary<string, int>();
        for (int i = 0; i < HandOrder.Count; i++)
        {
            dictionary.TryAdd(HandOrder[i], i);
        }
        return dictionary;
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Random.Shared is safe to use from several threads at once, which matches the thread-safe
    /// lazy caches in this class.
    /// </summary>
    public static Random Rng => Random.Shared;

    private static int GetHandOrderIndex(string hand)
    {
        // The indexer throws KeyNotFoundException unless the hand is spelled exactly as in
        // HandOrder, with the later deck card first, e.g. "2d2c" and not "2c2d".
        return _handOrderIndexLookup.Value[hand];
    }

    private static readonly Lazy<ReadOnlyCollection<string>> _comboGroupOrder = new(() =>
    {
        var comboGroupOrder = new List<string>();
        // The descending list sets the row and column order of a 13x13 grid; the ascending list is
        // used only to compare rank strength.
        var handRanks = new List<string>("A K Q J T 9 8 7 6 5 4 3 2".Split());
        var combinationRanks = new List<string>("2 3 4 5 6 7 8 9 T J Q K A".Split());

        foreach (var r1 in handRanks)
        {
            foreach (var r2 in handRanks)
            {
                // Above the diagonal the row rank is stronger and the group is suited; below it
                // the column rank leads and the group is offsuit. Example: row A, column K gives
                // "AKs"; row K, column A gives "AKo"; row K, column K gives "KK".
                string comboGroup = r1 == r2 ? r1 + r2 : combinationRanks.IndexOf(r1) > combinationRanks.IndexOf(r2) ? r1 + r2 + "s" : r2 + r1 + "o";
                comboGroupOrder.Add(comboGroup);
            }
        }

        return comboGroupOrder.AsReadOnly();
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Row-major order of the grid gives AA, AKs ... A2s, AKo, KK, KQs ..., 169 entries with the
    /// pairs on the diagonal.
    /// </summary>
    public static ReadOnlyCollection<string> ComboGroupOrder => _comboGroupOrder.Value;

    private static readonly Lazy<ImmutableList<string>> _handOrder = new(() =>
    {
        var deck = GetNewDeck();
        var handOrder = new List<string>();
        foreach (var c1 in deck)
        {
            foreach (var c2 in deck)
            {
                var hand = c1 + c2;
                var reverseHand = c2 + c1;
                // Keeping c1 + c2 only when c2 comes earlier in the deck puts the higher card
                // first and takes each pair of cards once. Example: the list starts "2d2c",
                // "2h2c", "2h2d", "2s2c" and ends with "AsAh" at index 1325.
                if (!handOrder.Contains(hand) && !handOrder.Contains(reverseHand) && deck.IndexOf(c2) < deck.IndexOf(c1))
                {
                    handOrder.Add(hand);
                }
            }
        }
        return handOrder.ToImmutableList();
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Every per-combo float list in this class is read by this index.
    /// </summary>
    public static ImmutableList<string> HandOrder => _handOrder.Value;

    private static readonly Lazy<ReadOnlyCollection<string>> _deck = new(() =>
    {
        var deck = new List<string>();
        foreach (var r in RANKS)
        {
            foreach (var s in SUITS)
            {
                // The rank-major loop gives 2c, 2d, 2h, 2s, 3c ... As, so a card's deck index
                // equals 4 × rank index + suit index, and comparing deck indexes compares rank
                // first, then suit.
                deck.Add(r + s);
            }
        }
        return deck.AsReadOnly();
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Returns a new list on each call, so callers can remove or reorder cards without touching the
    /// cached deck.
    /// </summary>
    public static List<string> GetNewDeck() => _deck.Value.ToList();

    public static List<string> GetCardsFromString(string cards)
    {
        // Only spaces are stripped, and no validation is done, so any two characters become a
        // "card".
        var chunks = cards.Replace(" ", "").ToCharArray();
        var cardList = new List<string>(chunks.Length / 2);
        // Integer division drops a trailing odd character, e.g. "AhK" gives only ["Ah"].
        for (int i = 0; i < chunks.Length / 2; i += 1)
        {
            var card = chunks[(i * 2)..((i * 2) + 2)];
            cardList.Add(new string(card));
        }
        return cardList;
    }

    private static readonly Lazy<ConcurrentDictionary<string, string>> _comboGroupsByComboCache = new(() =>
    {
        var cache = new ConcurrentDictionary<string, string>();

        foreach (var combo in HandOrder)
        {
            // Only HandOrder spellings are cached, so GetComboGroupFromCombo knows no other way of
            // writing a combo.
            var comboGroup = ConvertComboToComboGroup(combo);
            cache[combo] = comboGroup;
        }

        return cache;
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Throws KeyNotFoundException for a combo not spelled as in HandOrder.
    /// </summary>
    public static string GetComboGroupFromCombo(string combo) => _comboGroupsByComboCache.Value[combo];

    private static string ConvertComboToComboGroup(string comboStr)
    {
        var combo = GetCardsFromString(comboStr);
        var ranks = new List<string>(2) { $"{combo[0][0]}", $"{combo[1][0]}" };
        var suits = new List<string>(2) { $"{combo[0][1]}", $"{combo[1][1]}" };
        // Puts the stronger rank first regardless of card order. Example: "AhKd" gives "AK", then
        // "AKo"; "2d2c" gives "22" with no suffix.
        string result = RANKS.IndexOf(ranks[0]) > RANKS.IndexOf(ranks[1]) ? ranks[0] + ranks[1] : ranks[1] + ranks[0];
        return ranks[0] == ranks[1] ? result : suits[0] == suits[1] ? result + "s" : result + "o";
    }

    private static readonly Lazy<ConcurrentDictionary<string, ReadOnlyCollection<string>>> _combosByComboGroupCache = new(() =>
    {
        var groups = new ConcurrentDictionary<string, List<string>>();

        // Groups each combo under its group name in HandOrder order, giving 6 combos per pair, 4
        // per suited group and 12 per offsuit group.
        foreach (var combo in HandOrder)
        {
            var comboGroup = GetComboGroupFromCombo(combo);

            // Use AddOrUpdate to ensure thread safety
            groups.AddOrUpdate(comboGroup,
                addValueFactory: _ => new List<string> { combo },
                updateValueFactory: (_, existingList) =>
                {
                    existingList.Add(combo);
                    return existingList;
                });
        }

        // Convert the List<string> within each group to a ReadOnlyCollection<string>
        var cache = new ConcurrentDictionary<string, ReadOnlyCollection<string>>();
        foreach (var (key, value) in groups)
        {
            // The read-only wrapper stops callers from adding to the shared lists.
            cache[key] = new ReadOnlyCollection<string>(value);
        }

        return cache;
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Throws KeyNotFoundException for a name not in ComboGroupOrder.
    /// </summary>
    public static ReadOnlyCollection<string> GetCombosFromComboGroup(string comboGroup) => _combosByComboGroupCache.Value[comboGroup];

    /// <summary>
    /// Entry i of floats is taken as the value for HandOrder[i]; Zip stops at the shorter sequence,
    /// so a short list yields a partial dictionary.
    /// </summary>
    public static Dictionary<string, float> MapComboFloatsToComboNames(IList<float> floats) => HandOrder.Zip(floats, (hand, weight) => new { hand, weight }).ToDictionary(x => x.hand, x => x.weight);

    /// <summary>
    /// Same as above with ComboGroupOrder, so entry i belongs to ComboGroupOrder[i].
    /// </summary>
    public static Dictionary<string, float> MapComboGroupFloatsToComboGroupNames(IList<float> floats) => ComboGroupOrder.Zip(floats, (hand, weight) => new { hand, weight }).ToDictionary(x => x.hand, x => x.weight);

    public static Dictionary<string, float> MapComboWeightsToComboGroupNames(IList<float> weights)
    {
        if (weights == null)
        {
            throw new ArgumentNullException(nameof(weights));
        }

        var results = new Dictionary<string, float>();

        // Reads exactly HandOrder.Count weights, so fewer than 1326 throws
        // ArgumentOutOfRangeException and any extra entries are ignored.
        for (int i = 0; i < HandOrder.Count; i += 1)
        {
            string combo = HandOrder[i];
            float weight = weights[i];
            string comboGroup = GetComboGroupFromCombo(combo);

            // Only non-pairs end in "s" or "o", since no rank symbol is either letter, so pairs
            // fall through to the divisor of 6.
            bool isSuited = comboGroup.EndsWith("s", StringComparison.InvariantCultureIgnoreCase);
            bool isOffsuit = comboGroup.EndsWith("o", StringComparison.InvariantCultureIgnoreCase);

            // Determine the multiplier based on the combo suffix
            float multiplier = isSuited ? 4 : isOffsuit ? 12 : 6;

            float weightForCombo = weight / multiplier; // Normalize weight by dividing by the total combinations

            // Accumulate weights for the same combo group
            if (!results.TryAdd(comboGroup, weightForCombo))
            {
                results[comboGroup] += weightForCombo;
            }
        }

        return results;
    }

    public static List<float> ConvertComboRangeToComboGroupRange(IList<float> range)
    {
        // Fills the same per-group mean weights as MapComboWeightsToComboGroupNames, but returns
        // them as a list in ComboGroupOrder.
        if (range == null)
        {
            throw new ArgumentNullException(nameof(range));
        }

        var comboGroupWeightMap = new Dictionary<string, float>();

        // Loops over range.Count rather than HandOrder.Count, so more than 1326 entries throws on
        // HandOrder[i], and a shorter list must still cover every group or the read below throws
        // KeyNotFoundException.
        for (int i = 0; i < range.Count; i += 1)
        {
            var combo = HandOrder[i];
            var comboGroup = GetComboGroupFromCombo(combo);
            var weight = range[i];

            bool isSuited = comboGroup.EndsWith("s", StringComparison.InvariantCultureIgnoreCase);
            bool isOffsuit = comboGroup.EndsWith("o", StringComparison.InvariantCultureIgnoreCase);

            // Determine the multiplier based on the combo suffix
            float multiplier = isSuited ? 4 : isOffsuit ? 12 : 6;

            if (!comboGroupWeightMap.ContainsKey(comboGroup))
            {
                comboGroupWeightMap[comboGroup] = weight / multiplier;
            }
            else
            {
                comboGroupWeightMap[comboGroup] += weight / multiplier;
            }
        }

        // Now, iterate over ComboGroupOrder to ensure the resulting list
        // is ordered the same way as the combo groups
        var result = new List<float>();
        foreach (var comboGroup in ComboGroupOrder)
        {
            // Output index j is ComboGroupOrder[j], matching the other per-group lists.
            result.Add(comboGroupWeightMap[comboGroup]);
        }

        return result;
    }

    /// <summary>
    /// values holds one row per action, each with 1326 frequencies indexed like HandOrder; range
    /// holds the combo weights. Each output cell is the range-weighted mean frequency of that
    /// action over the group's combos.
    /// </summary>
    public static List<List<float>> ConvertComboStrategyToComboGroups(IList<IList<float>> values, IList<float> range)
    {
        int actionSize = values.Count;
        int comboGroupSize = ComboGroupOrder.Count;

        var convertedStrategy = new List<List<float>>(actionSize);

        for (int i = 0; i < actionSize; i += 1)
        {
            var row = new List<float>(comboGroupSize);

            for (int j = 0; j < comboGroupSize; j += 1)
            {
                var combos = GetCombosFromComboGroup(ComboGroupOrder[j]);

                float weightedSum = 0f;
                float totalRangeWeightForComboGroup = 0f;
                foreach (var combo in combos)
                {
                    var index = GetHandOrderIndex(combo);

                    float weight = range[index];
                    float value = values[i][index];

                    // Example: AKs combos weighted 1, 1, 0, 0 with frequencies 1.0, 0.5, x, x give
                    // (1 + 0.5) / 2 = 0.75; the zero-weight combos do not count.
                    weightedSum += weight * value;
                    totalRangeWeightForComboGroup += weight;
                }
                // A group with no range weight gets 0 instead of a division by zero.
                row.Add(totalRangeWeightForComboGroup > 0 ? (weightedSum / totalRangeWeightForComboGroup) : 0f);
            }

            convertedStrategy.Add(row);
        }

        return convertedStrategy;
    }

    /// <summary>
    /// Range-weighted mean EV per group, in ComboGroupOrder, with combos read by HandOrder index.
    /// </summary>
    public static List<float> ConvertComboEvsToComboGroups(IList<float> evs, IList<float> range)
    {
        int comboGroupSize = ComboGroupOrder.Count;
        var convertedEvs = new List<float>(comboGroupSize);

        for (int i = 0; i < comboGroupSize; i += 1)
        {
            var combos = GetCombosFromComboGroup(ComboGroupOrder[i]);

            float weightedSum = 0f;
            float totalRangeWeightForComboGroup = 0f;
            foreach (var combo in combos)
            {
                var index = GetHandOrderIndex(combo);

                float weight = range[index];
                float value = evs[index];

                // A NaN EV adds nothing to the sum, but its weight still counts in the divisor.
                // Example: two combos weighted 1 with EVs 2 and NaN give (2 + 0) / 2 = 1.
                weightedSum += weight * (float.IsNaN(value) ? 0 : value);
                totalRangeWeightForComboGroup += weight;
            }
            convertedEvs.Add(totalRangeWeightForComboGroup > 0 ? (weightedSum / totalRangeWeightForComboGroup) : 0f);
        }

        return convertedEvs;
    }

    /// <summary>
    /// Returns each action's share of the range-weighted total. Example: weighted action sums 3 and
    /// 1 give 0.75 and 0.25. If the total is 0, every sum is 0 and the result is all zeros rather
    /// than NaN. Zip truncates a row to the range's length.
    /// </summary>
    public static List<float> StrategyPercentageBreakdown(List<List<float>> strategy, List<float> range)
    {
        // Element-wise multiplication of each strategy row by the range
        var weightedStrategy = strategy.Select(strat => strat.Zip(range, (freq, weight) => freq * weight).ToList()).ToList();

        // Sum for each action (across the hands)
        var actionSums = weightedStrategy.Select(strat => strat.Sum()).ToList();

        // Sum of all the weighted frequencies (total sum of actionSums)
        float total = actionSums.Sum();

        // Calculate percentage of each action
        var actionPercentages = actionSums.Select(x => x == 0 ? 0 : x / total).ToList();

        return actionPercentages;
    }

    public static string ChooseRandomBoard(IList<string> boards)
    {
        ArgumentNullException.ThrowIfNull(boards);
        // Uniform pick; Next(0) returns 0, so an empty list throws when boards[0] is read.
        int randomIndex = Rng.Next(boards.Count);

        return boards[randomIndex];
    }

    /// <summary>
    /// Picks a board with probability weight / total weight by walking cumulative weights in the
    /// dictionary's enumeration order. Example: {A: 1, B: 3} with a roll of 0.5 × 4 = 2 skips A (2
    /// &lt; 1 fails) and returns B (2 &lt; 4).
    /// </summary>
    public static string ChooseRandomBoard(IDictionary<string, double> boards)
    {
        ArgumentNullException.ThrowIfNull(boards);

        // Calculate the total weight of all the boards
        double totalWeight = boards.Values.Sum();

        // Generate a random number between 0 and totalWeight
        double randomWeight = Rng.NextDouble() * totalWeight;

        // Find the board that corresponds to the random weight
        double cumulativeWeight = 0;
        // A zero-weight board never raises the running sum, so it can never be picked. With an
        // empty dictionary or all weights zero the roll is 0, nothing is below it, and the
        // exception is thrown.
        foreach (var board in boards)
        {
            cumulativeWeight += board.Value;
            if (randomWeight < cumulativeWeight)
            {
                return board.Key;
            }
        }

        // This should never happen, but just in case
        throw new Exception("Could not choose a random board");
    }

    /// <summary>
    /// Returns the index drawn from a frequency vector; passing rng replays a draw
    /// deterministically, and it is expected in the same [0, 1) range as NextDouble.
    /// </summary>
    public static int ChooseAction(IList<float> strategy, double? rng = default)
    {
        rng ??= Rng.NextDouble();

        float total = strategy.Sum();
        // A roll at or above the total (a strategy summing below 1) falls to the last action with
        // any weight.
        if (rng > total)
        {
            rng = total;
        }

        double accumulated = 0;
        // With an all-zero strategy no action has weight, and the last one is chosen.
        int chosen = strategy.Count - 1;
        // Example: [0.3, 0.5, 0] with roll 0.4 stops at index 1, since 0.4 < 0.8. With roll 0.9
        // the roll is clamped to 0.8, no cumulative sum exceeds it, and the last positive entry,
        // index 1, is returned. An empty strategy returns -1.
        for (int i = 0; i < strategy.Count; i += 1)
        {
            accumulated += strategy[i];
            if (rng < accumulated)
            {
                chosen = i;
                break;
            }

            if (strategy[i] > 0)
            {
                chosen = i;
            }
        }

        return chosen;
    }

    /// <summary>
    /// Maps the number of board cards to a street; counts 1, 2 and above 5 throw.
    /// </summary>
    public static Street GetStreetFromCardCount(int count)
    {
        return count switch
        {
            0 => Preflop,
            3 => Flop,
            4 => Turn,
            5 => River,
            _ => throw new Exception($"Cannot get poker street from card count {count}"),
        };
    }

    public static IList<string> SortCards(IEnumerable<string> cards)
    {
        // A fresh deck is built on each call to give the ordering key.
        var deck = GetNewDeck();

        // Sorts by descending deck index: rank from high to low, then suit s, h, d, c. Example:
        // ["2s", "Td", "As"] becomes ["As", "Td", "2s"] and ["Kc", "Ks"] becomes ["Ks", "Kc"]. A
        // card not in the deck, such as "ah", gets index -1 and sorts last.
        var sortedCards = cards.OrderByDescending(c => deck.IndexOf(c)).ToArray();

        return sortedCards;
    }

    public static IList<string> SortCards(string cards) => SortCards(GetCardsFromString(cards));

    public static FlopPairedness GetFlopPairedness(string flop)
    {
        // Rank characters are compared as written, so case matters, and only the first three cards
        // are checked.
        var ranks = GetCardsFromString(flop).Select(c => c[0]).ToArray();

        if (ranks[0] == ranks[1] || ranks[0] == ranks[2] || ranks[1] == ranks[2])
        {
            return (ranks[0] == ranks[1] && ranks[0] == ranks[2]) ? FlopPairedness.Trips : FlopPairedness.Paired;
        }

        return FlopPairedness.Unpaired;
    }

    public static FlopTone GetFlopTone(string board)
    {
        var suitedness = GetFlopSuitedness(board);
        // Paired two-tone flops come back as SXS or SSX and therefore map to TwoTone as well.
        return suitedness == FlopSuitedness.XYZ ? FlopTone.Rainbow : suitedness == FlopSuitedness.SSS ? FlopTone.Monotone : FlopTone.TwoTone;
    }

    public static FlopSuitedness GetFlopSuitedness(string board) => GetFlopSuitedness(GetCardsFromString(board));

    public static FlopSuitedness GetFlopSuitedness(IList<string> board)
    {
        // Sorting the whole list means that, with more than three cards, the three highest cards
        // are the ones classified.
        board = SortCards(board);

        var c1 = board[0][1];
        var c2 = board[1][1];
        var c3 = board[2][1];

        var ranks = board.Select(c => c[0]).ToArray();

        // The paired cards always have different suits, so the flop can be two-tone only if the
        // kicker shares a suit with one of them, and that is always reported as SXS. Example:
        // "KhKd2h" sorts to Kh, Kd, 2h and gives SXS; "KhKd2c" gives XYZ.
        if ((ranks[0] == ranks[1]) && (ranks[0] != ranks[2]))
        {
            return (c1 == c3) || (c2 == c3) ? FlopSuitedness.SXS : FlopSuitedness.XYZ;
        }

        // With the pair at the bottom, a two-tone flop is reported as SSX whichever low card
        // shares the top card's suit, e.g. "AhKsKh" gives SSX.
        if ((ranks[0] != ranks[1]) && (ranks[1] == ranks[2]))
        {
            return (c1 == c2) || (c1 == c3) ? FlopSuitedness.SSX : FlopSuitedness.XYZ;
        }

        // Unpaired flops and trips reach here; suit positions follow descending rank, e.g.
        // "AhKh2d" is SSX, "AhKd2h" is SXS and "AdKh2h" is XSS. Trips always have three suits and
        // give XYZ.
        if (c1 == c2 && c2 == c3)
        {
            return FlopSuitedness.SSS;
        }
        else if (c1 == c2 && c2 != c3)
        {
            return FlopSuitedness.SSX;
        }
        else if (c1 == c3 && c1 != c2)
        {
            return FlopSuitedness.SXS;
        }
        else if (c2 == c3 && c2 != c1)
        {
            return FlopSuitedness.XSS;
        }
        else if (c1 != c2 && c1 != c3 && c2 != c3)
        {
            return FlopSuitedness.XYZ;
        }

        throw new Exception();

    }

    public static string GetSimilarBoardFromList(string board, IList<string> availableFlops) => GetSimilarBoardFromList(GetCardsFromString(board), availableFlops);

    public static string GetSimilarBoardFromList(IList<string> originalBoard, IList<string> availableFlops)
    {
        if (originalBoard == null)
        {
            throw new ArgumentNullException(nameof(originalBoard));
        }

        if (availableFlops == null)
        {
            throw new ArgumentNullException(nameof(availableFlops));
        }

        // Only the flop is matched; a turn and river, if given, are carried over below.
        var sortedFlop = SortCards(originalBoard.Take(3));

        var suitedness = GetFlopSuitedness(sortedFlop);

        var flopRanks = sortedFlop.Select(c => c[0]).ToArray();

        var flopSuits = sortedFlop.Select(c => c[1]).ToArray();

        // 2 suits are the same
        bool isTwoSuit = (suitedness == FlopSuitedness.SSX || suitedness == FlopSuitedness.SXS || suitedness == FlopSuitedness.XSS);

        string newBoard = "";
        foreach (var flop in availableFlops)
        {
            var sortedFlopForDistanceCheck = SortCards(GetCardsFromString(flop));

            var sortedFlopRanksForDistanceCheck = sortedFlopForDistanceCheck.Select(c => c[0]).ToArray();

            // Ranks and suit pattern must both agree, with case-sensitive rank characters. There
            // is no break, so the last matching entry wins, and it is kept exactly as written in
            // the list.
            if ((flopRanks[0] == sortedFlopRanksForDistanceCheck[0]) && (flopRanks[1] == sortedFlopRanksForDistanceCheck[1]) && (flopRanks[2] == sortedFlopRanksForDistanceCheck[2]) && GetFlopSuitedness(sortedFlopForDistanceCheck) == suitedness)
            {
                newBoard = flop;
            }
        }

        // An empty string means no listed flop matched; for a three-card board the matched flop
        // alone is the answer.
        if (originalBoard.Count == 3 || string.IsNullOrWhiteSpace(newBoard))
        {
            return newBoard;
        }

        bool isTrips = (flopRanks[0] == flopRanks[1] && flopRanks[1] == flopRanks[2]);
        bool isPairOnTop = !isTrips && flopRanks[0] == flopRanks[1];
        bool isPairAtBottom = !isTrips && flopRanks[1] == flopRanks[2];
        bool isPair = isPairOnTop || isPairAtBottom;

        // These suits come from the matched flop in its written order, while turnSuitIndex is a
        // position in the sorted original flop, so the positions correspond only when listed flops
        // are already in SortCards order, as GenerateUniqueFlops produces.
        var newFlopSuits = GetCardsFromString(newBoard).Select(c => c[1]).ToList();

        var turn = originalBoard[3];
        var turnRank = turn[0];
        var turnSuit = turn[1];
        var turnSuitIndex = flopSuits.ToList().IndexOf(turnSuit);

        char newTurnSuit;
        if (turnSuitIndex != -1)
        {
            if (isPair && isTwoSuit)
            {
                // On a paired two-tone flop the reported pattern does not fix which card carries
                // the shared suit, so the turn takes the new suit that appears as often as its own
                // suit did. Example: KhKd2h mapped to KsKc2s sends turn 5h (h twice) to s and 5d
                // (d once) to c.
                var originalTurnSuitCountOnFlop = flopSuits.Count(s => s == turnSuit);

                newTurnSuit = newFlopSuits.First(s => newFlopSuits.Count(s2 => s2 == s) == originalTurnSuitCountOnFlop);
            }
            else
            {
                // Otherwise the suit at the same sorted position is used, taking the first flop
                // card of that suit.
                newTurnSuit = newFlopSuits[turnSuitIndex];
            }
        }
        else
        {
            // A suit absent from the original flop goes to the first suit in c, d, h, s absent
            // from the new flop; a flop has at most three suits, so one always remains.
            newTurnSuit = SUITS.First(s => !newFlopSuits.Contains(s[0]))[0];
        }

        // Ranks are never changed; only suits are substituted.
        var newTurn = $"{turnRank}{newTurnSuit}";

        if (originalBoard.Count == 4)
        {
            return newBoard + newTurn;
        }

        var river = originalBoard[4];
        var riverRank = river[0];
        var riverSuit = river[1];
        var riverSuitIndex = flopSuits.ToList().IndexOf(riverSuit);

        char newRiverSuit;
        if (riverSuitIndex != -1)
        {
            if (isPair && isTwoSuit)
            {
                var originalRiverSuitCountOnFlop = flopSuits.Count(s => s == riverSuit);

                newRiverSuit = newFlopSuits.First(s => newFlopSuits.Count(s2 => s2 == s) == originalRiverSuitCountOnFlop);
            }
            else
            {
                newRiverSuit = newFlopSuits[riverSuitIndex];
            }
        }
        else if (riverSuit == turnSuit)
        {
            // A river matching an off-flop turn keeps that relation by reusing the turn's new
            // suit.
            newRiverSuit = newTurnSuit;
        }
        else
        {
            // Example: original AhKd2c 5h 7s matched to AsKh2d gives turn 5s, and the river, off
            // both flop and turn, takes c, giving "AsKh2d5s7c".
            newRiverSuit = SUITS.First(s => !newFlopSuits.Contains(s[0]) && !(s[0] == newTurnSuit))[0];
        }

        var newRiver = $"{riverRank}{newRiverSuit}";

        return newBoard + newTurn + newRiver;
    }

    /// <summary>
    /// Checks a board against a single flop; returns "" when ranks or suit pattern differ.
    /// </summary>
    public static string MatchBoardToFlop(string board, string flop) => GetSimilarBoardFromList(GetCardsFromString(board), new List<string> { flop });

    public static string MatchHolecardsToIsoBoard(IList<string> holecards, IList<string> originalBoard, IList<string> isomorphicBoard)
    {
        var hcRanks = holecards.Select(c => c[0]).ToArray();
        var hcSuits = holecards.Select(c => c[1]).ToArray();
        var boardRanks = originalBoard.Select(c => c[0]).ToArray();
        var boardSuits = originalBoard.Select(c => c[1]).ToArray();
        var isomorphicBoardSuits = isomorphicBoard.Select(c => c[1]).ToArray();
        // Builds a map from original-board suit to isomorphic-board suit and then translates each
        // hole card through it.
        var suitHashTable = new Dictionary<char, char>();
        if (originalBoard.Count == 5)
        {
            // The river is written first, so if the turn and river share an original suit the
            // turn's mapping overwrites the river's.
            suitHashTable[boardSuits[4]] = isomorphicBoardSuits[4];
            suitHashTable[boardSuits[3]] = isomorphicBoardSuits[3];
        }
        else if (originalBoard.Count == 4)
        {
            suitHashTable[boardSuits[3]] = isomorphicBoardSuits[3];
        }

        // Despite its name, this collects ranks occurring exactly once on the whole original
        // board, turn and river included; paired ranks are skipped because their two suits cannot
        // be told apart by rank.
        var flopRanks = boardRanks.GroupBy(r => r).Where(g => g.Count() == 1).Select(g => g.Key).ToList();
        foreach (var rank in flopRanks)
        {
            var suit = originalBoard.First(c => c[0] == rank)[1];
            if (!suitHashTable.ContainsKey(suit))
            {
                // This flop rank is an isolated flop card, so we can add it to the hash table
                var newSuit = isomorphicBoard.First(c => c[0] == rank)[1];
                suitHashTable.Add(suit, newSuit);
            }
        }

        // With three suits mapped, the fourth original suit pairs with the first unused target
        // suit, in c, d, h, s order.
        if (suitHashTable.Count == 3)
        {
            // Add the missing one in as per wherever the spot in the hash is null
            var otherSuit = SUITS.First(s => !suitHashTable.ContainsKey(s[0]))[0];
            var otherNewSuit = SUITS.First(s => !suitHashTable.ContainsValue(s[0]))[0];
            suitHashTable.Add(otherSuit, otherNewSuit);
        }

        char newSuit1;
        // A hole-card suit that appears on the board must follow the board mapping; an off-board
        // suit only has to avoid every suit on the isomorphic board.
        if (boardSuits.Any(s => s == hcSuits[0]))
        {
            // The HC's first card suit is the same as a board suit
            if (!suitHashTable.TryGetValue(hcSuits[0], out newSuit1))
            {
                // The HC's first card suit is not in the map
                var index = boardSuits.ToList().IndexOf(hcSuits[0]);

                // Reached when the suit occurs only on paired-rank cards: the isomorphic suit at
                // the same board position is used, unless another suit already maps to it, in
                // which case the other card of that rank among the isomorphic flop's first three
                // gives the suit.
                newSuit1 = isomorphicBoardSuits[index];
                if (suitHashTable.ContainsValue(newSuit1))
                {
                    // isomorphic board had the same suit as this newSuit
                    var originalRank = boardRanks[index];
                    newSuit1 = isomorphicBoard.Take(3).First(c => c[0] == originalRank && c[1] != newSuit1)[1];
                }
            }
        }
        else
        {
            // the HC's first suit is different from the board suits
            newSuit1 = SUITS.First(s => !isomorphicBoardSuits.Contains(s[0]))[0];
        }

        char newSuit2;
        if (hcSuits[0] == hcSuits[1])
        {
            // A suited hand stays suited.
            newSuit2 = newSuit1;
        }
        else if (boardSuits.Any(s => s == hcSuits[1]))
        {
            if (!suitHashTable.TryGetValue(hcSuits[1], out newSuit2))
            {
                // The HC's second card suit is not in the map
                var index = boardSuits.ToList().IndexOf(hcSuits[1]);

                newSuit2 = isomorphicBoardSuits[index];
                if (suitHashTable.ContainsValue(newSuit2))
                {
                    // isomorphic board had the same suit as this newSuit
                    var originalRank = boardRanks[index];
                    newSuit2 = isomorphicBoard.Take(3).First(c => c[0] == originalRank && c[1] != newSuit2)[1];
                }
            }
        }
        else
        {
            // Must also differ from newSuit1, since two off-board suits that differ in the
            // original hand must stay different.
            newSuit2 = SUITS.First(s => !isomorphicBoardSuits.Contains(s[0]) && !(s[0] == newSuit1))[0];
        }

        char newRank1 = hcRanks[0];
        char newRank2 = hcRanks[1];

        // The result is one four-character string, ranks unchanged, in the original hole-card
        // order.
        return newRank1 + "" + newSuit1 + newRank2 + newSuit2;
    }

    public static string MatchHolecardsToIsoBoard(string holecards, string originalBoard, string newBoard) => MatchHolecardsToIsoBoard(GetCardsFromString(holecards), GetCardsFromString(originalBoard), GetCardsFromString(newBoard));

    public static Dictionary<int, AbsolutePosition> GetAbsolutePositionsForSeats(List<int> seatNumbers, int dealerSeatNumber)
    {
        var playerCount = seatNumbers.Count;
        var results = new Dictionary<int, AbsolutePosition>();
        // Heads-up, the dealer posts the small blind, so the dealer is SB and the other seat is
        // BB, and no BTN is assigned.
        if (playerCount == 2)
        {
            // HU uses a different convention
            foreach (var seatNumber in seatNumbers)
            {
                results.Add(seatNumber, seatNumber == dealerSeatNumber ? AbsolutePosition.SB : AbsolutePosition.BB);
            }
            return results;
        }

        // The dealer seat is added as BTN even when it is not in seatNumbers, and a duplicate seat
        // number makes Add throw.
        results.Add(dealerSeatNumber, AbsolutePosition.BTN);
        var positions = new List<string>();
        // Names are parsed into AbsolutePosition below. Counts above 9 use the ten-player list,
        // and more than ten players would run the list dry and make Last() throw.
        positions.AddRange(playerCount switch
        {
            3 => new[] { "SB", "BB" },
            4 => new[] { "SB", "BB", "CO" },
            5 => new[] { "SB", "BB", "HJ", "CO" },
            6 => new[] { "SB", "BB", "LJ", "HJ", "CO" },
            7 => new[] { "SB", "BB", "UTG", "LJ", "HJ", "CO" },
            8 => new[] { "SB", "BB", "UTG", "UTG1", "LJ", "HJ", "CO" },
            9 => new[] { "SB", "BB", "UTG", "UTG1", "UTG2", "LJ", "HJ", "CO" },
            _ => new[] { "SB", "BB", "UTG", "UTG1", "UTG2", "UTG3", "LJ", "HJ", "CO" },
        });

        // Order descending
        seatNumbers = seatNumbers.OrderByDescending(x => x).ToList();

        // Assign positions to seats left to right of button
        foreach (var seatNumber in seatNumbers)
        {
            // Example: seats 1 to 6 with dealer 3: seat 2 takes CO and seat 1 takes HJ; the next
            // loop gives seat 6 LJ, 5 BB and 4 SB. The seat right after the dealer, wrapping past
            // the highest number, is SB, and the seat just below the dealer is CO.
            if (seatNumber < dealerSeatNumber)
            {
                var position = positions.Last();
                var positionEnum = Enum.Parse<AbsolutePosition>(position);
                results.Add(seatNumber, positionEnum);
                positions.Remove(position);
            }
        }

        // Assign positions to seats right to left of button
        foreach (var seatNumber in seatNumbers)
        {
            // Seats above the dealer, highest first, take what is left from the end of the list,
            // so the lowest of them ends as SB.
            if (seatNumber > dealerSeatNumber)
            {
                var position = positions.Last();
                var positionEnum = Enum.Parse<AbsolutePosition>(position);
                results.Add(seatNumber, positionEnum);
                positions.Remove(position);
            }
        }

        return results;
    }

    public static RelativePosition GetPlayerRelativePositionPostflop(AbsolutePosition playerPosition, List<AbsolutePosition> opponentPositions)
    {
        // The player is OOP against the field if any opponent has a larger AbsolutePosition value;
        // the numeric order is the same one GetAbsolutePositionsPostflopOrder sorts by. An empty
        // list or an equal value gives IP.
        foreach (var opponentPosition in opponentPositions)
        {
            if (playerPosition < opponentPosition)
            {
                return RelativePosition.OOP;
            }
        }

        return RelativePosition.IP;
    }

    public static RelativePosition GetPlayerRelativePositionPostflop(AbsolutePosition playerPosition, AbsolutePosition opponentPosition)
    {
        // Unlike the list version, equal positions give OOP here.
        if (playerPosition > opponentPosition)
        {
            return RelativePosition.IP;
        }

        return RelativePosition.OOP;
    }

    public static RelativePosition GetRelativePositionPreflop(AbsolutePosition heroPosition, AbsolutePosition villainPosition)
    {
        int heroPositionOrder = GetAbsolutePositionPreflopOrder(heroPosition);
        int villainPositionOrder = GetAbsolutePositionPreflopOrder(villainPosition);

        // Uses the PreflopPositionOrder values; a tie counts as OOP.
        return heroPositionOrder <= villainPositionOrder ? RelativePosition.OOP : RelativePosition.IP;
    }

    /// <summary>
    /// Converts by name, so every AbsolutePosition used must have a same-named PreflopPositionOrder
    /// member, or Enum.Parse throws.
    /// </summary>
    public static int GetAbsolutePositionPreflopOrder(AbsolutePosition position) => (int)Enum.Parse(typeof(PreflopPositionOrder), position.ToString());

    public static List<AbsolutePosition> GetAbsolutePositions(int playersCount, StraddleType straddleType = StraddleType.Off)
    {
        if (playersCount is < 2 or > 10)
        {
            throw new ArgumentException($"{playersCount} must be between 2 and 10");
        }

        // Builds the preflop acting order for the table size; heads-up gives only SB, BB.
        var positions = new List<AbsolutePosition>();

        // first to act for this round will be first in the array

        if (playersCount > 6) positions.Add(AbsolutePosition.UTG);
        if (playersCount > 7) positions.Add(AbsolutePosition.UTG1);
        if (playersCount > 8) positions.Add(AbsolutePosition.UTG2);
        if (playersCount > 9) positions.Add(AbsolutePosition.UTG3);
        // Example: six players give LJ, HJ, CO, BTN, SB, BB.
        if (playersCount > 5) positions.Add(AbsolutePosition.LJ);
        if (playersCount > 4) positions.Add(AbsolutePosition.HJ);
        if (playersCount > 3) positions.Add(AbsolutePosition.CO);
        if (playersCount > 2) positions.Add(AbsolutePosition.BTN);

        positions.Add(AbsolutePosition.SB);
        positions.Add(AbsolutePosition.BB);

        if (straddleType == StraddleType.Single)
        {
            // A single straddle moves the first player to act to the end. Example: six players
            // give HJ, CO, BTN, SB, BB, LJ.
            var first = positions.First();
            positions.Remove(first);
            positions.Add(first);
        }

        if (straddleType == StraddleType.Double)
        {
            // A double straddle moves the first two to the end, e.g. CO, BTN, SB, BB, LJ, HJ for
            // six players. Heads-up the list comes back unchanged.
            var first = positions.First();
            positions.Remove(first);
            var second = positions.First();
            positions.Remove(second);
            positions.Add(first);
            positions.Add(second);
        }

        return positions;
    }

    /// <summary>
    /// Sorting by the enum's numeric value means the straddle rotation does not affect the result;
    /// only the player count decides which positions appear.
    /// </summary>
    public static List<AbsolutePosition> GetAbsolutePositionsPostflopOrder(int playersCount, StraddleType straddleType) => GetAbsolutePositions(playersCount, straddleType).OrderBy(x => (int)x).ToList();

    /// <summary>
    /// A case-insensitive exact match wins; otherwise the id of the same length whose raise sizes
    /// stay within the thresholds with the smallest size difference, or null.
    /// </summary>
    public static string GetClosestMatchingPreflopNodeId(string requestedNodeId, List<string> availableNodeIds, float firstRaiseDiffThreshold = 1f, float raiseDiffThreshold = 2.5f)
    {
        // The match ignores case but returns the id as stored in the list.
        var exactMatch = availableNodeIds.FirstOrDefault(id => string.Equals(id, requestedNodeId, StringComparison.InvariantCultureIgnoreCase));
        if (exactMatch != null)
        {
            return exactMatch;
        }

        // Ids are compared segment by segment on ':' after lowercasing, and only ids with the same
        // number of segments are candidates.
        var requestedSegments = requestedNodeId.ToLowerInvariant().Split(':');
        return availableNodeIds
            .Select(id => (Id: id, Segments: id.ToLowerInvariant().Split(':')))
            .Where(available => available.Segments.Length == requestedSegments.Length)
            .Select(available => (available.Id, Match: GetMatchingPreflopNode(requestedSegments, available.Segments, firstRaiseDiffThreshold, raiseDiffThreshold)))
            .Where(available => available.Match.Item1)
            .OrderBy(available => available.Match.Item2)
            .Select(available => available.Id)
            .FirstOrDefault();
    }

    /// <summary>
    /// Returns whether every segment is compatible and, as the score, the size difference of the
    /// first raise that differs from the request.
    /// </summary>
    private static (bool, float) GetMatchingPreflopNode(IReadOnlyList<string> requestedSegments, IReadOnlyList<string> availableSegments, float firstRaiseDiffThreshold, float nonFirstRaiseDiffThreshold)
    {
        float raiseDiff = 0;
        for (int i = 0; i < requestedSegments.Count; i += 1)
        {
            var requestedSegment = requestedSegments[i];
            var availableSegment = availableSegments[i];

            // Requested segments "r" and "0" act as wildcards, whatever the available segment
            // holds.
            if (requestedSegment is "r" or "0")
            {
                continue;
            }

            // The action letter must agree; for c and f the letter is all there is to compare.
            if (availableSegment[0] != requestedSegment[0])
            {
                return (false, -1);
            }

            if (availableSegment[0] is 'c' or 'f')
            {
                if (availableSegment[0] != requestedSegment[0])
                {
                    return (false, -1);
                }

                continue;
            }

            // The text after the letter is parsed as a float with the current culture, so a
            // segment with no number throws FormatException.
            var availableSize = float.Parse(availableSegment.AsSpan(1));
            var sizeDiff = Math.Abs(float.Parse(requestedSegment.AsSpan(1)) - availableSize);

            // raiseDiff still zero marks "first raise not scored yet", so an exactly matching
            // first raise leaves it at zero and the next sized segment is checked against the
            // first-raise threshold. Example: "r3:r9" against "r3:r10" gives diffs 0 and 1, and
            // the score becomes 1, which passes the threshold of 1.
            if (raiseDiff == 0)
            {
                raiseDiff = sizeDiff;
                if (sizeDiff > firstRaiseDiffThreshold)
                {
                    return (false, -1);
                }
            }
            else if (sizeDiff > nonFirstRaiseDiffThreshold)
            {
                return (false, -1);
            }
        }

        // Differences after the first scored raise only gate the match and do not add to the
        // score.
        return (true, raiseDiff);
    }

    /// <summary>
    /// Returns the cached dictionary itself, so changes made through it are seen by every later
    /// caller.
    /// </summary>
    public static ConcurrentDictionary<string, double> GenerateUniqueFlops() => _uniqueFlops.Value;

    private static readonly Lazy<ConcurrentDictionary<string, double>> _uniqueFlops = new(() =>
    {
        var cards = GetNewDeck().ToArray();
        var boardRet = new List<string>();
        var flopRet = new HashSet<string>();
        var flopCountDic = new Dictionary<string, double>();

        // Visits each of the 52 choose 3 = 22100 unordered flops once.
        for (int card1Index = 0; card1Index < cards.Length; card1Index += 1)
        {
            for (int card2Index = card1Index + 1; card2Index < cards.Length; card2Index += 1)
            {
                for (int card3Index = card2Index + 1; card3Index < cards.Length; card3Index += 1)
                {
                    var card1 = cards[card1Index];
                    var card2 = cards[card2Index];
                    var card3 = cards[card3Index];
                    var cardStr = new string[] { card1, card2, card3 };

                    // sort by ranks descending, e.g., ["2s", "Td", "As"] -> ["As", "Td", "2s"]
                    var sortedCardStr = SortCards(cardStr);

                    // use ranks as isomorphic check, e.g., "TT2c", "TT7d" -> "TT2", "TT7"
                    var flopRanks = string.Join("", sortedCardStr[0][0], sortedCardStr[1][0], sortedCardStr[2][0]);
                    var flopSuitedness = GetFlopSuitedness(sortedCardStr);

                    // The class key is the three rank characters plus the suitedness name, e.g.
                    // "AK2SSS" for AsKs2s.
                    var isomorphicFlop = $"{flopRanks}{flopSuitedness}";
                    // Each raw flop either starts a class at 1 or increments its class, so the
                    // counts sum to 22100.
                    if (!flopRet.Add(isomorphicFlop))
                    {
                        // this flop already exists, only update the count
                        flopCountDic[isomorphicFlop] += 1;
                        continue;
                    }

                    // add new flop
                    flopCountDic[isomorphicFlop] = 1;
                    flopRet.Add(isomorphicFlop);
                    // A class is represented by the first sorted board found for it, which is what
                    // GetSimilarBoardFromList later matches against.
                    boardRet.Add(string.Join("", sortedCardStr));
                }
            }
        }

        // convert flopRet to array for indexing later on
        var newFlopRet = flopRet.ToArray();

        // using boardRet and flopCountDic, we can get new result hash with isomorphic flop as the key and the counter as the values
        var finalRet = new ConcurrentDictionary<string, double>();
        for (int i = 0; i < boardRet.Count; i += 1)
        {
            // Pairs each representative board with the key at the same index of the set's array,
            // so this depends on the set enumerating keys in the order they were added; both lists
            // grow by one at the same step for each new class.
            finalRet.TryAdd(boardRet[i], flopCountDic[newFlopRet[i]]);
        }

        return finalRet;
    });

    /// <summary>
    /// Returns the cached bag itself, shared by every caller.
    /// </summary>
    public static ConcurrentBag<string> GenerateAllFlops() => _allFlops.Value;

    private static readonly Lazy<ConcurrentBag<string>> _allFlops = new(() =>
    {
        var cards = GetNewDeck().ToArray();

        // collect all possible flops without shortening or isomorphic checks
        var boardRet = new ConcurrentBag<string>(); // Use ConcurrentBag for thread safety

        for (int card1Index = 0; card1Index < cards.Length; card1Index += 1)
        {
            for (int card2Index = card1Index + 1; card2Index < cards.Length; card2Index += 1)
            {
                for (int card3Index = card2Index + 1; card3Index < cards.Length; card3Index += 1)
                {
                    var card1 = cards[card1Index];
                    var card2 = cards[card2Index];
                    var card3 = cards[card3Index];
                    var cardStr = new string[] { card1, card2, card3 };

                    // Sort by ranks descending, e.g., ["2s", "Td", "As"] -> ["As", "Td", "2s"]
                    var sortedCardStr = SortCards(cardStr);

                    // All 22100 flops, each sorted by SortCards; ConcurrentBag does not keep
                    // insertion order.
                    boardRet.Add(string.Join("", sortedCardStr));
                }
            }
        }

        return boardRet;
    });

    public static string ConvertSuitToSymbol(string suit)
    {
        // Suit matching ignores case; any other input throws ArgumentException.
        return suit.ToLowerInvariant() switch
        {
            "s" => "♠",
            "h" => "♥",
            "d" => "♦",
            "c" => "♣",
            _ => throw new ArgumentException("Invalid suit: " + suit),
        };
    }

    /// <summary>
    /// Scores how well a chosen action fits a 0–100 roll: 1 when the roll falls in that action's
    /// slice of the cumulative strategy, otherwise 1 minus the distance to the nearer edge of its
    /// slice.
    /// </summary>
    public static double CalcRngAccuracy(List<float> strategy, int chosenActionIndex, int rngNumber, bool higherIsAggressive)
    {
        if (strategy == null || strategy.Count == 0)
        {
            throw new ArgumentException("Strategy list cannot be null or empty.");
        }

        if (chosenActionIndex < 0 || chosenActionIndex >= strategy.Count)
        {
            throw new ArgumentException("Chosen action index is out of range.");
        }

        if (rngNumber < 0 || rngNumber > 100)
        {
            throw new ArgumentException("RNG number must be between 0 and 100 (inclusive).");
        }

        // A near-zero chosen action scores 0 before the sum check, so an invalid strategy is not
        // reported in that case.
        if (Math.Abs(strategy[chosenActionIndex]) < 0.000001f)
        {
            return 0.0;
        }

        var totalProbability = strategy.Sum();
        if (totalProbability < 0.999999f || totalProbability > 1.000001f)
        {
            throw new ArgumentException($"Strategy probabilities must sum to approximately 1 (got {totalProbability}).");
        }

        var rngAsPercent = rngNumber / 100.0;
        if (!higherIsAggressive)
        {
            // When higher rolls are not the aggressive side, the roll is mirrored so that higher
            // action indexes still go with larger values.
            rngAsPercent = 1 - rngAsPercent;
        }

        // Create a list to hold action ranges
        var actionRanges = new List<(double LowerBound, double UpperBound)>(strategy.Count);

        // Initialize lower bound for the first action
        double lowerBound = 0;

        // Calculate action ranges without redundant calculations
        foreach (var probability in strategy)
        {
            // Each action owns [lower, upper) of the unit interval, in list order; a
            // zero-probability action gets an empty slice.
            double upperBound = lowerBound + probability;
            actionRanges.Add(new(lowerBound, upperBound));
            lowerBound = upperBound;
        }

        // Adjust the upper bound of the last action to 1
        if (actionRanges.Count > 0)
        {
            var lastRange = actionRanges[actionRanges.Count - 1];
            // The sum may be off by up to 1e-6, so the last slice is stretched to exactly 1.
            actionRanges[actionRanges.Count - 1] = new(lastRange.LowerBound, 1);
        }

        // Find which action range the RNG value falls into
        int chosenActionByRng = actionRanges.FindIndex(b => rngAsPercent >= b.LowerBound && rngAsPercent < b.UpperBound);
        // A roll of exactly 1.0 is not below any upper bound, so it is assigned to the last action
        // here.
        if (chosenActionByRng == -1)
        {
            // If we couldn't find, it might be because it's in the very last range.
            chosenActionByRng = strategy.Count - 1;
        }

        // Check if the chosen action is the same as the RNG determined action
        double rngAccuracy;
        if (chosenActionIndex == chosenActionByRng)
        {
            rngAccuracy = 1.0;
        }
        else
        {
            // Find the distance from the RNG to the chosen action's range
            var chosenRange = actionRanges[chosenActionIndex];
            // Example: [0.6, 0.4] with roll 30 picks action 0; choosing action 1, slice [0.6, 1],
            // gives distance min(0.3, 0.7) = 0.3 and a score of 0.7.
            double distanceFromRng = Math.Min(Math.Abs(rngAsPercent - chosenRange.LowerBound), Math.Abs(rngAsPercent - chosenRange.UpperBound));

            // Calculate accuracy based on proximity
            // Clamp the accuracy between 0.0 and 1.0
            rngAccuracy = Math.Max(0.0, 1 - distanceFromRng);
        }

        // Math.Round uses round-half-to-even by default, so a score exactly halfway between
        // hundredths goes to the even one.
        return Math.Round(rngAccuracy, 2);
    }

}

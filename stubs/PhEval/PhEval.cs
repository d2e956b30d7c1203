// Stand-in for PhEval, an outside poker hand evaluator that no package registry serves.
// Only what Poker.BoardEvaluator calls is here: the best five-card hand out of 5 to 7 cards,
// on one scale where a lower value is a stronger hand.
namespace PhEval;

public static class Eval
{
    private const string Ranks = "23456789TJQKA";

    /// <summary>Strength of the best five cards among 5 to 7 cards written together, e.g. "AhKdKs7c2d".</summary>
    public static int EvalString(string cards)
    {
        var parsed = Parse(cards);
        int best = 0;
        var five = new (int Rank, char Suit)[5];
        Combine(parsed, five, 0, 0, ref best);
        return Rank.MaxScore - best;
    }

    /// <summary>Strength of exactly five cards written together.</summary>
    public static int Eval5String(string cards) => EvalString(cards);

    private static void Combine((int Rank, char Suit)[] cards, (int Rank, char Suit)[] five, int start, int depth, ref int best)
    {
        if (depth == 5)
        {
            best = Math.Max(best, Score(five));
            return;
        }

        for (int i = start; i <= cards.Length - (5 - depth); i++)
        {
            five[depth] = cards[i];
            Combine(cards, five, i + 1, depth + 1, ref best);
        }
    }

    private static (int Rank, char Suit)[] Parse(string cards)
    {
        if (cards.Length % 2 != 0 || cards.Length < 10 || cards.Length > 14)
        {
            throw new ArgumentException($"Expected 5 to 7 cards, got '{cards}'", nameof(cards));
        }

        var parsed = new (int Rank, char Suit)[cards.Length / 2];
        for (int i = 0; i < parsed.Length; i++)
        {
            int rank = Ranks.IndexOf(char.ToUpperInvariant(cards[2 * i]));
            if (rank < 0)
            {
                throw new ArgumentException($"Unknown rank in '{cards}'", nameof(cards));
            }

            parsed[i] = (rank, char.ToLowerInvariant(cards[2 * i + 1]));
        }

        return parsed;
    }

    // Higher is stronger: the category times 13^5 plus the ranks of the five cards, grouped by
    // count then rank, as base-13 digits.
    private static int Score((int Rank, char Suit)[] five)
    {
        var ordered = five.GroupBy(c => c.Rank)
            .OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key)
            .SelectMany(g => g.Select(c => c.Rank)).ToArray();
        bool flush = five.All(c => c.Suit == five[0].Suit);
        int distinct = five.Select(c => c.Rank).Distinct().Count();
        bool straight = distinct == 5 && ordered[0] - ordered[4] == 4;
        if (distinct == 5 && ordered[0] == 12 && ordered[1] == 3)
        {
            // The wheel: the ace plays low.
            straight = true;
            ordered = [3, 2, 1, 0, 12];
        }

        int groups = ordered.GroupBy(r => r).Max(g => g.Count());
        Rank.Category category = (straight, flush, groups, distinct) switch
        {
            (true, true, _, _) => Rank.Category.StraightFlush,
            (_, _, 4, _) => Rank.Category.Quads,
            (_, _, 3, 2) => Rank.Category.FullHouse,
            (_, true, _, _) => Rank.Category.Flush,
            (true, _, _, _) => Rank.Category.Straight,
            (_, _, 3, _) => Rank.Category.Trips,
            (_, _, 2, 3) => Rank.Category.TwoPair,
            (_, _, 2, _) => Rank.Category.OnePair,
            _ => Rank.Category.HighCard,
        };

        int score = (int)Rank.Category.HighCard - (int)category;
        foreach (int rank in ordered)
        {
            score = score * 13 + rank;
        }

        return score;
    }
}

public static class Rank
{
    /// <summary>Strongest first.</summary>
    public enum Category
    {
        StraightFlush,
        Quads,
        FullHouse,
        Flush,
        Straight,
        Trips,
        TwoPair,
        OnePair,
        HighCard,
    }

    private const int Power5 = 13 * 13 * 13 * 13 * 13;
    internal const int MaxScore = 9 * Power5;
    private static readonly string[] Names =
        ["Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Jack", "Queen", "King", "Ace"];

    public static Category GetCategory(int rank) => (Category)((int)Category.HighCard - (MaxScore - rank) / Power5);

    /// <summary>Names the ranks that make the hand, leaving out its kickers.</summary>
    public static string DescribeRank(int rank)
    {
        int[] r = Ranks(rank);
        return GetCategory(rank) switch
        {
            Category.StraightFlush => $"{Names[r[0]]}-High Straight Flush",
            Category.Quads => $"Four {Names[r[0]]}s",
            Category.FullHouse => $"{Names[r[0]]}s Full over {Names[r[3]]}s",
            Category.Flush => $"{string.Join("-", r.Select(x => Names[x]))} Flush",
            Category.Straight => $"{Names[r[0]]}-High Straight",
            Category.Trips => $"Three {Names[r[0]]}s",
            Category.TwoPair => $"{Names[r[0]]}s and {Names[r[2]]}s",
            Category.OnePair => $"Pair of {Names[r[0]]}s",
            _ => $"{Names[r[0]]}-High",
        };
    }

    /// <summary>The five rank characters of the hand, grouped by count then rank, e.g. "KK77A".</summary>
    public static string DescribeRankShort(int rank) => new(Ranks(rank).Select(r => "23456789TJQKA"[r]).ToArray());

    private static int[] Ranks(int rank)
    {
        int score = MaxScore - rank;
        var ranks = new int[5];
        for (int i = 4; i >= 0; i--)
        {
            ranks[i] = score % 13;
            score /= 13;
        }

        return ranks;
    }
}

/*
 * Classifies every two-card starting hand against a board of three, four or five cards, giving
 * each hand a made-hand class and a draw class. GetHandValues works out the board facts once: its
 * ranks sorted by count, its singleton ranks in descending order, its two highest ranks, and a
 * baseline evaluator value. It then passes each hand through GetMadeHandValue and GetDrawHandValue
 * in parallel. The made-hand result is an input to the draw check, so the two calls must run in
 * that order. Throughout, the comparisons treat a smaller PhEval value as a stronger hand.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Text;
using Poker.Enums;
using PhEval;

namespace Poker;

public static class BoardEvaluator
{
    #region Get Hand Values
    /// <summary>
    /// Maps each rank character to 0 (deuce) through 12 (ace) so ranks can be compared as numbers,
    /// in either letter case. Every rank comparison in this class goes through this map, so any
    /// other character makes the indexer throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<char, byte> _rankMap = new()
    {
        { '2', 0 }, { '3', 1 }, { '4', 2 }, { '5', 3 }, { '6', 4 }, { '7', 5 }, { '8', 6 }, { '9', 7 },
        { 'T', 8 }, { 'J', 9 }, { 'Q', 10 }, { 'K', 11 }, { 'A', 12 },
        // Add lowercase ranks
        { 't', 8 }, { 'j', 9 }, { 'q', 10 }, { 'k', 11 }, { 'a', 12 }
    };
    /// <summary>
    /// Counts straight outs by adding each unseen card in turn and re-evaluating, then combines
    /// that count with HasFlushDraw into one draw class. It expects cards as two-character
    /// rank-then-suit strings and a four-character hand.
    /// </summary>
    private static DrawHandValue GetDrawHandValue(string board, List<string> boardCards, string handString, List<string> handCards, MadeHandValue oldMadeHandValue)
    {
        int boardCardsCount = boardCards.Count;

        // On the river no card is left to come, so nothing can be a draw.
        if (boardCardsCount == 5)
        {
            return DrawHandValue.NoDraw;
        }

        // The unseen cards: the new deck minus the board and both hole cards. Only these can
        // arrive as the next card.
        var restOfDeck = PokerHelper.GetNewDeck().ToHashSet();
        for (int i = 0; i < boardCardsCount; i++)
        {
            restOfDeck.Remove(boardCards[i]);
        }

        restOfDeck.Remove(handCards[0]);
        restOfDeck.Remove(handCards[1]);
        // Index 1 of each card string is its suit.
        var handSuits = new char[] { handCards[0][1], handCards[1][1] };
        var boardSuits = new char[boardCardsCount];
        for (int i = 0; i < boardCardsCount; i++)
        {
            boardSuits[i] = boardCards[i][1];
        }

        bool hasFlushDraw = HasFlushDraw(handSuits, boardSuits);

        // Baseline strength of hand plus board. A runout counts only if it beats this value.
        int handBoardRankValue = Eval.EvalString(handString + board);
        // already a flush or a straight flush
        if (oldMadeHandValue >= MadeHandValue.Straight)
        {
            return hasFlushDraw ? DrawHandValue.FlushDraw : DrawHandValue.NoDraw;
        }

        // twoCardsBoardSB holds the board plus a candidate card, and sb holds board, hand and
        // candidate. Each candidate appends two characters, and the trim below removes them, so
        // both builders are reused for every card.
        int outs = 0;
        var twoCardsBoardSB = new StringBuilder(board);
        var sb = new StringBuilder(board + handString);
        foreach (var card in restOfDeck)
        {
            twoCardsBoardSB.Append(card);
            sb.Append(card);

            // On the flop this stays at int.MaxValue, so the board-only test below always passes.
            // On the turn it holds the five-card board made with the candidate.
            int twoCardsBoardValue = int.MaxValue;
            // on the turn, barrelDrawValue doesn't work, it always gets worse if an additional card comes
            if (boardCardsCount >= 4)
            {
                twoCardsBoardValue = Eval.EvalString(twoCardsBoardSB.ToString());
            }

            int handBoardRankValueWithRunout = Eval.EvalString(sb.ToString());
            twoCardsBoardSB.Length -= 2;
            sb.Length -= 2;

            // A card is an out only if it makes the hand stronger than the board alone and than
            // the hand before it, and the result is a Straight. For example, 9h8d on 7c6s2h gains
            // four fives and four tens, so outs is 8. A runout that reaches a flush or better is
            // not counted.
            if (twoCardsBoardValue > handBoardRankValueWithRunout
                && handBoardRankValue > handBoardRankValueWithRunout
                && Rank.GetCategory(handBoardRankValueWithRunout) == Rank.Category.Straight)
            {
                outs++;
            }
        }

        // No straight outs, so the flush draw alone decides the result.
        if (outs == 0)
        {
            return hasFlushDraw ? DrawHandValue.FlushDraw : DrawHandValue.NoDraw;
        }

        // Any straight out together with a flush draw is a combo draw, whatever the out count.
        if (hasFlushDraw)
        {
            return DrawHandValue.ComboDraw;
        }

        // Eight outs is the two-ended count and four is the one-gap count. Any other count falls
        // to NoDraw.
        return outs switch
        {
            8 => DrawHandValue.StraightDraw8Outs,
            4 => DrawHandValue.StraightDraw4Outs,
            _ => DrawHandValue.NoDraw,
        };
    }

    /// <summary>
    /// True only with exactly four cards of one suit across hand and board. A suited hand needs two
    /// more of its suit on the board, and an offsuit hand needs three matching one of its cards.
    /// For example, AhKh on Qh7h2c has two board hearts, so it is true. Because the counts must be
    /// exact, a made flush returns false.
    /// </summary>
    private static bool HasFlushDraw(char[] handSuits, char[] boardSuits)
    {
        if (handSuits[0] == handSuits[1])
        {
            return boardSuits.Count(s => s == handSuits[0]) == 2;
        }

        return boardSuits.Count(s => s == handSuits[0]) == 3
            || boardSuits.Count(s => s == handSuits[1]) == 3;
    }

    /// <summary>
    /// Builds both result dictionaries for every hand in PokerHelper.HandOrder on the given board.
    /// Board-wide values are worked out before the parallel loop, so each hand only reads them.
    /// </summary>
    public static HandValues GetHandValues(string board)
    {
        var madeHandValues = new ConcurrentDictionary<string, MadeHandValue>();
        var drawHandValues = new ConcurrentDictionary<string, DrawHandValue>();

        var boardCards = PokerHelper.GetCardsFromString(board);
        var boardCardsSorted = PokerHelper.SortCards(boardCards);

        // these can no longer be 2 same cards but three of a kind, add a protection
        char highestBoardCard = boardCardsSorted[0][0];
        // FirstOrDefault on chars gives '\0' when every board card shares one rank. For example,
        // 7s7d7c has no second rank, so that case is stored as null.
        char? secondHighestBoardCard = boardCardsSorted.Select(c => c[0]).FirstOrDefault(c => c != highestBoardCard);
        if (secondHighestBoardCard == '\0')
        {
            secondHighestBoardCard = null;
        }

        // Ranks ordered by count, then by rank, both descending. For example, Ks7d7c gives "77K",
        // and AhKdQc gives "AKQ".
        string boardRanks = GetSortedBoardRanks(boardCards);

        // The baseline is the board itself on the river. Before the river it is the weakest board
        // any runout could produce. GetMadeHandValue calls a hand Nothing when the hand plus board
        // scores exactly this value.
        int boardRankValue = boardCards.Count == 5 ? Eval.Eval5String(board) : GetWorstRunoutRank(board);
        string boardRankDescription = Rank.DescribeRank(boardRankValue);

        // gets the highest rank
        // this is used to determine first pair
        char? firstUniqueCard = HighestUniqueCard(boardRanks);
        char? secondUniqueCard = null;
        char? thirdUniqueCard = null;
        char? fourthUniqueCard = null;
        char? fifthUniqueCard = null;
        // Walks boardRanks after the highest singleton to collect the remaining singletons in
        // descending order. Paired ranks sort first in boardRanks, so only singletons follow. For
        // "AKQ" this gives A, K, Q, then null. For "77K" it gives K, then null.
        if (firstUniqueCard != null)
        {
            secondUniqueCard = GetNextUniqueCard(firstUniqueCard.Value, boardRanks);

            if (secondUniqueCard != null)
            {
                thirdUniqueCard = GetNextUniqueCard(secondUniqueCard.Value, boardRanks);
                if (thirdUniqueCard != null)
                {
                    fourthUniqueCard = GetNextUniqueCard(thirdUniqueCard.Value, boardRanks);
                    if (fourthUniqueCard != null)
                    {
                        fifthUniqueCard = GetNextUniqueCard(fourthUniqueCard.Value, boardRanks);
                    }
                }
            }
        }

        // Each index writes its own key, so the concurrent dictionaries take parallel writes.
        Parallel.For(0, PokerHelper.TWO_CARD_HANDS_COUNT, i =>
        {
            string hand = PokerHelper.HandOrder[i];

            var handCards = PokerHelper.GetCardsFromString(hand);
            // A hand sharing a card with the board cannot be dealt, so both of its values are
            // marked NotInRange.
            if (handCards.Any(card => boardCards.Contains(card)))
            {
                madeHandValues[hand] = MadeHandValue.NotInRange;
                drawHandValues[hand] = DrawHandValue.NotInRange;
                return;
            }

            // Strength of the hand together with the board, compared against boardRankValue inside
            // GetMadeHandValue.
            var handBoardRankValue = Eval.EvalString(hand + board);
            MadeHandValue madeHandValue = GetMadeHandValue(
                hand,
                handBoardRankValue,
                boardRankValue,
                boardRankDescription,
                boardRanks,
                highestBoardCard,
                secondHighestBoardCard,
                firstUniqueCard,
                secondUniqueCard,
                thirdUniqueCard,
                fourthUniqueCard,
                fifthUniqueCard
            );

            madeHandValues[hand] = madeHandValue;

            // Uses the made value just computed, which decides whether straight outs are counted
            // at all.
            drawHandValues[hand] = GetDrawHandValue(board, boardCards, hand, handCards, madeHandValue);
        });

        // Re-reads the concurrent results in the fixed HandOrder sequence, so the returned
        // dictionaries are filled in hand order rather than in the order the threads finished.
        var orderedMadeHandValues = PokerHelper.HandOrder
            .Where(hand => madeHandValues.ContainsKey(hand))
            .Select(hand => new KeyValuePair<string, MadeHandValue>(hand, madeHandValues[hand]))
            .ToList();

        var orderedDrawHandValues = PokerHelper.HandOrder
            .Where(hand => drawHandValues.ContainsKey(hand))
            .Select(hand => new KeyValuePair<string, DrawHandValue>(hand, drawHandValues[hand]))
            .ToList();

        return new HandValues(
            orderedMadeHandValues.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
            orderedDrawHandValues.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
        );
    }

    /// <summary>
    /// Returns the board's rank characters with the most frequent ranks first and higher ranks
    /// first among equal counts.
    /// </summary>
    private static string GetSortedBoardRanks(List<string> boardCards)
    {
        List<char> ranks = boardCards.Select(c => c[0]).ToList();
        Dictionary<char, int> frequencyMap = ranks
            .GroupBy(card => card)
            .ToDictionary(group => group.Key, group => group.Count());

        // The comparison takes card2 before card1, which gives descending order. For example,
        // ranks K, 7, 7 have counts 1, 2, 2, so the result is "77K".
        ranks.Sort((card1, card2) =>
        {
            int freqComparison = frequencyMap[card2].CompareTo(frequencyMap[card1]);

            if (freqComparison == 0)
            {
                return _rankMap[card2].CompareTo(_rankMap[card1]);
            }

            return freqComparison;
        });

        return new string(ranks.ToArray());
    }

    /// <summary>
    /// Returns the highest rank that appears exactly once in boardRanks, or null when every rank is
    /// paired or better.
    /// </summary>
    private static char? HighestUniqueCard(string boardRanks)
    {
        List<char> uniqueCards = [];

        // Iterate through the boardRanks and find unique cards
        for (int i = 0; i < boardRanks.Length; i++)
        {
            // A count of one means this rank has no duplicate on the board.
            if (boardRanks.Count(c => c == boardRanks[i]) <= 1)
            {
                uniqueCards.Add(boardRanks[i]);
            }
        }

        // Order unique cards by rank using the _rankMap dictionary
        char highestUniqueCard = uniqueCards
            .OrderByDescending(c => _rankMap[c])
            .FirstOrDefault();

        // FirstOrDefault returns '\0' when the list is empty. That is turned into null so callers
        // can test for "no singleton".
        if (highestUniqueCard == 0)
        {
            return null;
        }

        return highestUniqueCard; // Return the highest unique card based on _rankMap
    }

    /// <summary>
    /// Returns the character right after the first occurrence of previousPairCard, or null when
    /// that character is last. Callers pass a rank taken from boardRanks, so IndexOf finds it.
    /// </summary>
    private static char? GetNextUniqueCard(char previousPairCard, ReadOnlySpan<char> boardRanks)
    {
        int pairIndex = boardRanks.IndexOf(previousPairCard);
        if (boardRanks.Length <= pairIndex + 1)
        {
            return null;
        }

        return boardRanks.Slice(pairIndex + 1, 1)[0];
    }

    /// <summary>
    /// Chooses one made-hand class. It first checks whether the hand changes the evaluator result
    /// at all, then maps the strong categories directly, then runs the pair tests in a fixed order.
    /// Each later test relies on the earlier ones having failed.
    /// </summary>
    private static MadeHandValue GetMadeHandValue(
        ReadOnlySpan<char> hand,
        int boardWithHandRankValue,
        int boardRankValue,
        string boardRankDescription,
        string boardRanks,
        char highestBoardCard,
        char? secondHighestBoardCard,
        char? firstUniqueCard,
        char? secondUniqueCard,
        char? thirdUniqueCard,
        char? fourthUniqueCard,
        char? fifthUniqueCard
    )
    {
        // The hand adds nothing over the baseline board value.
        if (boardWithHandRankValue == boardRankValue)
        {
            return MadeHandValue.Nothing;
        }

        string boardWithHandRankDescription = Rank.DescribeRank(boardWithHandRankValue);

        string boardRankDescriptionShort = Rank.DescribeRankShort(boardRankValue);
        string boardWithHandRankDescriptionShort = Rank.DescribeRankShort(boardWithHandRankValue);

        // Same description as the board means the hand only changes kickers. The short
        // descriptions show whether an ace or king was added that the board lacked.
        if (boardWithHandRankDescription == boardRankDescription)
        {
            if (!boardRankDescriptionShort.Any(r => r == 'A') && boardWithHandRankDescriptionShort.Any(r => r == 'A'))
            {
                // ace high
                return MadeHandValue.AceHigh;
            }

            if (!boardRankDescriptionShort.Any(r => r == 'K') && boardWithHandRankDescriptionShort.Any(r => r == 'K'))
            {
                // king high
                return MadeHandValue.KingHigh;
            }

            return MadeHandValue.Nothing;
        }

        var category = Rank.GetCategory(boardWithHandRankValue);
        switch (category)
        {
            case Rank.Category.StraightFlush:
                return MadeHandValue.StraightFlush;
            case Rank.Category.Quads:
                return MadeHandValue.Quads;
            case Rank.Category.FullHouse:
                return MadeHandValue.FullHouse;
            case Rank.Category.Flush:
                return MadeHandValue.Flush;
            case Rank.Category.Straight:
                return MadeHandValue.Straight;
            case Rank.Category.Trips:
                // A pocket pair (ranks at index 0 and 2) that reaches trips is a Set. One hole
                // card matching a board pair is Trips.
                return hand[0] == hand[2] ? MadeHandValue.Set : MadeHandValue.Trips;
        }

        // The order matters. For example, IsThirdPair accepts any pocket pair when the board has
        // fewer than three singletons, so it must run after IsOverPair and IsUnderPair have had
        // their chance.
        if (IsTwoPair(category, hand, boardWithHandRankDescriptionShort, boardRanks))
        {
            return MadeHandValue.TwoPair;
        }

        if (IsOverPair(category, hand, highestBoardCard))
        {
            return MadeHandValue.OverPair;
        }

        if (IsTopPair(hand, highestBoardCard, firstUniqueCard))
        {
            return MadeHandValue.TopPair;
        }

        if (IsUnderPair(hand, highestBoardCard, secondHighestBoardCard))
        {
            return MadeHandValue.UnderPair;
        }

        if (IsSecondPair(hand, highestBoardCard, firstUniqueCard, secondUniqueCard))
        {
            return MadeHandValue.SecondPair;
        }

        if (IsThirdPair(hand, secondUniqueCard, thirdUniqueCard))
        {
            return MadeHandValue.ThirdPair;
        }

        if (IsLowPair(hand, boardRanks, thirdUniqueCard, fourthUniqueCard, fifthUniqueCard))
        {
            return MadeHandValue.LowPair;
        }

        if (IsAceHigh(category, hand))
        {
            return MadeHandValue.AceHigh;
        }

        if (IsKingHigh(category, hand))
        {
            return MadeHandValue.KingHigh;
        }

        return MadeHandValue.Nothing;
    }

    /// <summary>
    /// Reads only the first hole card's rank, and only when the evaluator category is HighCard.
    /// </summary>
    private static bool IsKingHigh(Rank.Category handCat, ReadOnlySpan<char> hand)
    {
        if (handCat == Rank.Category.HighCard
            && hand[0] == 'K')
        {
            return true;
        }

        return false;
    }

    private static bool IsAceHigh(Rank.Category handCat, ReadOnlySpan<char> hand)
    {
        if (handCat == Rank.Category.HighCard
            && hand[0] == 'A')
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches a hole card on the fourth or fifth singleton board rank, or a pocket pair below the
    /// third singleton. For example, 22 on K73 reaches this and returns true.
    /// </summary>
    private static bool IsLowPair(
        ReadOnlySpan<char> hand,
        string boardRanks,
        char? thirdPairCard,
        char? fourthPairCard,
        char? fifthPairCard
    )
    {
        if (fourthPairCard != null && hand.Contains(fourthPairCard.Value))
        {
            return true;
        }

        if (fifthPairCard != null && hand.Contains(fifthPairCard.Value))
        {
            return true;
        }

        // A pocket pair under the third singleton, such as 33 on KT72, where the third singleton
        // is 7.
        if (hand[0] == hand[2] && thirdPairCard != null && _rankMap[hand[0]] < _rankMap[thirdPairCard.Value])
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches a hole card on the third singleton rank, or a pocket pair above it. Pocket pairs
    /// high enough to be over or under pairs were already caught by earlier tests. For example, 55
    /// on K72 lands here because 5 is above 2.
    /// </summary>
    private static bool IsThirdPair(
        ReadOnlySpan<char> hand,
        char? secondUniqueCard,
        char? thirdUniqueCard
    )
    {
        // With fewer than three singletons the board is paired, and any pocket pair that gets this
        // far is treated as third pair.
        if (thirdUniqueCard == null && hand[0] == hand[2])
        {
            // there's a pair on flop, hand is either higher or lower
            return true;
        }

        return thirdUniqueCard != null
            && (hand.Contains(thirdUniqueCard.Value)
            || (hand[0] == hand[2] && _rankMap[hand[0]] > _rankMap[thirdUniqueCard.Value]));
    }

    /// <summary>
    /// Matches a hole card on the second singleton rank. When there is no second singleton, it
    /// matches the only singleton instead, provided that singleton is below the top board card. For
    /// example, on KK7 the singleton 7 is below K, so 7x returns true.
    /// </summary>
    private static bool IsSecondPair(
        ReadOnlySpan<char> hand,
        char highestBoardCard,
        char? firstPairCard,
        char? secondPairCard
    )
    {
        if (secondPairCard != null)
        {
            return hand.Contains(secondPairCard.Value);
        }

        return firstPairCard != null
            && _rankMap[firstPairCard.Value] < _rankMap[highestBoardCard]
            && hand.Contains(firstPairCard.Value);
    }

    /// <summary>
    /// A pocket pair ranked strictly between the two highest board ranks. For example, 99 on K72 is
    /// below K and above 7.
    /// </summary>
    private static bool IsUnderPair(
        ReadOnlySpan<char> hand,
        char highestBoardCard,
        char? secondHighestBoardCard)
    {
        if (hand[0] != hand[2])
        {
            return false;
        }

        if (_rankMap[hand[0]] < _rankMap[highestBoardCard] && _rankMap[hand[0]] > _rankMap[secondHighestBoardCard.Value])
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the highest singleton rank equals highestBoardCard and one hole card has that
    /// rank. For example, on Kd7c2h a hand holding a king qualifies.
    /// </summary>
    private static bool IsTopPair(
        ReadOnlySpan<char> hand,
        char highestBoardCard,
        char? firstPairCard
    )
    {
        if (firstPairCard == null)
        {
            return false;
        }

        if (_rankMap[firstPairCard.Value] != _rankMap[highestBoardCard])
        {
            return false;
        }

        return hand.Contains(firstPairCard.Value);

    }

    /// <summary>
    /// A pocket pair above highestBoardCard, unless its category is full house, quads or straight
    /// flush.
    /// </summary>
    private static bool IsOverPair(Rank.Category handCat,
                                   ReadOnlySpan<char> hand,
                                   char highestBoardCard)
    {
        if (hand[0] != hand[2])
        {
            return false;
        }

        switch (handCat)
        {
            case Rank.Category.FullHouse:
            case Rank.Category.Quads:
            case Rank.Category.StraightFlush:
                return false;
        }

        return _rankMap[hand[0]] > _rankMap[highestBoardCard];
    }

    /// <summary>
    /// Accepts only an unpaired hand whose two ranks both appear on the board, so each hole card
    /// pairs a board card. For example, K7 on K72 qualifies, while K9 on K77 does not.
    /// </summary>
    private static bool IsTwoPair(
        Rank.Category handCat,
        ReadOnlySpan<char> hand,
        ReadOnlySpan<char> handBoardRanks,
        ReadOnlySpan<char> boardRanks
    )
    {
        if (handCat != Rank.Category.TwoPair)
        {
            return false;
        }

        if (hand[0] == hand[2])
        {
            return false;
        }

        // handBoardRanks is the short description of hand plus board. The first hole rank must sit
        // at index 0 of it, or the second hole rank at index 3.
        if (hand[0] != handBoardRanks[0] && hand[2] != handBoardRanks[3])
        {
            return false;
        }

        if ((boardRanks.Contains(hand[0]) && boardRanks.Contains(hand[2])) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the largest, and therefore weakest, five-card value reachable by completing the
    /// board from the unused cards. An eight-character board (four cards) adds one card, and any
    /// other length adds two.
    /// </summary>
    public static int GetWorstRunoutRank(string board)
    {
        var deck = PokerHelper.GetNewDeck();

        var cards = PokerHelper.GetCardsFromString(board);
        for (int i = 0; i < cards.Count; i++)
        {
            deck.Remove(cards[i]);
        }

        // Starts at 0 so that the first evaluated runout always replaces it.
        int worstRunout = 0;
        if (board.Length == 8)
        {
            var sb = new StringBuilder(board, board.Length + 2);
            for (int i = 0; i < deck.Count; i++)
            {
                sb.Append(deck[i]);
                int boardRank = Eval.Eval5String(sb.ToString());
                sb.Length -= 2;
                if (boardRank > worstRunout)
                {
                    worstRunout = boardRank;
                }
            }

            return worstRunout;
        }

        // Two-card runouts from a three-card board. Starting j after i tries each unordered pair
        // once, rather than twice in both orders.
        for (int i = 0; i < deck.Count; i++)
        {
            var sb = new StringBuilder(board, board.Length + 4);
            // +1 that the index isn't the same
            for (int j = i + 1; j < deck.Count; j++)
            {
                sb.Append(deck[i]).Append(deck[j]);
                int boardRank = Eval.Eval5String(sb.ToString());
                sb.Length -= 4;
                if (boardRank > worstRunout)
                {
                    worstRunout = boardRank;
                }
            }
        }

        return worstRunout;
    }
    #endregion
}

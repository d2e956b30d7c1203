/*
 * Narrows a set of flops by user criteria in two ways. Filter sorts each flop's cards with
 * PokerHelper and keeps an entry only if it passes, in turn, rank range, rank gap, pairing and
 * suit pattern checks; CardWithinRange and GetCardDistance serve the first two. SearchFlops reads
 * free text and either maps three or more typed cards to one similar board from the list, or keeps
 * the flops whose rank counts match the ranks typed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Poker.Enums;

namespace Poker;

public static class FlopFilter
{
	public static Dictionary<string, double> Filter(Dictionary<string, double> flops, string topCard, string midCard,
		string lowCard, int maxTopMidDistance, int maxMidLowDistance, bool includeUnpaired, bool includePaired,
		bool includeTrips, bool includeRainbow, bool includeTwoTone, bool includeMonotone)
	{
		// Range expressions are uppercased once here so CardWithinRange compares them with the
		// rank characters taken from each card.
		topCard = topCard.ToUpperInvariant();
		midCard = midCard.ToUpperInvariant();
		lowCard = lowCard.ToUpperInvariant();

		var retDict = new Dictionary<string, double>();

		foreach (var (f, freq) in flops)
		{
			var sortedCards = PokerHelper.SortCards(f);
			// Only each sorted card's first character is kept, so positions 0, 1 and 2 are checked
			// against the top, mid and low ranges.
			var cardRanks = sortedCards
				.Select(c => c[0].ToString())
				.ToList();

			// Conditions for cards
			if (!(CardWithinRange(cardRanks[0], topCard) &&
			      CardWithinRange(cardRanks[1], midCard) &&
			      CardWithinRange(cardRanks[2], lowCard)))
			{
				continue;
			}

			// Conditions for distances
			if ((maxTopMidDistance > 0 && GetCardDistance(cardRanks[0], cardRanks[1]) > maxTopMidDistance) ||
			    (maxMidLowDistance > 0 && GetCardDistance(cardRanks[1], cardRanks[2]) > maxMidLowDistance))
			{
				// A limit of zero or less disables that gap check; only a positive gap above the
				// limit drops the flop.
				continue;
			}

			// Conditions for pairedness
			var isUnpaired =
				cardRanks[0] != cardRanks[1] &&
				cardRanks[0] != cardRanks[2] &&
				cardRanks[1] != cardRanks[2];

			var isTrips =
				cardRanks[0] == cardRanks[1] &&
				cardRanks[0] == cardRanks[2];

			// Unpaired and trips are excluded, so this holds exactly when two of the three ranks
			// match.
			var isPaired = !isUnpaired && !isTrips;

			if (!includeUnpaired && isUnpaired ||
			    !includePaired && isPaired ||
			    !includeTrips && isTrips)
			{
				continue;
			}

			// Conditions for suitedness
			var flopSuitedness = PokerHelper.GetFlopSuitedness(sortedCards);

			var isRainbow = flopSuitedness == FlopSuitedness.XYZ;
			var isMonotone = flopSuitedness == FlopSuitedness.SSS;
			// Any suitedness other than XYZ or SSS counts as two-tone.
			var isTwoTone = !isRainbow && !isMonotone;

			if (!includeRainbow && isRainbow ||
			    !includeTwoTone && isTwoTone ||
			    !includeMonotone && isMonotone)
			{
				continue;
			}

			retDict.Add(f, freq);
		}

		return retDict;
	}

	private static int GetCardDistance(string card1, string card2)
	{
		// Gap between positions in PokerHelper.RANKS; its sign depends on argument order, and a
		// rank not found gives index -1.
		return PokerHelper.RANKS.IndexOf(card1) - PokerHelper.RANKS.IndexOf(card2);
	}

	private static bool CardWithinRange(string card, string cardRange)
	{
		// An empty expression places no limit on this card.
		if (cardRange.Length == 0)
		{
			return true;
		}

		// Accepted forms are one rank, a rank then '+', or three characters whose first and last
		// are ranks; the middle character is not checked.
		if (PokerHelper.RANKS.IndexOf(cardRange[0].ToString()) == -1)
		{
			throw new ApplicationException("invalid card range expression");
		}

		if (cardRange.Length == 2 && cardRange[1] != '+')
		{
			throw new ArgumentException("invalid card range expression");
		}

		if (cardRange.Length == 3)
		{
			if (PokerHelper.RANKS.IndexOf(cardRange[2].ToString()) == -1)
			{
				throw new ApplicationException("invalid card range expression");
			}
		}

		if (cardRange.Length == 1 && card.ToUpperInvariant() == cardRange.ToUpperInvariant())
		{
			return true;
		}

		if (cardRange.Length == 2)
		{
			var minimumIndex = PokerHelper.RANKS.IndexOf(cardRange[0].ToString());
			// '+' accepts any rank whose index in RANKS is at or above the given rank's index.
			if (PokerHelper.RANKS.IndexOf(card) >= minimumIndex)
			{
				return true;
			}
		}

		if (cardRange.Length == 3)
		{
			var firstRank = cardRange[0].ToString();
			var lastRank = cardRange[2].ToString();
			// Bounds are ordered by index, so either spelling works: ranks at indices 3 and 7
			// accept indices 3 through 7 both ways.
			var lowRank = PokerHelper.RANKS.IndexOf(firstRank) > PokerHelper.RANKS.IndexOf(lastRank)
				? lastRank
				: firstRank;
			var highRank = lowRank == firstRank ? lastRank : firstRank;

			var cardIndex = PokerHelper.RANKS.IndexOf(card);
			var low = PokerHelper.RANKS.IndexOf(lowRank);
			var high = PokerHelper.RANKS.IndexOf(highRank);

			if (cardIndex >= low && cardIndex <= high)
			{
				return true;
			}
		}

		// Expressions of four or more characters pass the first-rank check but match nothing.
		return false;
	}

	public static List<string> SearchFlops(string searchString, List<string> availableFlops)
	{
		if (string.IsNullOrWhiteSpace(searchString))
		{
			// A blank search returns the same list instance, not a copy.
			return availableFlops;
		}

		var ret = new List<string>();

		// If we can specify board ranks, then use that, written as the deck writes cards
		var cardMatches = PokerHelper.CARD_REGEX.Matches(searchString);
		// Three or more card matches count as a full board: each becomes an uppercase rank and a
		// lowercase suit, and only the one similar board from the list is returned.
		if (cardMatches.Count >= 3)
		{
			var board = string.Concat(cardMatches.Select(m => $"{char.ToUpperInvariant(m.Value[0])}{char.ToLowerInvariant(m.Value[1])}"));
			var simBoard = PokerHelper.GetSimilarBoardFromList(board, availableFlops);
			ret.Add(simBoard);
			return ret;
		}

		// Since I want case-insensitive searches
		searchString = searchString.ToUpperInvariant();

		// Special search strings
		var counts = new Dictionary<string, int>();
		// Counts each rank character, e.g. "KK7" gives K:2 and 7:1; other characters are ignored.
		foreach (var ch in searchString)
		{
			var rank = ch.ToString();
			if (!PokerHelper.RANKS.Contains(rank))
			{
				continue;
			}

			counts.TryAdd(rank, 0);
			counts[rank]++;
		}

		foreach (var flop in availableFlops)
		{
			var ranksPresent = PokerHelper.GetCardsFromString(flop)
				.Select(c => c[0].ToString())
				.ToList();

			// Stays false when no rank was typed, so such a search returns an empty list.
			var allPresent = false;

			foreach (var (rank, count) in counts)
			{
				// Counts must match exactly: "KK" keeps flops with two K ranks but drops those
				// with one or three.
				if (ranksPresent.Count(r => r == rank) != count)
				{
					allPresent = false;
					break;
				}

				allPresent = true;
			}

			if (allPresent)
			{
				ret.Add(flop);
			}
		}

		return ret;
	}
}

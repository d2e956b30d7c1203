/*
 * Deals from a shuffled-by-choice deck: each deal picks a random index with PokerHelper.Rng. Dealt
 * or removed cards go to _removedCards, and ReturnCards puts cards back.
 * DealComboFromWeightedRange draws a whole hand with probability proportional to its weight,
 * choosing only among hands whose two cards are still in the deck. Every removal goes through
 * RemoveCards, which keeps _deck and _removedCards updated together.
 */
namespace Poker;

public class Dealer
{
    private List<string> _deck = PokerHelper.GetNewDeck();
    private readonly List<string> _removedCards = [];
    public int CardsInDeck => _deck.Count;
    /// <summary>
    /// Returns a new list, so callers cannot change the dealer's record.
    /// </summary>
    public List<string> GetRemovedCards() => [.. _removedCards];

    /// <summary>
    /// Throws when the deck is empty. Otherwise it removes a uniformly chosen card and returns it.
    /// </summary>
    public string DealCard()
    {
        if (_deck.Count == 0)
        {
            throw new Exception("No cards in deck");
        }

        int index = PokerHelper.Rng.Next(_deck.Count);
        string card = _deck[index];

        RemoveCards(card);
        return card;
    }

    public List<string> DealCards(int count)
    {
        // Checked before dealing, so an oversized request removes nothing rather than dealing part
        // of the hand.
        if (count > _deck.Count)
        {
            throw new Exception("Not enough cards in deck");
        }

        List<string> cards = [];
        for (int i = 0; i < count; i++)
        {
            cards.Add(DealCard());
        }

        return cards;
    }

    /// <summary>
    /// Picks one hand at random, weighted by its value, and removes its cards from the deck. It
    /// returns an empty list when no drawable hand has a nonzero weight.
    /// </summary>
    public List<string> DealComboFromWeightedRange(Dictionary<string, float> weightedRange)
    {
        double totalWeight = 0;

        // Create a cumulative weight distribution
        SortedDictionary<double, string> cumulativeWeights = [];
        // Each kept hand is stored under the running total. For example, weights AA=1 and KK=3
        // give keys 1→AA and 4→KK. A draw of 0.5 then picks AA, and a draw of 2.7 picks KK.
        foreach (var (hand, weight) in weightedRange)
        {
            if (weight == 0)
            {
                continue;
            }

            var handCards = PokerHelper.GetCardsFromString(hand);
            if (_deck.Contains(handCards[0]) == false || _deck.Contains(handCards[1]) == false)
            {
                continue;
            }

            totalWeight += weight;
            cumulativeWeights[totalWeight] = hand;
        }

        if (totalWeight == 0)
        {
            return [];
        }
        // NextDouble is below 1, so the draw falls in [0, totalWeight). The clamp keeps it from
        // going past the last key.
        var randomValue = PokerHelper.Rng.NextDouble() * totalWeight;
        randomValue = randomValue > totalWeight ? totalWeight : randomValue;

        // Find the card where the random value corresponds to in the cumulative distribution
        foreach (var entry in cumulativeWeights)
        {
            var cumulativeWeight = entry.Key;
            var hand = entry.Value;
            // SortedDictionary enumerates keys in ascending order, so the first key at or above
            // the draw is the hand whose weight interval contains it.
            if (randomValue <= cumulativeWeight)
            {
                var cards = PokerHelper.GetCardsFromString(hand);
                RemoveCards(cards);

                return cards;
            }
        }

        throw new Exception("Could not draw a random card");
    }

    /// <summary>
    /// Takes each card out of _deck and appends it to _removedCards. A card missing from _deck is
    /// still appended.
    /// </summary>
    public void RemoveCards(List<string> cards)
    {
        if (cards == null)
        {
            throw new ArgumentNullException(nameof(cards));
        }

        foreach (var card in cards)
        {
            _deck.Remove(card);
            _removedCards.Add(card);
        }
    }

    /// <summary>
    /// Parses a concatenated card string, such as a hand, into single cards before removing them.
    /// </summary>
    public void RemoveCards(string cards)
    {
        List<string> cardsList = PokerHelper.GetCardsFromString(cards);
        RemoveCards(cardsList);
    }

    /// <summary>
    /// Puts back only cards that are not already in the deck, so returning a card twice does not
    /// duplicate it. A returned card goes to the end of the list, which does not matter because
    /// DealCard picks a random index.
    /// </summary>
    public void ReturnCards(List<string> cards)
    {
        if (cards == null)
        {
            throw new ArgumentNullException(nameof(cards));
        }

        foreach (var card in cards)
        {
            // if we didn't deal all 52 cards 
            // we deal them after each game
            // sometimes the second hand after game engine dealing needs to re-roll a hand
            // at that point we have already reached 52 cards
            // de won't know what to add to the deck
            if (_deck.Contains(card) == false)
            {
                _deck.Add(card);
                _removedCards.Remove(card);
            }
        }
    }
}

/*
 * Tests of Dealer's card tracking, PokerHelper.ChooseAction and a few helpers, and the text
 * PlayerAction gives for each kind of action.
 */
using Poker;
using Poker.Enums;

namespace Tests.PokerCore;

public class DealerAndActionTests
{
    [Fact]
    public void Dealer_DealsEachCardOnceAndTakesThemBack()
    {
        var dealer = new Dealer();

        var cards = dealer.DealCards(52);

        Assert.Equal(52, cards.Distinct().Count());
        // An empty deck throws on the next deal.
        Assert.Throws<Exception>(() => dealer.DealCard());
        dealer.ReturnCards(cards.Take(2).ToList());
        Assert.Equal(2, dealer.CardsInDeck);
        Assert.Equal(50, dealer.GetRemovedCards().Count);
    }

    [Fact]
    public void Dealer_DealsOnlyWeightedHandsWhoseCardsAreLeft()
    {
        var dealer = new Dealer();
        dealer.RemoveCards("As");

        var range = new Dictionary<string, float> { ["AsAh"] = 5, ["KsKh"] = 1, ["QsQh"] = 0 };

        // As is already out, so AsAh cannot be dealt, and QsQh has weight 0. KsKh is the only
        // choice, and once it is dealt nothing is left.
        Assert.Equal(["Ks", "Kh"], dealer.DealComboFromWeightedRange(range));
        Assert.Empty(dealer.DealComboFromWeightedRange(range));
    }

    [Fact]
    public void ChooseAction_PicksByRunningSum()
    {
        // The running sum of [0.3, 0.7] reaches 0.5 at index 1 and 0.1 at index 0.
        Assert.Equal(1, PokerHelper.ChooseAction([0.3f, 0.7f], 0.5));
        Assert.Equal(0, PokerHelper.ChooseAction([0.3f, 0.7f], 0.1));
        // The sums 0.25 and 0.75 never reach 0.9; the expected result is index 1, not the
        // zero-weight last action.
        Assert.Equal(1, PokerHelper.ChooseAction([0.25f, 0.5f, 0f], 0.9));
        Assert.Equal(1, PokerHelper.ChooseAction([0f, 0f]));
        Assert.Equal(Street.Turn, PokerHelper.GetStreetFromCardCount(4));
        Assert.Equal(0.8, PokerHelper.CalcRngAccuracy([0.5f, 0.5f], 0, 70, true), 3);
    }

    [Fact]
    public void PlayerAction_LabelsSizelessSizedAndAllIn()
    {
        Assert.Equal("Check", new PlayerAction(ActionType.Check, 0, 0).ToString());
        Assert.Equal("Deal", new PlayerAction(ActionType.Deal, 5, 0).ToString(100));
        // ToString(100) divides the amount by 100, so 250 becomes 2.5; Deal shows no amount.
        Assert.Equal("Bet 2.5", new PlayerAction(ActionType.Bet, 250, 0.75f).ToString(100));
        Assert.Equal("Raise 7.25", new PlayerAction(ActionType.Raise, 7.25f, 0).ToString());
        // With true, the pot fraction is shown, so 0.75 reads as Bet 75; the all-in flag replaces
        // the label with ALL-IN.
        Assert.Equal("ALL-IN", new PlayerAction(ActionType.Bet, 250, 1, true).ToString(true));
        Assert.StartsWith("Bet 75", new PlayerAction(ActionType.Bet, 250, 0.75f).ToString(true));
    }
}

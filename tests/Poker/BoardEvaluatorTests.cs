/*
 * Tests of BoardEvaluator.GetHandValues, which rates every two-card combo against a board as a
 * made hand and as a draw. The flop Kh7h2c checks the usual classes and combos that reuse a board
 * card; a river board checks hands that only add kickers.
 */
using Poker;
using Poker.Enums;

namespace Tests.PokerCore;

public class BoardEvaluatorTests
{
    [Fact]
    public void GetHandValues_RatesMadeHandsAndDrawsOnAFlop()
    {
        var values = BoardEvaluator.GetHandValues("Kh7h2c");

        // 1326 is every two-card combo from 52 cards, including those that clash with the board.
        Assert.Equal(1326, values.MadeHandValues.Count);
        Assert.Equal(MadeHandValue.TopPair, values.MadeHandValues["KsQs"]);
        Assert.Equal(MadeHandValue.Set, values.MadeHandValues["7s7c"]);
        Assert.Equal(MadeHandValue.OverPair, values.MadeHandValues["AsAc"]);
        Assert.Equal(MadeHandValue.TwoPair, values.MadeHandValues["Ks7s"]);
        Assert.Equal(MadeHandValue.SecondPair, values.MadeHandValues["8s7c"]);
        Assert.Equal(MadeHandValue.UnderPair, values.MadeHandValues["9s9c"]);
        Assert.Equal(MadeHandValue.AceHigh, values.MadeHandValues["AsJc"]);
        Assert.Equal(DrawHandValue.FlushDraw, values.DrawHandValues["Ah3h"]);
        Assert.Equal(DrawHandValue.NoDraw, values.DrawHandValues["AsAc"]);
    }

    [Fact]
    public void GetHandValues_MarksHandsSharingABoardCardOutOfRange()
    {
        var values = BoardEvaluator.GetHandValues("Kh7h2c");

        Assert.Equal(MadeHandValue.NotInRange, values.MadeHandValues["KhQs"]);
        Assert.Equal(DrawHandValue.NotInRange, values.DrawHandValues["KhQs"]);
    }

    [Fact]
    public void GetHandValues_OnRiverKickerOnlyHandsPlayTheBoard()
    {
        var values = BoardEvaluator.GetHandValues("AsAdKcKh5d");

        // On AsAdKcKh5d, 3c2c only adds cards below the board's own five and rates Nothing, while
        // KsQs makes kings full. With no card to come, no draw is possible.
        Assert.Equal(MadeHandValue.Nothing, values.MadeHandValues["3c2c"]);
        Assert.Equal(MadeHandValue.FullHouse, values.MadeHandValues["KsQs"]);
        Assert.All(values.DrawHandValues.Values, v => Assert.True(v is DrawHandValue.NoDraw or DrawHandValue.NotInRange));
    }
}

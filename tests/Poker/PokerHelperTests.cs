/*
 * Tests of PokerHelper and FlopFilter. They cover converting combo data to combo groups, flop suit
 * patterns and suit mapping between similar boards, and flop generation, filtering and search.
 * They also cover positions by table size and seat, preflop id matching, and the names that enum
 * aliases print.
 */
using Poker;
using Poker.Enums;

namespace Tests.PokerCore;

public class PokerHelperTests
{
    [Fact]
    public void ComboRange_ConvertsToComboGroupAverages()
    {
        // Three of the six AA combos have weight 1, so the AA group averages 3 / 6 = 0.5.
        var range = PokerHelper.HandOrder.Select(h => h is "AsAh" or "AsAd" or "AsAc" ? 1f : 0f).ToList();

        var groups = PokerHelper.MapComboGroupFloatsToComboGroupNames(PokerHelper.ConvertComboRangeToComboGroupRange(range));

        Assert.Equal(169, groups.Count);
        Assert.Equal(0.5f, groups["AA"], 4);
        Assert.Equal(0f, groups["AKs"]);
        Assert.Equal("AKo", PokerHelper.GetComboGroupFromCombo("AsKd"));
        Assert.Equal(4, PokerHelper.GetCombosFromComboGroup("AKs").Count);
    }

    [Fact]
    public void ComboStrategy_IsWeightedByTheRange()
    {
        // AsAh has range weight 1 and AsAd has 3; only AsAh bets. AA therefore bets (1×1 + 3×0) /
        // 4 = 0.25 and checks 0.75.
        var range = PokerHelper.HandOrder.Select(h => h == "AsAh" ? 1f : h == "AsAd" ? 3f : 0f).ToList();
        var bet = PokerHelper.HandOrder.Select(h => h == "AsAh" ? 1f : 0f).ToList();
        var check = bet.Select(f => 1 - f).ToList();
        var evs = PokerHelper.HandOrder.Select(h => h == "AsAh" ? 8f : h == "AsAd" ? float.NaN : 0f).ToList();

        var strategy = PokerHelper.ConvertComboStrategyToComboGroups([bet, check], range);
        int aa = PokerHelper.ComboGroupOrder.IndexOf("AA");

        Assert.Equal(0.25f, strategy[0][aa], 4);
        Assert.Equal(0.75f, strategy[1][aa], 4);
        // The expected EV of 2 is 8×1 / 4: the NaN combo adds nothing, but its weight of 3 still
        // counts.
        Assert.Equal(2f, PokerHelper.ConvertComboEvsToComboGroups(evs, range)[aa], 4);
        // The overall breakdown is weighted by the range; only AA has weight, so it matches AA's
        // split.
        Assert.Equal([0.25f, 0.75f], PokerHelper.StrategyPercentageBreakdown([bet, check], range));
    }

    [Theory]
    [InlineData("AsKsQs", FlopSuitedness.SSS)]
    [InlineData("2dAhKh", FlopSuitedness.SSX)]
    [InlineData("AhKd2h", FlopSuitedness.SXS)]
    [InlineData("AdKh2h", FlopSuitedness.XSS)]
    [InlineData("AhAd2h", FlopSuitedness.SXS)]
    [InlineData("As7s7h", FlopSuitedness.SSX)]
    [InlineData("AcKd2h", FlopSuitedness.XYZ)]
    public void FlopSuitedness_FollowsTheSortedCards(string flop, FlopSuitedness expected)
    {
        // Cards are sorted by rank before the pattern is read: 2dAhKh becomes Ah Kh 2d, which is
        // SSX, while AdKh2h stays XSS.
        Assert.Equal(expected, PokerHelper.GetFlopSuitedness(flop));
    }

    [Theory]
    [InlineData("As7s7hKh", "Ac7d7c", "Ac7d7cKd")]
    [InlineData("As7s7hKhQs", "Ac7d7c", "Ac7d7cKdQc")]
    [InlineData("AhKd2hQh5c", "AsKc2s", "AsKc2sQs5d")]
    [InlineData("AhKd2h", "AsKc2c", "")]
    public void SimilarBoard_MapsTurnAndRiverSuitsLikeTheFlop(string board, string flop, string expected)
    {
        // The board's first three cards must match the flop's ranks and suit pattern, and later
        // suits then map the same way. In As7s7hKh, s goes to c and h to d, giving Kd. A flop with
        // another suit pattern, as in the last row, gives an empty string.
        Assert.Equal(expected, PokerHelper.GetSimilarBoardFromList(board, ["2c3c4c", flop]));
    }

    [Fact]
    public void HoleCards_FollowTheSuitMappingOfTheBoard()
    {
        // h maps to s between AhKd2h and AsKc2s, so QhJh becomes QsJs.
        Assert.Equal("QsJs", PokerHelper.MatchHolecardsToIsoBoard("QhJh", "AhKd2h", "AsKc2s"));
    }

    [Fact]
    public void Flops_AreGeneratedOncePerPatternAndWeighted()
    {
        var unique = PokerHelper.GenerateUniqueFlops();

        // 22100 is the number of three-card sets from 52; the 1755 unique flops carry weights that
        // add back up to it.
        Assert.Equal(22100, PokerHelper.GenerateAllFlops().Count);
        Assert.Equal(1755, unique.Count);
        Assert.Equal(22100, unique.Values.Sum());
    }

    [Fact]
    public void FlopFilter_KeepsFlopsByRankRangeAndTexture()
    {
        var flops = new Dictionary<string, double> { ["AsKsQs"] = 1, ["AhKd2c"] = 1, ["7h7d2c"] = 1, ["9h8d2c"] = 1 };

        var rainbowAceHigh = FlopFilter.Filter(flops, "A", "", "", 13, 13, true, true, true, true, false, false);
        var paired = FlopFilter.Filter(flops, "", "", "", 13, 13, false, true, false, true, true, true);

        Assert.Equal(["AhKd2c"], rainbowAceHigh.Keys);
        Assert.Equal(["7h7d2c"], paired.Keys);
    }

    [Fact]
    public void FlopSearch_FindsByCardsOrByRanks()
    {
        var flops = new List<string> { "AdKd7c", "KhKd2c", "Kc7d2h" };

        // A full flop is matched whatever the card order or letter case.
        Assert.Equal(["AdKd7c"], FlopFilter.SearchFlops("7cAhKh", flops));
        Assert.Equal(["AdKd7c"], FlopFilter.SearchFlops("7CaHkH", flops));
        // Two ranks match flops holding both: only KhKd2c has two kings. A blank query returns
        // every flop.
        Assert.Equal(["KhKd2c"], FlopFilter.SearchFlops("kk", flops));
        Assert.Equal(flops, FlopFilter.SearchFlops(" ", flops));
    }

    [Fact]
    public void Positions_FollowTableSizeStraddleAndSeats()
    {
        Assert.Equal([AbsolutePosition.LJ, AbsolutePosition.HJ, AbsolutePosition.CO, AbsolutePosition.BTN, AbsolutePosition.SB, AbsolutePosition.BB],
            PokerHelper.GetAbsolutePositions(6));
        Assert.Equal([AbsolutePosition.SB, AbsolutePosition.BB], PokerHelper.GetAbsolutePositions(2));
        Assert.Equal(AbsolutePosition.LJ, PokerHelper.GetAbsolutePositions(6, StraddleType.Single).Last());
        // More than 10 seats throws.
        Assert.Throws<ArgumentException>(() => PokerHelper.GetAbsolutePositions(11));

        // With seats 1, 3, 5 and 8 and the button at 5, SB and BB follow the button and wrap round
        // to seat 1, and seat 3 is CO.
        var seats = PokerHelper.GetAbsolutePositionsForSeats([1, 3, 5, 8], 5);
        Assert.Equal(AbsolutePosition.BTN, seats[5]);
        Assert.Equal(AbsolutePosition.SB, seats[8]);
        Assert.Equal(AbsolutePosition.BB, seats[1]);
        Assert.Equal(AbsolutePosition.CO, seats[3]);

        Assert.Equal(RelativePosition.IP, PokerHelper.GetPlayerRelativePositionPostflop(AbsolutePosition.BTN, AbsolutePosition.BB));
        Assert.Equal(RelativePosition.OOP, PokerHelper.GetRelativePositionPreflop(AbsolutePosition.CO, AbsolutePosition.BTN));
    }

    [Fact]
    public void ClosestPreflopNodeId_MatchesSizesWithinTheThresholds()
    {
        // The candidates hold two ids with a size of 25 that differ in the next action, plus sizes
        // of 40 and 26.5.
        List<string> ids = ["r:0:b25:c", "r:0:b40:c", "r:0:b26.5:c", "r:0:b25:f"];

        // Matching ignores letter case.
        Assert.Equal("r:0:b25:c", PokerHelper.GetClosestMatchingPreflopNodeId("R:0:B25:C", ids));
        // 26 is close enough to 26.5 under the default thresholds, but 38 matches 40 only with
        // firstRaiseDiffThreshold set to 2.
        Assert.Equal("r:0:b26.5:c", PokerHelper.GetClosestMatchingPreflopNodeId("r:0:b26:c", ids));
        Assert.Equal("r:0:b40:c", PokerHelper.GetClosestMatchingPreflopNodeId("r:0:b38:c", ids, firstRaiseDiffThreshold: 2f));
        Assert.Null(PokerHelper.GetClosestMatchingPreflopNodeId("r:0:b38:c", ids));
        // An id with fewer actions than any candidate finds no match.
        Assert.Null(PokerHelper.GetClosestMatchingPreflopNodeId("r:0:b26", ids));
    }

    [Fact]
    public void EnumAliases_KeepTheOriginalNames()
    {
        // An alias shares its value with the shorter name that ToString prints.
        Assert.Equal("BB", AbsolutePosition.BigBlind.ToString());
        Assert.Equal(AbsolutePosition.UTG2, AbsolutePosition.WitOrFifthPosition);
        Assert.Equal("Off", StraddleType.None.ToString());
        Assert.Equal("Button", StraddleType.BlitzStraddle.ToString());
        Assert.Equal("IP", RelativePosition.Ip.ToString());
        Assert.Equal("Flop", Street.FLOP.ToString());
        Assert.True(ActionType.Deal < ActionType.Bet && ActionType.AllIn > ActionType.Raise);
    }
}

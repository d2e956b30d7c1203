/*
 * Exercises RangeDisplay, which turns the acting player's range and strategy from a GameState into
 * matrix weights, action labels, made-hand groups and filtered strategies. WithStrategy gives BTN
 * a three-option strategy on the shared flop. The tests then switch between strategy and range
 * modes, filter by made hand, rescale weights and map actions to colours. Labels depend on
 * UserConfig.Settings, so the class runs in the UserSettings collection, and a test that changes
 * the bet-size display type sets it back to PercentPot.
 */
using Belrirel.Ui.Core.Models;
using Belrirel.Ui.Core.User;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace Tests.UiCore;

[Collection(nameof(UserSettings))]
public class RangeDisplayTests
{
    /// <summary>
    /// Maps every hand in PokerHelper.HandOrder to the function's value. Groups folds such a combo
    /// map into hand-group weights.
    /// </summary>
    private static Dictionary<string, float> Combos(Func<string, float> value) => PokerHelper.HandOrder.ToDictionary(h => h, value);

    private static Dictionary<string, float> Groups(Dictionary<string, float> combos) =>
        PokerHelper.MapComboGroupFloatsToComboGroupNames(PokerHelper.ConvertComboRangeToComboGroupRange(combos.Values.ToList()));

    /// <summary>BTN bets 75% of the pot with aces and kings, 3 bb all-in with queens, and checks the rest.</summary>
    private static GameState WithStrategy()
    {
        var state = PokerTableModelTests.SixMaxFlop();
        // Any combo that holds a deuce gets weight 0, so combos such as 3c2c are out of the range.
        var range = Combos(h => h.Contains('2') ? 0f : 1f);
        // The is-pattern binds to h[0], so this selects pairs of aces or kings. Queens go all-in,
        // and every other combo checks.
        var bet = Combos(h => h[0] == h[2] && h[0] is 'A' or 'K' ? 1f : 0f);
        var allIn = Combos(h => h[0] == 'Q' && h[2] == 'Q' ? 1f : 0f);
        var check = Combos(h => 1 - bet[h] - allIn[h]);
        PlayerActionOption Option(ActionType type, float amount, Dictionary<string, float> frequencies, bool isAllin = false) => new()
        {
            PlayerAction = new PlayerAction(type, amount, 0.75f, isAllin),
            ComboFrequencies = frequencies,
            ComboGroupFrequencies = PokerHelper.MapComboGroupFloatsToComboGroupNames(PokerHelper.ConvertComboStrategyToComboGroups([frequencies.Values.ToList()], range.Values.ToList())[0]),
            ComboEvs = Combos(_ => 1f),
            ComboGroupEvs = Groups(Combos(_ => 1f)),
        };

        var btn = state.Players.Single(p => p.AbsolutePosition == AbsolutePosition.BTN);
        btn.ComboRange = range;
        btn.ComboGroupRange = Groups(range);
        // The 12-chip bet is 6 big blinds, and the all-in is BTN's full 195-chip stack.
        btn.Strategy = [Option(ActionType.Check, 0, check), Option(ActionType.Bet, 12, bet), Option(ActionType.Bet, 195, allIn, true)];
        return state;
    }

    [Fact]
    public void Update_ShowsTheActingPlayersRangeAndActionLabels()
    {
        // This is set before Update because the labels are built during Update.
        UserConfig.Settings.BetSizeDisplayType = BetSizeDisplayType.PercentPot;
        var display = new RangeDisplay();

        display.Update(WithStrategy());

        // Non-breaking spaces in the labels are replaced so that the comparison uses plain spaces.
        Assert.Equal(["Check", "Bet 75 %", "ALL-IN"], display.ActionLabels.Select(l => l.Replace("\u00a0", " ")));
        // With no action picked, the display shows the whole range in strategy mode: AsAd is 1 and
        // 3c2c is 0.
        Assert.Equal(MatrixDisplayType.Strategy, display.Mode);
        Assert.Equal(1f, display.DisplayComboRange!["AsAd"]);
        Assert.Equal(0f, display.DisplayComboRange["3c2c"]);
        Assert.Equal(3, display.FilteredStrategy!.Count);
        // KsKc makes a set of kings on the Kh 7h 2c board.
        Assert.Equal(MadeHandValue.Set, display.MadeHands.First(m => m.Value.Contains("KsKc")).Key);

        UserConfig.Settings.BetSizeDisplayType = BetSizeDisplayType.Size;
        display.Update(WithStrategy());
        // In Size mode the 12-chip bet is shown in big blinds: 12 / 2 = 6.
        Assert.Equal("Bet 6", display.ActionLabels[1]);
        UserConfig.Settings.BetSizeDisplayType = BetSizeDisplayType.PercentPot;
    }

    [Fact]
    public void PickingAnAction_ShowsTheRangeThatTakesIt()
    {
        var display = new RangeDisplay();
        display.Update(WithStrategy());

        // Index 1 is the bet made with aces and kings, so the matrix shows the range that takes
        // it: AsAd stays at 1 and JsJd drops to 0.
        display.SelectedStrategyIndex = 1;

        Assert.Equal(MatrixDisplayType.Range, display.Mode);
        Assert.Equal(1f, display.DisplayComboRange!["AsAd"]);
        Assert.Equal(0f, display.DisplayComboRange["JsJd"]);
        Assert.Equal(1f, display.DisplayComboGroupRange!["AA"], 4);

        // Switching back to strategy mode clears the picked action and restores the full range.
        display.Mode = MatrixDisplayType.Strategy;
        Assert.Equal(-1, display.SelectedStrategyIndex);
        Assert.Equal(1f, display.DisplayComboRange["JsJd"]);
    }

    [Fact]
    public void HandCategoryFilter_KeepsOnlyTheChosenHandsAndReweightsGroups()
    {
        var display = new RangeDisplay();
        display.Update(WithStrategy());

        // Adding to the collection re-filters at once, without another Update.
        display.SelectedMadeHandValues.Add(MadeHandValue.OverPair);

        // KsKd makes a set and JsJd is below the king, so neither is an overpair.
        Assert.Equal(1f, display.DisplayComboRange!["AsAd"]);
        Assert.Equal(0f, display.DisplayComboRange["KsKd"]);
        Assert.Equal(0f, display.DisplayComboRange["JsJd"]);
        // Only aces are overpairs: groups outside the filtered range average to nothing.
        Assert.Equal(1f, display.FilteredStrategy![1].ComboGroupFrequencies["AA"], 4);
        Assert.Equal(0f, display.FilteredStrategy[1].ComboGroupFrequencies["KK"], 4);
        Assert.Equal(1f, display.FilteredStrategy[1].ComboGroupEvs["AA"], 4);
        Assert.Equal(0f, display.FilteredStrategy[1].ComboGroupEvs["JJ"], 4);
    }

    [Fact]
    public void ZoomAndNormalize_RescaleTheWeights()
    {
        var display = new RangeDisplay();
        // AsAd has 0.5 and KsKd 0.25. Normalizing brings the top weight to 1 and KsKd to 0.5.
        display.UpdateRangeOnly(Combos(h => h == "AsAd" ? 0.5f : h == "KsKd" ? 0.25f : 0f));

        display.IsRangeWeightNormalized = true;
        Assert.Equal(1f, display.DisplayComboRange!["AsAd"]);
        Assert.Equal(0.5f, display.DisplayComboRange["KsKd"]);

        // Zooming then lifts KsKd's 0.5 to 1, while zero weights stay at 0.
        display.IsMatrixZoomed = true;
        Assert.Equal(1f, display.DisplayComboRange["KsKd"]);
        Assert.Equal(0f, display.DisplayComboRange["QsQd"]);

        // With both options on, an all-zero range still shows 0.
        display.UpdateRangeOnly(Combos(_ => 0f));
        Assert.Equal(0f, display.DisplayComboRange!["AsAd"]);
    }

    [Fact]
    public void UpdateRangeOnly_AfterPickingAnAction_ShowsTheRange()
    {
        var display = new RangeDisplay();
        display.Update(WithStrategy());
        display.SelectedStrategyIndex = 2;

        // Loading a range on its own drops the picked action and the filtered strategy.
        display.UpdateRangeOnly(Combos(h => h == "7s7d" ? 0.5f : 0f));

        Assert.Null(display.FilteredStrategy);
        Assert.Equal(-1, display.SelectedStrategyIndex);
        Assert.Equal(0.5f, display.DisplayComboRange!["7s7d"]);

        // An empty map leaves nothing to show, so DisplayComboRange becomes null.
        display.UpdateRangeOnly([]);
        Assert.Null(display.DisplayComboRange);
    }

    [Fact]
    public void StrategyColors_FollowTheActionsAndBetOrder()
    {
        var colors = UserConfig.Settings.Colors;
        // Two raises that are not all-in, 6 and 9, plus an all-in raise of 100.
        PlayerAction[] actions = [new(ActionType.Fold, 0, 0), new(ActionType.Call, 2, 0), new(ActionType.Raise, 6, 0), new(ActionType.Raise, 100, 0, true), new(ActionType.Raise, 9, 0)];

        // Fold and call get their own colours and the all-in gets the all-in colour. Of the two
        // raises, the smaller gets the first bet colour and the larger gets the third.
        Assert.Equal([colors.MatrixColorFold, colors.MatrixColorCheckCall, colors.MatrixColorBets1, colors.MatrixColorAllin, colors.MatrixColorBets3],
            RangeDisplay.GetStrategyColors(actions));
    }
}

/*
 * Drives PokerTableModel through seating, game-state updates in chips or in big blinds, the Cardle
 * update path and mucking, and checks its change notifications. SixMaxFlop builds one flop hand
 * with a 2-chip big blind, in which BB has bet 6 chips; RangeDisplayTests reuse it. Every test
 * that updates the model seats it with SetupTable first.
 */
using Belrirel.Core.Models.Cardle;
using Belrirel.Ui.Core.Models;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace Tests.UiCore;

public class PokerTableModelTests
{
    /// <summary>
    /// Gives every position of the table size a stack of 100, so no position shows as folded.
    /// </summary>
    private static Dictionary<AbsolutePosition, float> Stacks(int tableSize) =>
        PokerHelper.GetAbsolutePositions(tableSize).ToDictionary(p => p, _ => 100f);

    /// <summary>
    /// Seat 0 always holds the centre position, and seat numbers missing from the list stay empty.
    /// With CO in the centre of a 6-max table, the button takes the next occupied seat, 2.
    /// Heads-up, BB sits at seat 0 and the dealer at seat 5.
    /// </summary>
    [Theory]
    [InlineData(10, AbsolutePosition.BB, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 8)]
    [InlineData(6, AbsolutePosition.CO, new[] { 0, 2, 3, 5, 7, 8 }, 2)]
    [InlineData(2, AbsolutePosition.BB, new[] { 0, 5 }, 5)]
    public void SetupTable_SeatsEveryPositionAroundTheCentre(int tableSize, AbsolutePosition centre, int[] seats, int dealerSeat)
    {
        var table = new PokerTableModel();

        table.SetupTable(tableSize, Stacks(tableSize), centre);

        Assert.Equal(seats, table.Players.Where(p => p.AbsolutePosition != null).Select(p => p.SeatNumber));
        Assert.Equal(centre, table.Players[0].AbsolutePosition);
        Assert.True(table.Players[0].IsShowingCards);
        Assert.Equal(dealerSeat, table.Players.Single(p => p.IsDealer).SeatNumber);
        Assert.All(table.Players.Where(p => p.AbsolutePosition == null), p => Assert.Equal("EMPTY", p.Username));
    }

    [Fact]
    public void SetupTable_ShowsAPositionWithoutStackAsFolded()
    {
        var table = new PokerTableModel();
        var stacks = Stacks(6);
        // The names dictionary is built after LJ's stack is removed, so LJ has no stack and no
        // name, and it shows as "FOLDED".
        stacks.Remove(AbsolutePosition.LJ);

        table.SetupTable(6, stacks, AbsolutePosition.BTN, stacks.ToDictionary(s => s.Key, s => $"player {s.Key}"));

        var lj = table.Players.Single(p => p.AbsolutePosition == AbsolutePosition.LJ);
        Assert.True(lj.HasFolded);
        Assert.Equal("FOLDED", lj.Username);
        // BTN is the centre, so it sits at seat 0 and takes its name from the dictionary.
        Assert.Equal("player BTN", table.Players[0].Username);
    }

    /// <summary>
    /// Amounts are in chips with a 2-chip big blind. SB's empty card list is what the tests expect
    /// to be shown as a fold.
    /// </summary>
    internal static GameState SixMaxFlop() => new()
    {
        NodeId = "r:0:f:f:b5:c:f:c:Kh7h2c:b6",
        BbInChips = 2,
        MainPot = 16,
        TotalPot = 22,
        Board = ["Kh", "7h", "2c"],
        ActingPlayerPosition = AbsolutePosition.BTN,
        LastActingPlayer = AbsolutePosition.BB,
        LastAction = new PlayerAction(ActionType.Bet, 6, 0.375f),
        Players =
        [
            new GameStatePlayer { AbsolutePosition = AbsolutePosition.BB, Cards = ["Ah", "Kd"], ChipsOut = 6, ChipsInStack = 189 },
            new GameStatePlayer { AbsolutePosition = AbsolutePosition.BTN, Cards = ["Qs", "Qc"], ChipsOut = 0, ChipsInStack = 195, IsActingPlayer = true },
            new GameStatePlayer { AbsolutePosition = AbsolutePosition.SB, Cards = [], ChipsOut = 0, ChipsInStack = 199 },
        ],
    };

    [Fact]
    public void Update_ShowsPotsBoardChipsActionAndFolds()
    {
        var table = new PokerTableModel();
        table.SetupTable(6, Stacks(6), AbsolutePosition.BB);
        // These hole cards are set before the update so that the test can see the state's cards
        // replace them.
        table.Players[0].SetCards("2s2d");

        // true shows big blinds: MainPot 16 / 2 = 8, TotalPot 22 / 2 = 11, BB's 6 chips out become
        // 3, its 189 stack becomes 94.5, and its bet reads "Bet 3".
        table.Update(SixMaxFlop(), true);

        var bb = table.Players[0];
        var btn = table.Players.Single(p => p.AbsolutePosition == AbsolutePosition.BTN);
        var sb = table.Players.Single(p => p.AbsolutePosition == AbsolutePosition.SB);
        Assert.Equal(8, table.MainPot);
        Assert.Equal(11, table.TotalPot);
        Assert.Equal(["Kh", "7h", "2c"], table.Board);
        Assert.Equal(AbsolutePosition.BTN, table.ActivePlayerPosition);
        Assert.Equal(["Ah", "Kd"], bb.Cards);
        Assert.Equal(3, bb.ChipsOut);
        Assert.Equal(94.5f, bb.ChipStack);
        Assert.Equal("Bet 3", bb.ActionLabel);
        Assert.True(btn.IsActing);
        Assert.True(sb.HasFolded);
        Assert.Empty(sb.Cards);

        // false keeps chips, so the same bet reads "Bet 6" and the total pot stays at 22.
        table.Update(SixMaxFlop(), false);
        Assert.Equal("Bet 6", bb.ActionLabel);
        Assert.Equal(22, table.TotalPot);
    }

    [Fact]
    public void UpdateFromCardle_ConvertsToBigBlindsAndMarksTheActor()
    {
        var table = new PokerTableModel();
        table.SetupTable(6, Stacks(6), AbsolutePosition.BB);
        var flop = SixMaxFlop();
        var cardle = new CardleGameState
        {
            BbInChips = 2, MainPot = 16, TotalPot = 22, Board = flop.Board, ActingPlayerPosition = AbsolutePosition.BB,
            LastActingPlayer = AbsolutePosition.BTN, LastAction = new PlayerAction(ActionType.Check, 0, 0), Players = flop.Players,
        };

        // No flag is passed, yet the pot is still converted: 22 chips at 2 per big blind give 11.
        table.UpdateFromCardle(cardle);

        Assert.Equal(11, table.TotalPot);
        // BB is both the acting player and the centre, so seat 0 is the one marked.
        Assert.True(table.Players[0].IsActing);
        Assert.Equal("Check", table.Players.Single(p => p.AbsolutePosition == AbsolutePosition.BTN).ActionLabel);
        Assert.True(table.Players.Single(p => p.AbsolutePosition == AbsolutePosition.SB).HasFolded);

        table.MuckAllCards();
        Assert.All(table.Players, p => Assert.Empty(p.Cards));
    }

    [Fact]
    public void ChangedProperties_AreAnnounced()
    {
        var table = new PokerTableModel();
        var changed = new List<string?>();
        table.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        var player = table.Players[0];
        var playerChanged = new List<string?>();
        player.PropertyChanged += (_, e) => playerChanged.Add(e.PropertyName);

        // Setting TotalPot directly and calling SetCards each raise PropertyChanged with the
        // property's name.
        table.TotalPot = 5;
        player.SetCards("AsKs");

        Assert.Contains(nameof(PokerTableModel.TotalPot), changed);
        Assert.Contains(nameof(player.Cards), playerChanged);
    }
}

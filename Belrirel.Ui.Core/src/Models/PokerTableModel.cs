/*
 * Holds what a ten-seat poker table shows, meaning each seat's player state and the shared board,
 * and copies incoming game states into that view. The constructor creates the ten seat objects
 * once and lays out a default ten-handed table. SetupTable must run before Update or
 * UpdateFromCardle, because those find each seat by its AbsolutePosition. Each update first sets
 * _isConvertingBb, and ChipsToBb then reads it for every amount converted during that same call.
 */
using Belrirel.Core.Models.Cardle;
using Poker.Enums;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Poker;
using System.Linq;
using Poker.UniversalSolver;

namespace Belrirel.Ui.Core.Models;

/// <summary>
/// Represents a poker table, including the players and board.
/// </summary>
public class PokerTableModel : INotifyPropertyChanged
{
    /// <summary>
    /// Written at the start of each update and read by ChipsToBb. Update copies its argument here,
    /// while UpdateFromCardle always sets it to true.
    /// </summary>
    private bool _isConvertingBb;

    public ObservableCollection<PokerTablePlayer> Players { get; } = new();

    public ObservableCollection<string> Board { get; } = new();

    public PokerTableModel()
    {
        // Seats 0 to 9 are created only here. Nothing else in this class adds or removes seats, so
        // later code can index Players from 0 to 9.
        for (var i = 0; i < 10; i++)
        {
            Players.Add(new PokerTablePlayer(i));
        }
        var absolutePositions = PokerHelper.GetAbsolutePositions(10);
        Dictionary<AbsolutePosition, float> playerStacks = new();
        foreach (var position in absolutePositions)
        {
            playerStacks[position] = 100.0f;
        }

        // Gives the idle table a full ten-handed layout with seat 0 on the big blind and every
        // position holding 100.
        SetupTable(10, playerStacks, AbsolutePosition.BigBlind);

        foreach (var pokerTablePlayer in Players)
        {
            // Marks every seat as not dealt in after the layout, so the starting table shows no
            // hand in progress.
            pokerTablePlayer.WasDealtIn = false;
        }

    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The seat number of the player that is the dealer.
    /// </summary>
    public int DealerSeat { get; set; }

    /// <summary>
    /// Total pot.
    /// </summary>
    public float TotalPot { get; set; }

    /// <summary>
    /// The amount in the main pot.
    /// </summary>
    public float MainPot { get; set; }

    /// <summary>
    /// Whether the table should animate the cards being dealt to players and the board being revealed
    /// when the street changes.
    /// </summary>
    public bool ShouldAnimate { get; set; }

    /// <summary>
    /// The position of the player that is currently acting.
    /// </summary>
    public AbsolutePosition? ActivePlayerPosition { get; set; }

    #region Methods

    public void SetupTable(
        int tableSize, 
        Dictionary<AbsolutePosition, float> playerStacks, 
        AbsolutePosition centeredPosition,
        Dictionary<AbsolutePosition, string>? userNames = null)
    {
        // Seat 0 always holds the centered position. The switch picks which other seats are used,
        // for example six-handed uses seats 0, 2, 3, 5, 7 and 8. Any size outside 2 to 9 uses all
        // ten seats.
        var occupiedSeats = new List<int> { 0 };
        occupiedSeats.AddRange(
            tableSize switch
            {
                2 => [5],
                3 => [3, 7],
                4 => [3, 5, 7],
                5 => [2, 3, 7, 8],
                6 => [2, 3, 5, 7, 8],
                7 => [1, 2, 3, 5, 7, 8],
                8 => [2, 3, 4, 5, 6, 7, 8],
                9 => [1, 2, 3, 4, 5, 6, 7, 8],
                _ => [1, 2, 3, 4, 5, 6, 7, 8, 9]
            });
        // Heads-up, the small blind carries the dealer button.
        var dealerPosition = tableSize == 2 ? AbsolutePosition.SmallBlind : AbsolutePosition.Button;
        var absolutePositions = PokerHelper.GetAbsolutePositions(tableSize);
        absolutePositions.Sort((x, y) => x.CompareTo(y));
        var absolutePositionsProcessed = new List<AbsolutePosition>();

        // Rotates the sorted positions so they start at centeredPosition and wrap around. For
        // example, sorted [A, B, C, D] centered on C gives C, D, A, B. If centeredPosition is not
        // among them, IndexOf returns -1 and indexing throws.
        var centeredIndex = absolutePositions.IndexOf(centeredPosition);
        for (var i = 0; i < absolutePositions.Count; i++)
        {
            var absIndex = centeredIndex + i;
            if (absIndex >= absolutePositions.Count)
            {
                absIndex -= absolutePositions.Count;
            }
            
            absolutePositionsProcessed.Add(absolutePositions[absIndex]);
        }
        
        // Occupied seats take positions in ascending seat order, so seat 0 receives
        // centeredPosition. Dequeue throws if there are more occupied seats than positions.
        var absolutePositionsQueue = new Queue<AbsolutePosition>(absolutePositionsProcessed);
        for (var i = 0; i < 10; i++)
        {
            var isOccupied = occupiedSeats.Contains(i);
            if (!isOccupied)
            {
                // An empty seat loses its position, so the First lookups in the update methods
                // match only occupied seats.
                Players[i].HasFolded = true;
                Players[i].IsDealer = false;
                Players[i].IsShowingCards = false;
                Players[i].ChipStack = 0.0f;
                Players[i].Username = "EMPTY";
                Players[i].WasDealtIn = false;
                Players[i].IsActing = false;
                Players[i].ChipsOut = 0.0f;
                Players[i].Cards.Clear();
                Players[i].AbsolutePosition = null;
            }
            else
            {
                var position = absolutePositionsQueue.Dequeue();
                // Only seat 0 shows its cards face up.
                var isShowingCards = i == 0;
                var isDealer = position == dealerPosition;
                // A position with no entry in playerStacks is drawn as folded with an empty stack.
                var isFolded = !playerStacks.ContainsKey(position);
                Players[i].ActionLabel = null;
                Players[i].HasFolded = isFolded;
                Players[i].IsDealer = isDealer;
                Players[i].IsShowingCards = isShowingCards;
                Players[i].ChipStack = isFolded ? 0.0f : playerStacks[position];
                // When userNames is given, it needs a key for every position that has a stack, or
                // the indexer throws KeyNotFoundException.
                Players[i].Username = isFolded ? "FOLDED" : (userNames == null ? position.ToString() : userNames[position]);
                Players[i].WasDealtIn = isOccupied;
                Players[i].IsActing = false;
                Players[i].ChipsOut = 0.0f;
                Players[i].Cards.Clear();
                Players[i].AbsolutePosition = position;
            }
        }
        
        Board.Clear();
    }

    public void Update(GameState gameState, bool isConvertingChipsToBb)
    {
        _isConvertingBb = isConvertingChipsToBb;
        MainPot = ChipsToBb(gameState.MainPot, gameState.BbInChips);
        TotalPot = ChipsToBb(gameState.TotalPot, gameState.BbInChips);
        ActivePlayerPosition = gameState.ActingPlayerPosition;
        // Replaces the board only when its cards differ, so an unchanged board raises no
        // collection events.
        if (!Board.SequenceEqual(gameState.Board))
        {
            SetNewBoard(gameState.Board);
        }

        foreach (var gameStatePlayer in gameState.Players)
        {
            // First throws InvalidOperationException if no seat holds this position, which happens
            // when SetupTable laid out a different set of positions.
            var pokerTablePlayer = Players.First(p => p.AbsolutePosition == gameStatePlayer.AbsolutePosition);
            // A player with null or empty cards is shown as folded.
            if (gameStatePlayer.Cards == null || !gameStatePlayer.Cards.Any())
            {
                pokerTablePlayer.HasFolded = true;
                pokerTablePlayer.Cards.Clear();
            }
            else
            {
                pokerTablePlayer.HasFolded = false;
                pokerTablePlayer.SetCards(gameStatePlayer.Cards);
            }
            
            pokerTablePlayer.ChipsOut = ChipsToBb(gameStatePlayer.ChipsOut, gameState.BbInChips);
            pokerTablePlayer.ChipStack = ChipsToBb(gameStatePlayer.ChipsInStack, gameState.BbInChips);
            pokerTablePlayer.IsActing = gameStatePlayer.IsActingPlayer;
            // Only the seat that acted last gets a new label. Every other seat keeps its current
            // label.
            if (gameStatePlayer.AbsolutePosition == gameState.LastActingPlayer)
            {
                pokerTablePlayer.ActionLabel = isConvertingChipsToBb ? gameState.LastAction?.ToString(gameState.BbInChips) : gameState.LastAction?.ToString();
            }
        }
    }

    public void UpdateFromCardle(CardleGameState gameState)
    {
        // Always shows amounts in big blinds. IsActing is worked out below by comparing each
        // player with ActingPlayerPosition.
        _isConvertingBb = true;
        MainPot = ChipsToBb(gameState.MainPot, gameState.BbInChips);
        TotalPot = ChipsToBb(gameState.TotalPot, gameState.BbInChips);
        ActivePlayerPosition = gameState.ActingPlayerPosition;

        if (!Board.SequenceEqual(gameState.Board))
        {
            SetNewBoard(gameState.Board);
        }

        foreach (var player in gameState.Players)
        {
            var pokerTablePlayer = Players.First(p => p.AbsolutePosition == player.AbsolutePosition);
            // Unlike Update, this reads Cards without a null check, so each Cardle player's Cards
            // must be non-null.
            if (!player.Cards.Any())
            {
                pokerTablePlayer.HasFolded = true;
                pokerTablePlayer.Cards.Clear();
            }
            else
            {
                pokerTablePlayer.HasFolded = false;
                pokerTablePlayer.SetCards(player.Cards);
            }

            pokerTablePlayer.ChipsOut = ChipsToBb(player.ChipsOut, gameState.BbInChips);
            pokerTablePlayer.ChipStack = ChipsToBb(player.ChipsInStack, gameState.BbInChips);
            pokerTablePlayer.IsActing = player.AbsolutePosition == gameState.ActingPlayerPosition;
            if (player.AbsolutePosition == gameState.LastActingPlayer)
            {
                pokerTablePlayer.ActionLabel = _isConvertingBb ? gameState.LastAction?.ToString(gameState.BbInChips) : gameState.LastAction?.ToString();
            }
        }
    }

    /// <summary>
    /// With conversion on, 250 chips at a bb of 50 gives 5. Nothing checks bb, so a bb of 0 gives
    /// infinity, or NaN when chips is also 0.
    /// </summary>
    private float ChipsToBb(float chips, float bb)
    {
        if (!_isConvertingBb)
        {
            return chips;
        }
        
        return chips / bb;
    }

    /// <summary>
    /// Refills the same Board instance instead of replacing it, so bindings to Board stay attached.
    /// </summary>
    public void SetNewBoard(IList<string> board)
    {
        Board.Clear();
        foreach (var card in board)
        {
            Board.Add(card);
        }
    }

    /// <summary>
    /// Only seats currently holding cards are turned face up. Seats with no cards keep their
    /// current IsShowingCards value.
    /// </summary>
    public void ShowAllCards()
    {
        foreach (var player in Players)
        {
            if (player.Cards.Any())
            {
                player.IsShowingCards = true;
            }
        }
    }

    /// <summary>
    /// Clears each seat's current Cards collection but leaves IsShowingCards and HasFolded as they
    /// were.
    /// </summary>
    public void MuckAllCards()
    {
        foreach (var player in Players)
        {
            player.Cards.Clear();
        }
    }
    #endregion
}

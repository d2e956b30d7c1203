using Poker;
using Poker.Enums;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Belrirel.Ui.Core.Models;

/// <summary>
/// Represents a player in a poker game.
/// </summary>
public class PokerTablePlayer : INotifyPropertyChanged
{
    /// <summary>
    /// Cards starts empty so Clear and Any work before any SetCards call.
    /// </summary>
    public PokerTablePlayer(int seatNumber)
    {
        SeatNumber = seatNumber;
        Cards = new ObservableCollection<string>();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    #region Properties
    
    /// <summary>
    /// The seat number of the player.
    /// </summary>
    public int SeatNumber { get; }
    
    /// <summary>
    /// The name of the player.
    /// </summary>
    public string? Username { get; set; }

    /// <summary>
    /// The relative position of the player.
    /// </summary>
    public RelativePosition RelativePosition { get; set; }

    /// <summary>
    /// The absolute position of the player.
    /// </summary>
    public AbsolutePosition? AbsolutePosition { get; set; }

    /// <summary>
    /// The cards of the player.
    /// </summary>
    public ObservableCollection<string> Cards { get; set; }

    /// <summary>
    /// The amount of chips the player has in their stack.
    /// </summary>
    public float ChipStack { get; set; }

    /// <summary>
    /// The amount of chips the player has put out in the current street.
    /// </summary>
    public float ChipsOut { get; set; }

    /// <summary>
    /// Label to display below the player's seat with their last action.
    /// </summary>
    [DoNotCheckEquality]
    public string? ActionLabel
    {
        get => _actionLabel;
        set
        {
            // Clearing a label that is already empty changes nothing.
            if (_actionLabel == null && string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            // Empty or whitespace-only text is stored as null, so no label is shown.
            if (string.IsNullOrWhiteSpace(value))
            {
                _actionLabel = null;
                return;
            }

            if (value == _actionLabel)
            {
                _actionLabel = " " + value + " ";
                return;
            }

            _actionLabel = value;
        }
    }
    private string? _actionLabel;

    /// <summary>
    /// Whether the player was dealt in the current hand.
    /// </summary>
    public bool WasDealtIn { get; set; }

    /// <summary>
    /// Whether the player has folded.
    /// </summary>
    public bool HasFolded { get; set; }

    /// <summary>
    /// Whether the player's cards should be shown.
    /// </summary>
    public bool IsShowingCards { get; set; }

    /// <summary>
    /// Whether the player is the one currently acting.
    /// </summary>
    public bool IsActing { get; set; }

    /// <summary>
    /// Whether the player is the dealer.
    /// </summary>
    public bool IsDealer { get; set; }

    #endregion

    #region Methods
    
    /// <summary>
    /// Sets the card of the player, as a two character string list.
    /// </summary>
    public void SetCards(IList<string> cards)
    {
        // Copies the cards, so later changes to the caller's list do not reach this player.
        // Replaces the Cards instance instead of refilling it. Bindings must follow the Cards
        // property, because a reference to the old collection keeps the old cards.
        Cards = new ObservableCollection<string>(cards);
    }

    /// <summary>
    /// Sets the card of the player, passing in a string with two character pairs.
    /// </summary>
    public void SetCards(string cards)
    {
        SetCards(PokerHelper.GetCardsFromString(cards));
    }

    #endregion
}

/*
 * A poker table user control that exposes its seats, board cards, pot sizes, acting seat,
 * card-loading flag, card-click command and a range overlay as bindable Avalonia properties.
 * Setting ActingPlayerPosition runs a coerce callback that sets IsActing on each player in the
 * current Players collection, so Players has to be set first for those flags to reach the right
 * objects. In design mode the constructor fills a sample table before InitializeComponent loads
 * the markup, and a click handler hides the range overlay.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Media;
using Belrirel.Ui.Core.Models;
using Poker;
using Poker.Enums;

namespace Belrirel.Ui.Core.AvaloniaControls;

public partial class PokerTable : UserControl
{
    #region Dependency Properties

    /// <summary>
    /// The default list lives in the property metadata, so every table that never sets Players
    /// reads that same instance.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<PokerTablePlayer>> PlayersProperty =
        AvaloniaProperty.Register<PokerTable, IEnumerable<PokerTablePlayer>>(nameof(Players),
        new List<PokerTablePlayer>());

    public static readonly StyledProperty<IEnumerable<string>> BoardProperty =
        AvaloniaProperty.Register<PokerTable, IEnumerable<string>>(nameof(Board),
        Array.Empty<string>());

    public static readonly StyledProperty<float> TotalPotProperty =
        AvaloniaProperty.Register<PokerTable, float>(nameof(TotalPot), 0);

    public static readonly StyledProperty<float> MainPotProperty =
        AvaloniaProperty.Register<PokerTable, float>(nameof(MainPot), 0);

    /// <summary>
    /// Each time a value is set, the coerce callback marks only the players whose AbsolutePosition
    /// equals it as acting and clears the rest. For example, with BB, the BB seat gets IsActing
    /// true and every other seat false. Replacing Players later does not rerun this, so the new
    /// players keep whatever flags they already had.
    /// </summary>
    public static readonly StyledProperty<AbsolutePosition?> ActingPlayerPositionProperty =
        AvaloniaProperty.Register<PokerTable, AbsolutePosition?>(nameof(ActingPlayerPosition),
        coerce: (o, v) =>
        {
            // If the owner is not a PokerTable, there are no players to update, so the value
            // passes through unchanged.
            if (o is not PokerTable table)
                return v;
            foreach (var player in table.Players)
                player.IsActing = player.AbsolutePosition == v;
            return v;
        });

    public static readonly StyledProperty<bool> IsLoadingCardsProperty =
        AvaloniaProperty.Register<PokerTable, bool>(nameof(IsLoadingCards));

    /// <summary>
    /// A direct property backed by _cardsClickedCommand rather than the styled value store, so the
    /// getter and setter below read and write that field.
    /// </summary>
    public static readonly DirectProperty<PokerTable, ICommand?> CardsClickedCommandProperty =
        AvaloniaProperty.RegisterDirect<PokerTable, ICommand?>(nameof(CardsClickedCommand),
        o => o.CardsClickedCommand, (o, v) => o.CardsClickedCommand = v);

    ICommand? _cardsClickedCommand;

    public static readonly StyledProperty<int> CardsClickedCommandParameterProperty =
        AvaloniaProperty.Register<PokerTable, int>(nameof(CardsClickedCommandParameter));

    public IEnumerable<PokerTablePlayer> Players { get => GetValue(PlayersProperty); set => SetValue(PlayersProperty, value); }
    public IEnumerable<string> Board { get => GetValue(BoardProperty); set => SetValue(BoardProperty, value); }
    public float TotalPot { get => GetValue(TotalPotProperty); set => SetValue(TotalPotProperty, value); }
    public float MainPot { get => GetValue(MainPotProperty); set => SetValue(MainPotProperty, value); }

    public AbsolutePosition? ActingPlayerPosition
    {
        get => GetValue(ActingPlayerPositionProperty);
        set => SetValue(ActingPlayerPositionProperty, value);
    }

    public bool IsLoadingCards { get => GetValue(IsLoadingCardsProperty); set => SetValue(IsLoadingCardsProperty, value); }
    /// <summary>
    /// SetAndRaise raises a change notification only when the new command differs from the stored
    /// one.
    /// </summary>
    public ICommand? CardsClickedCommand { get => _cardsClickedCommand; set => SetAndRaise(CardsClickedCommandProperty, ref _cardsClickedCommand, value); }
    public int CardsClickedCommandParameter { get => GetValue(CardsClickedCommandParameterProperty); set => SetValue(CardsClickedCommandParameterProperty, value); }

    public static readonly StyledProperty<Dictionary<string, float>?> PlayerRangeProperty =
        AvaloniaProperty.Register<PokerTable, Dictionary<string, float>?>(nameof(PlayerRange));

    public static readonly StyledProperty<bool> IsShowingPlayerRangeProperty =
        AvaloniaProperty.Register<PokerTable, bool>(nameof(IsShowingPlayerRange));

    public Dictionary<string, float>? PlayerRange { get => GetValue(PlayerRangeProperty); set => SetValue(PlayerRangeProperty, value); }
    public bool IsShowingPlayerRange { get => GetValue(IsShowingPlayerRangeProperty); set => SetValue(IsShowingPlayerRangeProperty, value); }

    #endregion

    public PokerTable()
    {
        if (Design.IsDesignMode)
        {
            Players = [];

            var players = new List<PokerTablePlayer>();
            // The loop runs to positions.Count, so the sample seat count follows whatever the
            // helper returns for ten seats with no straddle.
            var positions = PokerHelper.GetAbsolutePositions(10, StraddleType.None);
            for (int i = 0; i < positions.Count; i++)
            {
                players.Add(new PokerTablePlayer(i)
                {
                    Username = $"Seat {i}",
                    AbsolutePosition = positions[i],
                    Cards = ["As", "Kd"],
                    ChipsOut = 20,
                    ChipStack = 100,
                    IsDealer = true,
                    HasFolded = false,
                    IsShowingCards = true,
                    WasDealtIn = true
                });
            }
            // Players is assigned before ActingPlayerPosition, so the coerce callback finds the
            // sample seats and marks the BB seat as acting.
            Players = players;
            Board = ["2c", "3c", "4c", "5c", "6c"];
            TotalPot = 100;
            MainPot = 50;
            ActingPlayerPosition = AbsolutePosition.BB;
        }
        // This runs after the sample data is set, so the markup loads with the sample values
        // already in place.
        InitializeComponent();
    }

    protected void CloseRange_OnClick(object? sender, RoutedEventArgs e)
    {
        // Clearing this flag is the only change the close button makes, and PlayerRange is left as
        // it was.
        IsShowingPlayerRange = false;
    }
}

/*
 * Lets the user pick board cards from a full deck, shown as CardObject items whose IsEnabled and
 * IsSelected flags the control toggles. Clicks and random draws both go through CardSelected. It
 * collects picks in _newSelectedCards until Mode's target count is reached: three for Flop, one
 * for TurnOrRiver. The picks are then handed to SelectionFinishedCommand and every card is reset.
 * Setting UsedCards disables the listed cards and drops pending picks, and ClearSelection drops
 * picks and re-enables all cards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using DynamicData.Binding;
using Poker;

namespace Belrirel.Ui.Core.AvaloniaControls;

public partial class BoardSelector : UserControl
{
    public static readonly StyledProperty<IEnumerable<CardObject>> CardsProperty =
        AvaloniaProperty.Register<BoardSelector, IEnumerable<CardObject>>(nameof(Cards), []);

    public static readonly StyledProperty<ObservableCollection<string>> UsedCardsProperty =
        AvaloniaProperty.Register<BoardSelector, ObservableCollection<string>>(nameof(UsedCards),
            new ObservableCollectionExtended<string>());

    public static readonly StyledProperty<BoardSelectorMode> ModeProperty =
        AvaloniaProperty.Register<BoardSelector, BoardSelectorMode>(nameof(Mode), BoardSelectorMode.Flop);

    public static readonly DirectProperty<BoardSelector, ICommand?> SelectionFinishedCommandProperty =
        AvaloniaProperty.RegisterDirect<BoardSelector, ICommand?>(nameof(SelectionFinishedCommand),
            owner => owner.SelectionFinishedCommand, (owner, v) => owner.SelectionFinishedCommand = v);

    /// <summary>
    /// Picks made since the last completed or cleared selection; its count is what CardSelected
    /// compares against the Mode target.
    /// </summary>
    private readonly List<string> _newSelectedCards = [];
    private ICommand? _selectionFinishedCommand;

    static BoardSelector()
    {
        // Registered once for the type; the handler updates the selector whose UsedCards changed.
        UsedCardsProperty.Changed.AddClassHandler<BoardSelector>(UpdateUsedCards);
    }

    public BoardSelector()
    {
        InitializeComponent();

        // Each deck string becomes an enabled, unselected CardObject, ordered by the string's
        // second character.
        Cards = PokerHelper.GetNewDeck().OrderBy(c => c[1]).Select(c => new CardObject(c, true, false)).ToList();
    }

    public IEnumerable<CardObject> Cards
    {
        get => GetValue(CardsProperty);
        set => SetValue(CardsProperty, value);
    }

    public ObservableCollection<string> UsedCards
    {
        get => GetValue(UsedCardsProperty);
        set => SetValue(UsedCardsProperty, value);
    }

    public BoardSelectorMode Mode
    {
        get => GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    public ICommand? SelectionFinishedCommand
    {
        get => _selectionFinishedCommand;
        set => SetAndRaise(SelectionFinishedCommandProperty, ref _selectionFinishedCommand, value);
    }

    private static void UpdateUsedCards(BoardSelector selector, AvaloniaPropertyChangedEventArgs e)
    {
        // The handler runs when the property is assigned, not when items are added to the same
        // collection; a null new value leaves the cards as they were.
        if (e.NewValue is not IEnumerable<string> usedCards)
        {
            return;
        }

        selector._newSelectedCards.Clear();

        // Materialising once avoids re-enumerating the sequence for every card's Contains check.
        var usedCardArray = usedCards as string[] ?? usedCards.ToArray();

        foreach (var card in selector.Cards)
        {
            card.IsEnabled = !usedCardArray.Contains(card.Card);
            card.IsSelected = false;
        }
    }

    [RelayCommand]
    private void ChooseRandom()
    {
        // Only enabled cards not already picked are candidates, so a random draw never toggles off
        // an existing pick.
        CardObject[] cards = Cards.Where(c => !c.IsSelected && c.IsEnabled).ToArray();
        Random.Shared.Shuffle(cards);

        if (Mode == BoardSelectorMode.Flop)
        {
            // Only the cards still missing from the flop are drawn, after any picked by hand.
            foreach (var card in cards.Take(3 - _newSelectedCards.Count))
            {
                // Going through the command reuses CardSelected, so the draw that completes three
                // picks fires SelectionFinishedCommand; for example, with one manual pick, two
                // cards are drawn.
                CardSelectedCommand.Execute(card.Card);
            }
        }
        else
        {
            CardSelectedCommand.Execute(cards.First().Card);
        }
    }

    [RelayCommand]
    private void CardSelected(string cardStr)
    {
        CardObject card = Cards.First(c => c.Card == cardStr);

        // A card already picked is toggled off and nothing else happens.
        if (_newSelectedCards.Remove(cardStr))
        {
            card.IsSelected = false;
            return;
        }
        else
        {
            // Once the target count is held, further picks are ignored.
            if ((Mode == BoardSelectorMode.Flop && _newSelectedCards.Count == 3) ||
                (Mode == BoardSelectorMode.TurnOrRiver && _newSelectedCards.Count == 1))
            {
                return;
            }

            _newSelectedCards.Add(cardStr);
            card.IsSelected = true;
        }

        if ((Mode == BoardSelectorMode.Flop && _newSelectedCards.Count == 3) ||
            (Mode == BoardSelectorMode.TurnOrRiver && _newSelectedCards.Count == 1))
        {
            // A copy is passed because the list is cleared on the next line.
            SelectionFinishedCommand?.Execute(_newSelectedCards.ToList());
            _newSelectedCards.Clear();
            // This also re-enables cards that UsedCards had disabled.
            foreach (var c in Cards)
            {
                c.IsEnabled = true;
                c.IsSelected = false;
            }
        }
    }

    [RelayCommand]
    private void ClearSelection()
    {
        _newSelectedCards.Clear();
        foreach (var c in Cards)
        {
            c.IsEnabled = true;
            c.IsSelected = false;
        }
    }
}

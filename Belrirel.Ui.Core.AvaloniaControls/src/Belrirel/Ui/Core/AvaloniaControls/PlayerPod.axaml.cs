/*
 * Exposes a player's seat (name, stack, action, and the dealer, acting, showing and dealt-in
 * flags) as Avalonia properties that the paired markup can bind to. The Cards collection is the
 * one input with logic behind it. Its coerce callback subscribes to whichever collection is
 * assigned and splits it into Card1, Card2 and HasFolded. Later changes to that same collection
 * rerun the split through OnCardsChanged. A click command and an integer parameter are held as
 * further bindable properties.
 */
using Avalonia;
using Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Belrirel.Ui.Core.AvaloniaControls;

public partial class PlayerPod : UserControl
{
    #region BEGIN MEMBER DECLARATION
    /// <summary>
    /// Backing field for CardsClickedCommand, written only through SetAndRaise so bindings are
    /// notified of changes.
    /// </summary>
    private ICommand _cardsClickedCommand;

    public static readonly StyledProperty<string> UsernameProperty = AvaloniaProperty.Register<PlayerPod, string>(nameof(Username), string.Empty);
    public static readonly StyledProperty<string> StackProperty = AvaloniaProperty.Register<PlayerPod, string>(nameof(Stack), string.Empty);
    public static readonly StyledProperty<string> ActionProperty = AvaloniaProperty.Register<PlayerPod, string>(nameof(Action), string.Empty);
    public static readonly StyledProperty<bool> IsDealerProperty = AvaloniaProperty.Register<PlayerPod, bool>(nameof(IsDealer));
    public static readonly StyledProperty<bool> IsActingProperty = AvaloniaProperty.Register<PlayerPod, bool>(nameof(IsActing));
    public static readonly StyledProperty<bool> IsShowingCardsProperty = AvaloniaProperty.Register<PlayerPod, bool>(nameof(IsShowingCards));
    public static readonly StyledProperty<bool> WasDealtInProperty = AvaloniaProperty.Register<PlayerPod, bool>(nameof(WasDealtIn));
    /// <summary>
    /// The work is done in coercion, so the split into Card1, Card2 and HasFolded runs on each
    /// assignment before the value is stored.
    /// </summary>
    public static readonly StyledProperty<ObservableCollection<string>> CardsProperty = AvaloniaProperty.Register<PlayerPod, ObservableCollection<string>>(nameof(Cards), 
        coerce: UpdateCards
        );
    public static readonly StyledProperty<string> Card1Property = AvaloniaProperty.Register<PlayerPod, string>(nameof(Card1), string.Empty);
    public static readonly StyledProperty<string> Card2Property = AvaloniaProperty.Register<PlayerPod, string>(nameof(Card2), string.Empty);
    /// <summary>
    /// Defaults to true, so a pod reads as folded until a non-empty Cards arrives; a null Cards
    /// leaves it as it was.
    /// </summary>
    public static readonly StyledProperty<bool> HasFoldedProperty = AvaloniaProperty.Register<PlayerPod, bool>(nameof(HasFolded), true);

    /// <summary>
    /// A direct property, so its value lives in _cardsClickedCommand and is read and written
    /// through the CLR property rather than the styled value store.
    /// </summary>
    public static readonly DirectProperty<PlayerPod, ICommand> CardsClickedCommandProperty =
        AvaloniaProperty.RegisterDirect<PlayerPod, ICommand>("CardsClickedCommand", o => o.CardsClickedCommand, (o, v) => o.CardsClickedCommand = v);

    public static readonly StyledProperty<int> CardsClickedCommandParameterProperty = AvaloniaProperty.Register<PlayerPod, int>(nameof(CardsClickedCommandParameter));
    #endregion END MEMBER DECLARATION

    public PlayerPod()
    {
        // Loads the markup paired with this class.
        InitializeComponent();
    }

    #region BEGIN PROPERTY DECLARATION
    public string Username
    {
        get { return GetValue(UsernameProperty); }
        set { SetValue(UsernameProperty, value); }
    }
    public string Stack
    {
        get { return GetValue(StackProperty); }
        set { SetValue(StackProperty, value); }
    }
    public string Action
    {
        get { return GetValue(ActionProperty); }
        set { SetValue(ActionProperty, value); }
    }
    public bool IsDealer
    {
        get { return GetValue(IsDealerProperty); }
        set { SetValue(IsDealerProperty, value); }
    }
    public bool IsActing
    {
        get { return GetValue(IsActingProperty); }
        set { SetValue(IsActingProperty, value); }
    }
    public bool IsShowingCards
    {
        get { return GetValue(IsShowingCardsProperty); }
        set { SetValue(IsShowingCardsProperty, value); }
    }
    public bool WasDealtIn
    {
        get { return GetValue(WasDealtInProperty); }
        set { SetValue(WasDealtInProperty, value); }
    }
    public ObservableCollection<string> Cards
    {
        get { return GetValue(CardsProperty); }
        set { SetValue(CardsProperty, value); }
    }
    /// <summary>
    /// Runs when Cards is assigned and when the assigned collection changes, so emptying it, as
    /// the table model does for a folded seat, blanks the cards too.
    /// </summary>
    static ObservableCollection<string> UpdateCards(AvaloniaObject @object, ObservableCollection<string> collection)
    {
        // The callback is static and receives the base AvaloniaObject; anything that is not a
        // PlayerPod passes through unchanged.
        if (@object as PlayerPod is not { } playerPod) return collection;
        // Subscribes again only when the reference changes, since OnCardsChanged calls back here
        // with the same collection and a second subscription would run the handler twice per
        // change. Detaching the old collection stops a replaced one from still rewriting this
        // pod's cards.
        if (!ReferenceEquals(playerPod._observedCards, collection))
        {
            if (playerPod._observedCards != null) playerPod._observedCards.CollectionChanged -= playerPod.OnCardsChanged;
            playerPod._observedCards = collection;
            if (collection is not null) collection.CollectionChanged += playerPod.OnCardsChanged;
        }
        // Clearing first is what leaves both cards null, rather than empty strings, on the null
        // path below, keeping unknown cards apart from no cards.
        playerPod.Card1 = null;
        playerPod.Card2 = null;
        // No collection yet means the cards are not known, so both stay blank.
        if (collection is null) return collection;
        // An empty collection means the seat holds no cards: both cards become empty strings and
        // HasFolded becomes true.
        if (collection.Count == 0)
        {
            playerPod.Card1 = "";
            playerPod.Card2 = "";
            playerPod.HasFolded = true;
            return collection;
        }
        // A non-empty collection is read as two cards at indexes 0 and 1, and any further items
        // are not shown; for example ["Ah","Kd"] gives Card1 "Ah", Card2 "Kd" and HasFolded false.
        playerPod.HasFolded = false;
        playerPod.Card1 = collection[0];
        playerPod.Card2 = collection[1];
        return collection;
    }

    /// <summary>
    /// The collection currently subscribed to, kept so it can be detached when Cards is replaced.
    /// </summary>
    private ObservableCollection<string>? _observedCards;

    // A collection being refilled passes through one card; it is shown once both are in.
    private void OnCardsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // For example, a Clear followed by two Adds gives counts 0, 1 and 2: the 0 blanks the pod
        // and marks it folded, the 1 is skipped, and the 2 shows both cards. The returned value is
        // discarded because Cards itself has not changed.
        if (_observedCards!.Count != 1) UpdateCards(this, _observedCards);
    }

    public string Card1
    {
        get { return GetValue(Card1Property); }
        set { SetValue(Card1Property, value); }
    }
    public string Card2
    {
        get { return GetValue(Card2Property); }
        set { SetValue(Card2Property, value); }
    }
    public bool HasFolded
    {
        get { return GetValue(HasFoldedProperty); }
        set { SetValue(HasFoldedProperty, value); }
    }
    public ICommand CardsClickedCommand
    {
        get => _cardsClickedCommand;
        // SetAndRaise stores the value and raises the change notification only when the new
        // command differs from the stored one.
        set => SetAndRaise(CardsClickedCommandProperty, ref _cardsClickedCommand, value);
    }

    /// <summary>
    /// A plain styled int defaulting to 0, held alongside the command as its parameter.
    /// </summary>
    public int CardsClickedCommandParameter
    {
        get { return GetValue(CardsClickedCommandParameterProperty); }
        set { SetValue(CardsClickedCommandParameterProperty, value); }
    }
    #endregion END PROPERTY DECLARATION
}

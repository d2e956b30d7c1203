/*
 * Headless UI tests that place each library control in a shown window, force a layout pass, and
 * then check its bound properties and the controls found in its visual tree. Show is the common
 * entry point: it wraps the control in a 1200×900 window and returns the control itself, so a test
 * can query template parts straight away. SixMaxModel builds a fresh six-seat table with a flop
 * for each table test, so no test sees another's changes. The converter test is a plain fact and
 * needs no window.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.VisualTree;
using Belrirel.Ui.Core.AvaloniaControls;
using Belrirel.Ui.Core.AvaloniaControls.HandSelector;
using Belrirel.Ui.Core.Models;
using CommunityToolkit.Mvvm.Input;
using Poker;
using Poker.Enums;
using RangeSlider.Avalonia.Controls;

namespace Tests.AvaloniaControls;

public class ControlTests
{
    /// <summary>
    /// UpdateLayout after Show runs measure and arrange at once, so templated parts such as pods,
    /// cards and presenters are already in the visual tree when the caller searches it.
    /// </summary>
    private static T Show<T>(T control) where T : Control
    {
        var window = new Window { Content = control, Width = 1200, Height = 900 };
        window.Show();
        window.UpdateLayout();
        return control;
    }

    /// <summary>
    /// Every seat starts with a stack of 100. The hole cards set on Players[0] are the ones the
    /// fold test expects to read back from the BB pod.
    /// </summary>
    private static PokerTableModel SixMaxModel()
    {
        var model = new PokerTableModel();
        model.SetupTable(6, PokerHelper.GetAbsolutePositions(6).ToDictionary(p => p, _ => 100f), AbsolutePosition.BB);
        model.Players[0].SetCards("AsKd");
        model.SetNewBoard(["Kh", "7h", "2c"]);
        model.ActivePlayerPosition = AbsolutePosition.BB;
        return model;
    }

    [AvaloniaFact]
    public void PortraitTable_ShowsTheSameModel()
    {
        var model = SixMaxModel();
        var table = Show(new PokerTablePortrait
        {
            Players = model.Players, Board = model.Board, TotalPot = 12.5f, ActingPlayerPosition = model.ActivePlayerPosition,
            PlayerRange = new Dictionary<string, float> { ["AA"] = 1f }, IsShowingPlayerRange = true,
        });

        // Only pods dealt into the hand are counted, so the expected 6 matches the table size.
        var pods = table.GetVisualDescendants().OfType<PlayerPod>().Where(p => p.WasDealtIn).ToList();
        var matrix = table.GetVisualDescendants().OfType<ComboGroupMatrix>().Single();

        Assert.True(table.Resources.ContainsKey("Row1Scale"));
        Assert.Equal(6, pods.Count);
        Assert.True(pods.Single(p => p.Username == "BB").IsActing);
        Assert.Contains(table.GetVisualDescendants().OfType<Image>(), i => i.Source != null);
        Assert.Equal(1f, matrix.Cells.Single(c => c.ComboGroup == "AA").Weight);
        // The 169 cells are the 13 pairs plus 78 suited and 78 offsuit groups; only AA was given a
        // weight, at 1.
        Assert.Equal(169, matrix.Cells.Count);
        Assert.Contains(table.GetVisualDescendants().OfType<PokerCard>(), c => c.Card == "Kh" && c.IsEffectivelyVisible);
        Assert.DoesNotContain(table.GetVisualDescendants().OfType<SpinningCard>(), s => s.IsEffectivelyVisible);
    }

    [AvaloniaFact]
    public void FoldedSeat_LosesItsCardsWhenTheModelEmptiesThem()
    {
        var model = SixMaxModel();
        var table = Show(new PokerTable { Players = model.Players, Board = model.Board });
        var hero = table.GetVisualDescendants().OfType<PlayerPod>().Single(p => p.Username == "BB");
        Assert.Equal("As", hero.Card1);

        // The pod is the same instance afterwards, so the checks show that it follows the model's
        // change without being rebuilt.
        model.MuckAllCards();

        Assert.True(hero.HasFolded);
        Assert.Equal("", hero.Card1);

        // Emptied cards give an empty string, while a null Cards collection gives a null card, so
        // both empty states are covered.
        hero.Cards = null!;
        Assert.Null(hero.Card1);
    }

    [AvaloniaFact]
    public void BoardSelector_HandsOnAFlopPickedByClicksOrAtRandom()
    {
        var flops = new List<List<string>>();
        // Each finished selection is appended to flops, so flops[0] to flops[3] record the four
        // selections in order.
        var selector = Show(new BoardSelector { SelectionFinishedCommand = new RelayCommand<List<string>>(cards => flops.Add(cards!)) });

        selector.CardSelectedCommand.Execute("Ah");
        // Clicking Ah a second time deselects it, which is why the first flop is Kd 7c 2s and not
        // Ah Kd 7c.
        selector.CardSelectedCommand.Execute("Ah");
        selector.CardSelectedCommand.Execute("Kd");
        selector.CardSelectedCommand.Execute("7c");
        selector.CardSelectedCommand.Execute("2s");
        // A random pick with nothing selected fills a whole flop of three distinct cards.
        selector.ChooseRandomCommand.Execute(null);
        // Here Ah is picked first and the random pick completes the flop around it, so flops[2]
        // starts with Ah.
        selector.CardSelectedCommand.Execute("Ah");
        selector.ChooseRandomCommand.Execute(null);
        // After each finished selection, no card is left marked.
        Assert.DoesNotContain(selector.Cards, c => c.IsSelected);
        // In TurnOrRiver mode one card completes the selection, and it must not be a card listed
        // in UsedCards.
        selector.Mode = BoardSelectorMode.TurnOrRiver;
        selector.UsedCards = new ObservableCollection<string>(["Qs"]);
        selector.ChooseRandomCommand.Execute(null);

        Assert.Equal(["Kd", "7c", "2s"], flops[0]);
        Assert.Equal(3, flops[1].Distinct().Count());
        Assert.Equal("Ah", flops[2][0]);
        Assert.Equal(3, flops[2].Distinct().Count());
        Assert.Single(flops[3]);
        Assert.NotEqual("Qs", flops[3][0]);
        // All 52 cards are laid out whatever the mode.
        Assert.Equal(52, selector.GetVisualDescendants().OfType<PokerCard>().Count());
    }

    [AvaloniaFact]
    public void HandSelector_SliderSelectsABandOfHandsAndTheTextFollows()
    {
        // Its own collection, as a view model would bind one.
        var selector = Show(new PreflopHandSelector { SelectedHands = [] });
        var slider = selector.GetVisualDescendants().OfType<RangeSlider.Avalonia.Controls.RangeSlider>().Single();
        // A new selector starts with the full range: all 169 groups selected and shown as 100%.
        Assert.Equal("100%", selector.SelectedRangeText);
        Assert.Equal(169, selector.SelectedHands.Count);

        // Moving the upper handle to 13 keeps the 13 strongest groups by StrengthOrder, so AA, KK
        // and QQ lead and 22 is out.
        slider.UpperSelectedValue = 13;

        Assert.Equal(13, selector.SliderValue);
        Assert.Equal(13, selector.SelectedHands.Count);
        Assert.Equal(["AA", "KK", "QQ"], selector.SelectedHands.Take(3));
        Assert.Contains("AKs", selector.SelectedHands);
        Assert.DoesNotContain("22", selector.SelectedHands);
        Assert.True(PreflopHandSelectorBase.StrengthOrder.IndexOf("JTs") < PreflopHandSelectorBase.StrengthOrder.IndexOf("K2o"));
        // 13 of 169 groups would be 7.7%, so the expected 6% is not a plain share of groups.
        Assert.Equal("6%", selector.SelectedRangeText);

        // Removing AA, the strongest group, moves the lower handle to 1, so a change to the
        // collection is fed back to the slider.
        selector.SelectedHands.Remove("AA");
        Assert.Equal(1, slider.LowerSelectedValue);
        Assert.Equal("5.6%", selector.SelectedRangeText);
    }

    [AvaloniaFact]
    public void HandSelectors_KeepTheirOwnHandsAndFollowTheSliderAfterReattaching()
    {
        // A second selector is shown so the test can check that moving one selector's slider
        // leaves the other at its full 169 groups.
        var other = Show(new PreflopHandSelector());
        var selector = Show(new PreflopHandSelector());
        var window = (Window)TopLevel.GetTopLevel(selector)!;
        // Setting Content to null and back detaches and reattaches the selector; its slider must
        // still drive its own SelectedHands afterwards.
        window.Content = null;
        window.Content = selector;
        window.UpdateLayout();

        selector.GetVisualDescendants().OfType<RangeSlider.Avalonia.Controls.RangeSlider>().Single().UpperSelectedValue = 13;

        Assert.Equal(13, selector.SelectedHands.Count);
        Assert.Equal(169, other.SelectedHands.Count);
    }

    [AvaloniaFact]
    public void PokerCard_ShowsRankAndSuitFace()
    {
        // The large size gives a width of 70. The Qh face is expected to show the rank text Q and
        // exactly one border with the IsHeart class, and that border must have a brush.
        var card = Show(new PokerCard { Card = "Qh", PokerCardSize = PokerCardSize.Large });

        var faces = card.GetVisualDescendants().OfType<Border>().Where(b => b.Classes.Contains("IsHeart")).ToList();

        Assert.Equal(70, card.Width);
        Assert.Contains(card.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Q");
        Assert.Single(faces);
        Assert.NotNull(faces[0].BorderBrush);
    }

    [AvaloniaFact]
    public void CompiledStyles_GiveClassedButtonsTheirTemplate()
    {
        // The secondary class alone picks the style that sets the presenter's background to the
        // expected colour. The same compiled styles give Card its PART_InnerBorder.
        var button = Show(new Button { Classes = { "secondary" }, Content = "Go" });
        var presenter = button.GetVisualDescendants().OfType<ContentPresenter>().Single(p => p.Name == "PART_ContentPresenter");

        Assert.Equal(Color.Parse("#FF2E7D32"), ((ISolidColorBrush)presenter.Background!).Color);
        Assert.Equal("Go", presenter.Content);
        Assert.Contains(Show(new Card { Content = "x" }).GetVisualDescendants().OfType<Border>(), b => b.Name == "PART_InnerBorder");
    }

    /// <summary>
    /// One matrix row. The test only checks that the two rank runs are coloured by their suits and
    /// that DisplayValues appears in a label.
    /// </summary>
    public record ComboCell(string Card1Rank, string Card1Suit, string Card2Rank, string Card2Suit, string Actions, string DisplayValues, float Freqs, string Evs);

    [AvaloniaFact]
    public void ComboMatrix_DrawsEachComboWithSuitColouredCards()
    {
        var matrix = Show(new ComboMatrix { ItemsSource = new[] { new ComboCell("A", "s", "K", "h", "Bet", "50%", 0.5f, "1.2") } });

        var runs = matrix.GetVisualDescendants().OfType<TextBlock>().SelectMany(t => t.Inlines ?? []).OfType<Avalonia.Controls.Documents.Run>().ToList();

        // The suit s gives a black rank run and h gives a red one.
        Assert.Equal(Brushes.Black, runs.Single(r => r.Text == "A").Foreground);
        Assert.Equal(Brushes.Red, runs.Single(r => r.Text == "K").Foreground);
        Assert.Contains(matrix.GetVisualDescendants().OfType<Label>(), l => Equals(l.Content, "50%"));
    }

    [Fact]
    public void SuitConverter_ColoursEachSuit()
    {
        var converter = new CardSuitToColorConverter();

        // Suits are accepted both as a letter and as a symbol; an unknown suit gives null instead
        // of a brush.
        Assert.Equal(Brushes.Red, converter.Convert("h", typeof(IBrush), null, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal(Brushes.Black, converter.Convert("♠", typeof(IBrush), null, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Null(converter.Convert("x", typeof(IBrush), null, System.Globalization.CultureInfo.InvariantCulture));
    }
}

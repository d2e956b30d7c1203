using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Poker;

namespace Belrirel.Ui.Core.AvaloniaControls.HandSelector;

/// <summary>
/// The 13 by 13 grid of starting hands (pairs on the diagonal, suited above it, offsuit below),
/// with the selected hands marked. A click toggles a hand. A range of hands is a band of the
/// strength order, strongest first.
/// </summary>
public class PreflopHandSelectorBase : Control
{
    public static readonly StyledProperty<ObservableCollection<string>> SelectedHandsProperty =
        AvaloniaProperty.Register<PreflopHandSelectorBase, ObservableCollection<string>>(nameof(SelectedHands), []);

    private const string Ranks = "23456789TJQKA";

    /// <summary>
    /// The 169 hands from strongest to weakest by the Chen formula; hands of equal score are
    /// ordered pairs by rank first, then by high card, kicker and suitedness.
    /// </summary>
    public static readonly List<string> StrengthOrder = PokerHelper.ComboGroupOrder
        .OrderByDescending(ChenScore)
        .ThenByDescending(hand => hand.Length == 2
            ? 1000 + Ranks.IndexOf(hand[0])
            : Ranks.IndexOf(hand[0]) * 20 + Ranks.IndexOf(hand[1]) + (hand[2] == 's' ? 10 : 0))
        .ToList();

    /// <summary>
    /// The high card scores A 10, K 8, Q 7, J 6 and half its rank below; a pair doubles it, to 5 at
    /// least. Suited adds 2, a gap of 1, 2, 3 or more takes 1, 2, 4 or 5, and a gap of at most 1
    /// below a queen adds 1. Half points round up.
    /// </summary>
    private static double ChenScore(string hand)
    {
        int high = Ranks.IndexOf(hand[0]) + 2, low = Ranks.IndexOf(hand[1]) + 2;
        double score = high switch { 14 => 10, 13 => 8, 12 => 7, 11 => 6, _ => high / 2.0 };
        if (high == low)
        {
            return Math.Max(5, score * 2);
        }

        int gap = high - low - 1;
        score += (hand[2] == 's' ? 2 : 0) - gap switch { 0 => 0, 1 => 1, 2 => 2, 3 => 4, _ => 5 };
        return Math.Ceiling(gap <= 1 && high < 12 ? score + 1 : score);
    }

    static PreflopHandSelectorBase()
    {
        AffectsRender<PreflopHandSelectorBase>(SelectedHandsProperty);
        SelectedHandsProperty.Changed.AddClassHandler<PreflopHandSelectorBase>((selector, e) =>
        {
            if (e.OldValue is ObservableCollection<string> oldHands)
            {
                oldHands.CollectionChanged -= selector.OnSelectedHandsChanged;
            }

            if (e.NewValue is ObservableCollection<string> newHands)
            {
                newHands.CollectionChanged += selector.OnSelectedHandsChanged;
            }
        });
    }

    public PreflopHandSelectorBase()
    {
        SelectedHands.CollectionChanged += OnSelectedHandsChanged;
    }

    public ObservableCollection<string> SelectedHands
    {
        get => GetValue(SelectedHandsProperty);
        set => SetValue(SelectedHandsProperty, value);
    }

    private void OnSelectedHandsChanged(object? sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

    /// <summary>
    /// The band of the strength order that the selection spans: the first selected index and one
    /// past the last; (0, 0) when nothing is selected.
    /// </summary>
    public (int FromIndex, int ToIndex) GetHandRangeIndices()
    {
        var indices = SelectedHands.Select(hand => StrengthOrder.IndexOf(hand)).Where(i => i >= 0).ToList();
        return indices.Count == 0 ? (0, 0) : (indices.Min(), indices.Max() + 1);
    }

    /// <summary>Selects exactly the hands from index lower up to, not including, index upper.</summary>
    public void SetHandRange(int lower, int upper)
    {
        lower = Math.Clamp(lower, 0, StrengthOrder.Count);
        upper = Math.Clamp(upper, lower, StrengthOrder.Count);
        SelectedHands.Clear();
        foreach (var hand in StrengthOrder.Skip(lower).Take(upper - lower))
        {
            SelectedHands.Add(hand);
        }
    }

    /// <summary>The selected share of all 1326 combos, e.g. "100%" or "4.5%".</summary>
    public string GetRangeText()
    {
        float combos = SelectedHands.Distinct().Sum(hand => hand.Length == 2 ? 6 : hand[2] == 's' ? 4 : 12);
        return string.Format(CultureInfo.InvariantCulture, "{0:0.#}%", combos / PokerHelper.TWO_CARD_HANDS_COUNT * 100);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double side = Math.Min(double.IsInfinity(availableSize.Width) ? 390 : availableSize.Width,
            double.IsInfinity(availableSize.Height) ? 390 : availableSize.Height);
        return new Size(side, side);
    }

    private double CellSize => Math.Min(Bounds.Width, Bounds.Height) / 13;

    public override void Render(DrawingContext context)
    {
        double cell = CellSize;
        var selected = SelectedHands.ToHashSet();
        for (int i = 0; i < PokerHelper.ComboGroupOrder.Count; i++)
        {
            var hand = PokerHelper.ComboGroupOrder[i];
            var rect = new Rect(i % 13 * cell, i / 13 * cell, cell, cell);
            context.FillRectangle(selected.Contains(hand) ? Brushes.SeaGreen : Brushes.DimGray, rect.Deflate(0.5));
            var text = new FormattedText(hand, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface.Default, cell / 3, Brushes.White);
            context.DrawText(text, new Point(rect.X + (cell - text.Width) / 2, rect.Y + (cell - text.Height) / 2));
        }
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var position = e.GetPosition(this);
        int column = (int)(position.X / CellSize), row = (int)(position.Y / CellSize);
        if (column is < 0 or > 12 || row is < 0 or > 12)
        {
            return;
        }

        var hand = PokerHelper.ComboGroupOrder[row * 13 + column];
        if (!SelectedHands.Remove(hand))
        {
            SelectedHands.Add(hand);
        }
    }
}

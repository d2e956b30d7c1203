using System.Collections;
using Avalonia;
using Avalonia.Controls.Primitives;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// Shows one cell per combo: its cards, actions and values (Card1Rank, Card1Suit, Card2Rank,
    /// Card2Suit, Actions, DisplayValues, Freqs and Evs of each item).
    /// </summary>
    public class ComboMatrix : TemplatedControl
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<ComboMatrix, IEnumerable?>(nameof(ItemsSource));

        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}

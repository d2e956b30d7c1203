/*
 * Keeps Cells in step with ComboGroupRange: each new dictionary rebuilds a fresh list of cells in
 * PokerHelper.ComboGroupOrder order, and the template lists Cells in a 13 by 13 grid.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Primitives;
using Poker;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// The 13 by 13 grid of hand classes, each cell showing its weight in ComboGroupRange.
    /// </summary>
    public class ComboGroupMatrix : TemplatedControl
    {
        /// <summary>
        /// Cells rebuild only when this property gets a new value; changing entries in the same
        /// dictionary raises nothing and leaves Cells as they were.
        /// </summary>
        public static readonly StyledProperty<Dictionary<string, float>?> ComboGroupRangeProperty =
            AvaloniaProperty.Register<ComboGroupMatrix, Dictionary<string, float>?>(nameof(ComboGroupRange));

        public static readonly DirectProperty<ComboGroupMatrix, IReadOnlyList<ComboGroupCell>> CellsProperty =
            AvaloniaProperty.RegisterDirect<ComboGroupMatrix, IReadOnlyList<ComboGroupCell>>(nameof(Cells), o => o.Cells);

        /// <summary>
        /// Starts as the full grid at weight 0, so Cells is never null before a range is set.
        /// </summary>
        private IReadOnlyList<ComboGroupCell> _cells = CreateCells(null);

        public Dictionary<string, float>? ComboGroupRange
        {
            get => GetValue(ComboGroupRangeProperty);
            set => SetValue(ComboGroupRangeProperty, value);
        }

        /// <summary>The 169 hand classes in grid order with their weights; a class missing from the range weighs 0.</summary>
        public IReadOnlyList<ComboGroupCell> Cells
        {
            get => _cells;
            // SetAndRaise notifies bindings, such as the template's ItemsSource, only when the
            // list reference changes.
            private set => SetAndRaise(CellsProperty, ref _cells, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == ComboGroupRangeProperty)
            {
                Cells = CreateCells(ComboGroupRange);
            }
        }

        /// <summary>
        /// A null range or a missing class gives 0; with {"AA": 1, "AKs": 0.5}, only those two
        /// cells are nonzero.
        /// </summary>
        private static List<ComboGroupCell> CreateCells(Dictionary<string, float>? range) =>
            PokerHelper.ComboGroupOrder.Select(group => new ComboGroupCell(group, range?.GetValueOrDefault(group) ?? 0)).ToList();
    }

    public record ComboGroupCell(string ComboGroup, float Weight)
    {
        /// <summary>
        /// Up to two decimals in the invariant culture: 0.5 gives "0.5", 1/3 gives "0.33" and 1
        /// gives "1".
        /// </summary>
        public string WeightText => Weight.ToString("0.##", CultureInfo.InvariantCulture);
    }
}

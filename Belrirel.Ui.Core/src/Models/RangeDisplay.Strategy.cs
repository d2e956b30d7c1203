using Poker;
using Poker.UniversalSolver;

namespace Belrirel.Ui.Core.Models;

public partial class RangeDisplay
{
    /// <summary>
    /// Keeps every action with all its combo and combo-group keys; the combo-group frequencies and
    /// EVs are averaged again over the filtered combo range, so groups follow the filter. Null gives
    /// null.
    /// </summary>
    private static IReadOnlyList<PlayerActionOption>? FilterStrategyByFilteredRange(IReadOnlyList<PlayerActionOption>? strategy,
        IReadOnlyDictionary<string, float> filteredComboRange, IReadOnlyDictionary<string, float> filteredComboGroupRange)
    {
        if (strategy == null)
        {
            return null;
        }

        var range = PokerHelper.HandOrder.Select(hand => filteredComboRange.GetValueOrDefault(hand)).ToList();
        var frequencies = strategy.Select(s => (IList<float>)PokerHelper.HandOrder.Select(hand => s.ComboFrequencies.GetValueOrDefault(hand)).ToList()).ToList();
        var comboGroupFrequencies = PokerHelper.ConvertComboStrategyToComboGroups(frequencies, range);

        return strategy.Select((option, i) => new PlayerActionOption
        {
            NodeId = option.NodeId,
            PlayerAction = option.PlayerAction,
            ComboFrequencies = option.ComboFrequencies,
            ComboEvs = option.ComboEvs,
            ComboGroupFrequencies = PokerHelper.MapComboGroupFloatsToComboGroupNames(comboGroupFrequencies[i]),
            ComboGroupEvs = option.ComboEvs == null
                ? option.ComboGroupEvs
                : PokerHelper.MapComboGroupFloatsToComboGroupNames(PokerHelper.ConvertComboEvsToComboGroups(PokerHelper.HandOrder.Select(hand => option.ComboEvs.GetValueOrDefault(hand)).ToList(), range)),
        }).ToList().AsReadOnly();
    }
}

using Avalonia.Controls;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// Shows its items, one entry per action of a strategy.
    /// </summary>
    public class StrategyLegend : ItemsControl
    {
    }
}

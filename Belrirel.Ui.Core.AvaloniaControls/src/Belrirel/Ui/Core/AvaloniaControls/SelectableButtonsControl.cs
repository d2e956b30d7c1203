using Avalonia.Controls;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// Shows its items, the selectable buttons, in a row.
    /// </summary>
    public class SelectableButtonsControl : ItemsControl
    {
    }
}

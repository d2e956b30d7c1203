using Avalonia.Controls;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// A framed box that shows its content.
    /// </summary>
    public class DialogBox : ContentControl
    {
    }
}

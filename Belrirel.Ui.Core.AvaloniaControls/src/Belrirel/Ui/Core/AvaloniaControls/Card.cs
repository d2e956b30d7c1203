using Avalonia.Controls;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// A surface that shows its content inside an inner border (PART_InnerBorder) that the card
    /// styles colour; class dp3 raises it with a shadow.
    /// </summary>
    public class Card : ContentControl
    {
    }
}

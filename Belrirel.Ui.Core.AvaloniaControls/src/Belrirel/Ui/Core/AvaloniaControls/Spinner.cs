using Avalonia.Controls.Primitives;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// A busy indicator; its theme shows the "SpinnerSvg" image.
    /// </summary>
    public class Spinner : TemplatedControl
    {
    }
}

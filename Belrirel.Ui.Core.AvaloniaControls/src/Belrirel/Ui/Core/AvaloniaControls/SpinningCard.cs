using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// A card back that spins and pulses while cards are loading; its style animates the rotation
    /// and scale of its render transform.
    /// </summary>
    public class SpinningCard : TemplatedControl
    {
        public SpinningCard()
        {
            RenderTransform = new TransformGroup { Children = { new RotateTransform(), new ScaleTransform() } };
        }
    }
}

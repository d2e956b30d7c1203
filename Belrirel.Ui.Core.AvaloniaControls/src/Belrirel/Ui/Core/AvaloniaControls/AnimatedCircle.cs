/*
 * Declares a templated control that adds no members of its own, so its appearance comes entirely
 * from the control template applied to it.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    public class AnimatedCircle : TemplatedControl
    {
    }
}

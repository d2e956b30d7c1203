/*
 * Shows a chip amount as text and derives HasValue from it, so the template can tell an empty or
 * zero amount from a real one. The Text coerce callback recomputes HasValue on each assignment and
 * returns the text unchanged.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    public class PokerChipsWithText : TemplatedControl
    {
        public string Text
        {
            get => GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The setter is public, but the next Text assignment overwrites whatever was set here.
        /// </summary>
        public bool HasValue
        {
            get => GetValue(HasValueProperty);
            set => SetValue(HasValueProperty, value);
        }

        public static readonly StyledProperty<string> TextProperty =
            AvaloniaProperty.Register<PokerChipsWithText, string>(nameof(Text), defaultValue: string.Empty, coerce: (o, v) =>
            {
                // Null, empty, or text that trims to "0" gives false. "0 " is false, but "00" or
                // "0.0" is true, because only the exact string "0" counts as zero.
                if (o is PokerChipsWithText ctrl) ctrl.HasValue = v?.Length > 0 && !v.Trim().Equals("0");
                return v;
            });

        public static readonly StyledProperty<bool> HasValueProperty =
            AvaloniaProperty.Register<PokerChipsWithText, bool>(nameof(HasValue), defaultValue: false);
    }
}

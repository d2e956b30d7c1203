// Stand-in for the RangeSlider.Avalonia control, which no package registry serves: a two-thumb
// slider over Minimum..Maximum whose LowerSelectedValue and UpperSelectedValue bind both ways.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;

namespace RangeSlider.Avalonia.Controls
{
    public class RangeSlider : Control
    {
        public static readonly StyledProperty<double> MinimumProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(Minimum));

        public static readonly StyledProperty<double> MaximumProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(Maximum), 100);

        public static readonly StyledProperty<double> LowerSelectedValueProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(LowerSelectedValue), defaultBindingMode: BindingMode.TwoWay, coerce: CoerceLower);

        public static readonly StyledProperty<double> UpperSelectedValueProperty =
            AvaloniaProperty.Register<RangeSlider, double>(nameof(UpperSelectedValue), defaultBindingMode: BindingMode.TwoWay, coerce: CoerceUpper);

        private const double ThumbRadius = 7;
        private bool _draggingLower;

        static RangeSlider()
        {
            AffectsRender<RangeSlider>(MinimumProperty, MaximumProperty, LowerSelectedValueProperty, UpperSelectedValueProperty);
        }

        public double Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double LowerSelectedValue
        {
            get => GetValue(LowerSelectedValueProperty);
            set => SetValue(LowerSelectedValueProperty, value);
        }

        public double UpperSelectedValue
        {
            get => GetValue(UpperSelectedValueProperty);
            set => SetValue(UpperSelectedValueProperty, value);
        }

        // The lower value stays between Minimum and the upper value, the upper between the lower
        // value and Maximum.
        private static double CoerceLower(AvaloniaObject o, double value)
        {
            var slider = (RangeSlider)o;
            return Math.Clamp(value, slider.Minimum, Math.Max(slider.Minimum, slider.UpperSelectedValue));
        }

        private static double CoerceUpper(AvaloniaObject o, double value)
        {
            var slider = (RangeSlider)o;
            return Math.Clamp(value, Math.Min(slider.LowerSelectedValue, slider.Maximum), slider.Maximum);
        }

        protected override Size MeasureOverride(Size availableSize) => new(Math.Min(availableSize.Width, 200), ThumbRadius * 2 + 4);

        private double ValueToX(double value) =>
            ThumbRadius + (Maximum > Minimum ? (value - Minimum) / (Maximum - Minimum) : 0) * Math.Max(0, Bounds.Width - 2 * ThumbRadius);

        private double XToValue(double x) =>
            Math.Round(Minimum + Math.Clamp((x - ThumbRadius) / Math.Max(1, Bounds.Width - 2 * ThumbRadius), 0, 1) * (Maximum - Minimum));

        public override void Render(DrawingContext context)
        {
            double y = Bounds.Height / 2;
            context.DrawLine(new Pen(Brushes.Gray, 4), new Point(ThumbRadius, y), new Point(Bounds.Width - ThumbRadius, y));
            context.DrawLine(new Pen(Brushes.SteelBlue, 4), new Point(ValueToX(LowerSelectedValue), y), new Point(ValueToX(UpperSelectedValue), y));
            context.DrawEllipse(Brushes.White, new Pen(Brushes.SteelBlue, 2), new Point(ValueToX(LowerSelectedValue), y), ThumbRadius, ThumbRadius);
            context.DrawEllipse(Brushes.White, new Pen(Brushes.SteelBlue, 2), new Point(ValueToX(UpperSelectedValue), y), ThumbRadius, ThumbRadius);
        }

        // A press takes the nearer thumb, and moving the pointer drags it.
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            double x = e.GetPosition(this).X;
            _draggingLower = Math.Abs(x - ValueToX(LowerSelectedValue)) < Math.Abs(x - ValueToX(UpperSelectedValue));
            MoveThumb(x);
            e.Pointer.Capture(this);
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);
            if (e.Pointer.Captured == this)
            {
                MoveThumb(e.GetPosition(this).X);
            }
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);
            e.Pointer.Capture(null);
        }

        private void MoveThumb(double x)
        {
            if (_draggingLower)
            {
                LowerSelectedValue = XToValue(x);
            }
            else
            {
                UpperSelectedValue = XToValue(x);
            }
        }
    }
}

using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
#nullable enable
namespace CompiledAvaloniaXaml {
    public partial class ButtonStyles
    {
        /// <summary>
        /// Styles are added in this order. When a button carries several of these classes, the
        /// later style wins for a property they both set.
        /// </summary>
        public static void Populate(IServiceProvider serviceProvider, Styles rootInstance) {
            // For example, ButtonClass("link") matches a Button with the "link" class.
            static Style ButtonClass(string className) => new Style { Selector = Selectors.OfType(null, typeof(Button)).Class(className) };
            // A class that starts with ":" is a pseudo-class, so this matches a state of the
            // button the parent style selected.
            static Style Nested(string pseudoClass) => new Style { Selector = Selectors.Nesting(null).Class(pseudoClass) };
            // This targets the template part by name. It has no effect unless the button's
            // template holds a ContentPresenter named PART_ContentPresenter.
            static Style Presenter(string pseudoClass) => new Style { Selector = Selectors.Nesting(null).Class(pseudoClass).Template().OfType(typeof(ContentPresenter)).Name("PART_ContentPresenter") };
            static IBrush Transparent() => new ImmutableSolidColorBrush(Colors.Transparent);
            // The value is ARGB. In 0xFFE0E0E0 the leading FF makes the colour fully opaque, and
            // each of red, green and blue is E0.
            static IBrush Solid(uint argb) => new ImmutableSolidColorBrush(argb);
            // The resource is looked up at runtime, so these setters follow theme changes.
            static IBinding Dynamic(string key) => new DynamicResourceExtension(key);
            static ITransform Transform(string text) => TransformOperations.Parse(text);
            // A fresh collection is built for each style, so no two setters share one Transitions
            // instance.
            static Transitions RenderTransformTransitions() => new Transitions
            {
                new TransformOperationsTransition { Property = Visual.RenderTransformProperty, Duration = TimeSpan.FromMilliseconds(75) }
            };
            // All three setters are always added. A null argument sets the property to null rather
            // than leaving it alone.
            static Style PresenterState(string pseudoClass, object? background, object? borderBrush, object? foreground)
            {
                var style = Presenter(pseudoClass);
                style.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, background));
                style.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, borderBrush));
                style.Setters.Add(new Setter(ContentPresenter.ForegroundProperty, foreground));
                return style;
            }
            static Style PressedScale()
            {
                var style = Nested(":pressed");
                // A 100 px wide button draws 98 px wide while pressed.
                style.Setters.Add(new Setter(Visual.RenderTransformProperty, Transform("scale(0.98)")));
                return style;
            }
            // Content is built lazily, once for each button that uses the template, with the
            // serviceProvider given to Populate.
            ControlTemplate Template(Func<IServiceProvider, object> build) => new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(build, serviceProvider)
            };

            // Button.Flat
            var flat = ButtonClass("Flat");
            flat.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Transparent()));
            // A Flat button is at half opacity until hovered, when the nested style raises it to
            // 1.
            flat.Setters.Add(new Setter(Visual.OpacityProperty, 0.5d));
            var flatPresenterHover = Presenter(":pointerover");
            // This clears the hover background the presenter would otherwise get, so only the
            // opacity changes on hover.
            flatPresenterHover.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Transparent()));
            flat.Children.Add(flatPresenterHover);
            var flatHover = Nested(":pointerover");
            flatHover.Setters.Add(new Setter(Visual.OpacityProperty, 1.0d));
            flat.Children.Add(flatHover);
            flat.Children.Add(PresenterState(":disabled", Transparent(), Transparent(), Dynamic("ButtonForegroundDisabled")));
            rootInstance.Add(flat);

            // Button.not-btn
            var notButton = ButtonClass("not-btn");
            notButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Transparent()));
            var notButtonPresenterHover = Presenter(":pointerover");
            notButtonPresenterHover.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Transparent()));
            notButton.Children.Add(notButtonPresenterHover);
            var notButtonHover = Nested(":pointerover");
            notButtonHover.Setters.Add(new Setter(Visual.OpacityProperty, 1.0d));
            notButton.Children.Add(notButtonHover);
            notButton.Children.Add(PresenterState(":disabled", Transparent(), Transparent(), Dynamic("ButtonForegroundDisabled")));
            rootInstance.Add(notButton);

            // Button.link
            var link = ButtonClass("link");
            link.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Transparent()));
            link.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("PrimaryBrush")));
            link.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Transparent()));
            link.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0d, 0.0d, 0.0d, 0.0d)));
            link.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(0.0d, 0.0d, 0.0d, 0.0d)));
            link.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            link.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            var linkPresenterHover = Presenter(":pointerover");
            linkPresenterHover.Setters.Add(new Setter(ContentPresenter.ForegroundProperty, Dynamic("PrimaryDarkColor")));
            link.Children.Add(linkPresenterHover);
            rootInstance.Add(link);

            // Button.IsActive
            var isActive = ButtonClass("IsActive");
            // IsActive is added after Flat, so a button with both classes shows at full opacity.
            isActive.Setters.Add(new Setter(Visual.OpacityProperty, 1.0d));
            rootInstance.Add(isActive);

            // Button.Base
            var baseButton = ButtonClass("Base");
            baseButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Transparent()));
            var basePresenterHover = Presenter(":pointerover");
            // The TemplateBinding keeps the button's own Background on hover in place of a hover
            // colour.
            basePresenterHover.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new TemplateBinding(ContentPresenter.BackgroundProperty)));
            baseButton.Children.Add(basePresenterHover);
            rootInstance.Add(baseButton);

            // Button.belrirel
            var belrirel = ButtonClass("belrirel");
            var belrirelHover = Nested(":pointerover");
            // A StaticResource is resolved once, while Populate runs. Later changes to
            // BelrirelLinear are not followed, and a missing key fails here.
            belrirelHover.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new StaticResourceExtension("BelrirelLinear").ProvideValue(serviceProvider)));
            belrirel.Children.Add(belrirelHover);
            rootInstance.Add(belrirel);

            // Button.secondary
            var secondary = ButtonClass("secondary");
            secondary.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Dynamic("SuccessColor")));
            secondary.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("ButtonForeground")));
            secondary.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Dynamic("SuccessDarkColor")));
            secondary.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, Dynamic("ButtonBorderThemeThickness")));
            secondary.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, Dynamic("ControlCornerRadius")));
            secondary.Setters.Add(new Setter(TemplatedControl.PaddingProperty, Dynamic("ButtonPadding")));
            secondary.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            secondary.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            // "none" is the resting value that the transition animates from toward scale(0.98).
            secondary.Setters.Add(new Setter(Visual.RenderTransformProperty, Transform("none")));
            secondary.Setters.Add(new Setter(Animatable.TransitionsProperty, RenderTransformTransitions()));
            secondary.Setters.Add(new Setter(TemplatedControl.TemplateProperty, Template(SecondaryButtonTemplate.Build)));
            secondary.Children.Add(PresenterState(":pointerover", Dynamic("SuccessDarkColor"), Dynamic("SuccessDarkColor"), Dynamic("ButtonForegroundPointerOver")));
            secondary.Children.Add(PressedScale());
            secondary.Children.Add(PresenterState(":pressed", Dynamic("SuccessLightColor"), Dynamic("SuccessLightColor"), Dynamic("ButtonForegroundPressed")));
            secondary.Children.Add(PresenterState(":disabled", Dynamic("ButtonBackgroundDisabled"), Dynamic("ButtonBorderBrushDisabled"), Dynamic("ButtonForegroundDisabled")));
            rootInstance.Add(secondary);

            // Button.btn-icon
            var iconButton = ButtonClass("btn-icon");
            iconButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Transparent()));
            iconButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("ButtonForeground")));
            iconButton.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Transparent()));
            iconButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, Dynamic("ButtonBorderThemeThickness")));
            // A radius of 2000 exceeds half the height of any ordinary button, so the ends draw
            // fully rounded.
            iconButton.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(2000.0d, 2000.0d, 2000.0d, 2000.0d)));
            iconButton.Setters.Add(new Setter(TemplatedControl.PaddingProperty, Dynamic("ButtonPadding")));
            iconButton.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            iconButton.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            iconButton.Setters.Add(new Setter(Visual.RenderTransformProperty, Transform("none")));
            iconButton.Setters.Add(new Setter(Animatable.TransitionsProperty, RenderTransformTransitions()));
            iconButton.Setters.Add(new Setter(TemplatedControl.TemplateProperty, Template(IconButtonTemplate.Build)));
            iconButton.Children.Add(PresenterState(":pointerover", Dynamic("PrimaryDarkColor"), Dynamic("PrimaryDarkColor"), Dynamic("ButtonForegroundPointerOver")));
            iconButton.Children.Add(PressedScale());
            iconButton.Children.Add(PresenterState(":pressed", Dynamic("PrimaryLightColor"), Dynamic("PrimaryLightColor"), Dynamic("ButtonForegroundPressed")));
            iconButton.Children.Add(PresenterState(":disabled", Dynamic("ButtonBackgroundDisabled"), Dynamic("ButtonBorderBrushDisabled"), Dynamic("ButtonForegroundDisabled")));
            rootInstance.Add(iconButton);

            // Button.btn-pill
            var pill = ButtonClass("btn-pill");
            // This mutable brush, white at 30% opacity, is one instance shared by every btn-pill
            // button.
            pill.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new SolidColorBrush { Color = Colors.White, Opacity = 0.3d }));
            pill.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Dynamic("ButtonForeground")));
            pill.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Transparent()));
            pill.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, Dynamic("ButtonBorderThemeThickness")));
            pill.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(2000.0d, 2000.0d, 2000.0d, 2000.0d)));
            pill.Setters.Add(new Setter(TemplatedControl.PaddingProperty, Dynamic("ButtonPadding")));
            pill.Setters.Add(new Setter(Visual.RenderTransformProperty, Transform("none")));
            pill.Setters.Add(new Setter(Animatable.TransitionsProperty, RenderTransformTransitions()));
            pill.Setters.Add(new Setter(TemplatedControl.TemplateProperty, Template(PillButtonTemplate.Build)));
            var pillHoverBrush = new SolidColorBrush();
            // White at 60% opacity is set at Template priority, so the hover background is lighter
            // than the resting 30%.
            pillHoverBrush.SetValue(SolidColorBrush.ColorProperty, Colors.White, BindingPriority.Template);
            pillHoverBrush.SetValue(Brush.OpacityProperty, 0.6d, BindingPriority.Template);
            pill.Children.Add(PresenterState(":pointerover", pillHoverBrush, Dynamic("PrimaryDarkColor"), Dynamic("ButtonForegroundPointerOver")));
            pill.Children.Add(PressedScale());
            pill.Children.Add(PresenterState(":pressed", Dynamic("PrimaryLightColor"), Dynamic("PrimaryLightColor"), Dynamic("ButtonForegroundPressed")));
            pill.Children.Add(PresenterState(":disabled", Dynamic("ButtonBackgroundDisabled"), Dynamic("ButtonBorderBrushDisabled"), Dynamic("ButtonForegroundDisabled")));
            rootInstance.Add(pill);

            // Button.btn-white
            var white = ButtonClass("btn-white");
            white.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Solid(0xFFFFFFFFu)));
            white.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Solid(0xFF000000u)));
            white.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Solid(0xFFE0E0E0u)));
            white.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1.0d, 1.0d, 1.0d, 1.0d)));
            white.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8.0d, 8.0d, 8.0d, 8.0d)));
            // Thickness order is left, top, right, bottom, giving 16 px on the sides and 12 px
            // above and below.
            white.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(16.0d, 12.0d, 16.0d, 12.0d)));
            white.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            white.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            white.Setters.Add(new Setter(Visual.RenderTransformProperty, Transform("none")));
            white.Setters.Add(new Setter(Animatable.TransitionsProperty, RenderTransformTransitions()));
            white.Setters.Add(new Setter(TemplatedControl.TemplateProperty, Template(WhiteButtonTemplate.Build)));
            // On hover and press the background steps darker, F5 then EE. The border steps from E0
            // at rest to BD, then to 9E.
            white.Children.Add(PresenterState(":pointerover", Solid(0xFFF5F5F5u), Solid(0xFFBDBDBDu), Solid(0xFF000000u)));
            white.Children.Add(PressedScale());
            white.Children.Add(PresenterState(":pressed", Solid(0xFFEEEEEEu), Solid(0xFF9E9E9Eu), Solid(0xFF000000u)));
            // When disabled, the text turns grey (9E) and the background is the hover shade F5.
            white.Children.Add(PresenterState(":disabled", Solid(0xFFF5F5F5u), Solid(0xFFE0E0E0u), Solid(0xFF9E9E9Eu)));
            rootInstance.Add(white);
        }
    }
}

/*
 * Builds, in code, Avalonia styles for bordered elements and cards. A faint white two-pixel border
 * on Border.belrirel fades to the BelrirelLinear resource on pointer-over. Cards get rounding,
 * padding and a background, and the PART_InnerBorder inside a Card template gets a background that
 * a dp3 class strengthens and shadows. Border.dp1-3 brightens over 200 ms on hover. PopulateStyles
 * fills a caller's Styles collection, while BuildStyles and CreateStyles create a fresh one. A
 * XamlIlContext keeps a parent stack whose pushes and pops must balance; it is needed for the one
 * resource lookup.
 */
using System;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Belrirel.Ui.Core.AvaloniaControls;

namespace CompiledAvaloniaXaml
{
    public partial class ButtonStyles
    {
        /// <summary>
        /// Creates an empty Styles, hands it with the provider to Populate, and returns it.
        /// </summary>
        public static Styles CreateStyles(IServiceProvider serviceProvider)
        {
            Styles styles = new Styles();
            Populate(serviceProvider, styles);
            return styles;
        }

        public static void PopulateStyles(IServiceProvider serviceProvider, Styles styles)
        {
            // The context gets the service provider, a parent list holding
            // CardStylesProvider.Singleton, and the avares URI of the source document.
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { CardStylesProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/Styles/CardStyles.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // Styles is the outermost parent; it is popped at the end of the method.
            context.PushParent(styles);

            var belrirelBorder = new Style(x => x.OfType<Border>().Class("belrirel"));
            belrirelBorder.Add(new Setter
            {
                Property = Border.BorderBrushProperty,
                Value = new SolidColorBrush { Opacity = 0.03, Color = Colors.White }
            });
            belrirelBorder.Add(new Setter { Property = Border.BorderThicknessProperty, Value = new Avalonia.Thickness(2, 2, 2, 2) });
            // This transition animates only BorderBrush changes, so the hover style's switch to
            // BelrirelLinear fades in over one second instead of jumping.
            belrirelBorder.Add(new Setter
            {
                Property = Animatable.TransitionsProperty,
                Value = new Transitions
                {
                    new BrushTransition
                    {
                        Delay = TimeSpan.Zero,
                        Property = Border.BorderBrushProperty,
                        Duration = TimeSpan.FromSeconds(1)
                    }
                }
            });
            styles.Add(belrirelBorder);

            var belrirelBorderHover = new Style();
            // The hover style and its setter are pushed so the parent stack matches the object
            // being built while the resource is resolved.
            context.PushParent(belrirelBorderHover);
            // Matches Border.belrirel while the pointer is over it; built by hand because its setter
            // value needs the context.
            belrirelBorderHover.Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(Border)), "belrirel"), ":pointerover");
            var hoverBrushSetter = new Setter();
            context.PushParent(hoverBrushSetter);
            hoverBrushSetter.Property = Border.BorderBrushProperty;
            var linearResource = new StaticResourceExtension("BelrirelLinear");
            // Tells the extension which property it is providing a value for; it is reset to null
            // right after so later calls do not see a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.BorderBrushProperty();
            hoverBrushSetter.Value = linearResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            // Pops run in reverse push order: setter first, then the hover style.
            context.PopParent();
            belrirelBorderHover.Add(hoverBrushSetter);
            context.PopParent();
            styles.Add(belrirelBorderHover);

            var cardBorder = new Style(x => x.OfType<Border>().Class("card"));
            cardBorder.Add(new Setter { Property = Border.CornerRadiusProperty, Value = new Avalonia.CornerRadius(8, 8, 8, 8) });
            cardBorder.Add(new Setter { Property = Decorator.PaddingProperty, Value = new Avalonia.Thickness(10, 10, 10, 10) });
            cardBorder.Add(new Setter
            {
                Property = Border.BackgroundProperty,
                Value = new SolidColorBrush { Opacity = 0.02, Color = Colors.White }
            });
            styles.Add(cardBorder);

            // Template() crosses into the Card's control template, so this matches only a Border
            // named PART_InnerBorder inside it.
            var cardInnerBorder = new Style(x => x.OfType<Card>().Template().OfType<Border>().Name("PART_InnerBorder"));
            var cardInnerBrush = new SolidColorBrush();
            // Color and opacity are set at Template priority rather than through initializers.
            cardInnerBrush.SetValue(SolidColorBrush.ColorProperty, Colors.White, BindingPriority.Template);
            cardInnerBrush.SetValue(Brush.OpacityProperty, 0.02, BindingPriority.Template);
            cardInnerBorder.Add(new Setter { Property = Border.BackgroundProperty, Value = cardInnerBrush });
            styles.Add(cardInnerBorder);

            // For a Card with class dp3, both inner-border styles match. This one is added later,
            // so its 0.08 background applies over the 0.02 one.
            var raisedCardInnerBorder = new Style(x => x.OfType<Card>().Class("dp3").Template().OfType<Border>().Name("PART_InnerBorder"));
            var raisedCardInnerBrush = new SolidColorBrush();
            raisedCardInnerBrush.SetValue(SolidColorBrush.ColorProperty, Colors.White, BindingPriority.Template);
            raisedCardInnerBrush.SetValue(Brush.OpacityProperty, 0.08, BindingPriority.Template);
            raisedCardInnerBorder.Add(new Setter { Property = Border.BackgroundProperty, Value = raisedCardInnerBrush });
            // Parsed as x offset 0, y offset 2, blur 5, spread 0, in black.
            raisedCardInnerBorder.Add(new Setter { Property = Border.BoxShadowProperty, Value = BoxShadows.Parse("0 2 5 0 Black") });
            styles.Add(raisedCardInnerBorder);

            var elevatedBorder = new Style(x => x.OfType<Border>().Class("dp1-3"));
            elevatedBorder.Add(new Setter
            {
                Property = Border.BackgroundProperty,
                Value = new SolidColorBrush { Opacity = 0.03, Color = Colors.White }
            });
            // With this 200 ms transition, hovering fades the background opacity from 0.03 to the
            // 0.16 set below.
            elevatedBorder.Add(new Setter
            {
                Property = Animatable.TransitionsProperty,
                Value = new Transitions
                {
                    new BrushTransition
                    {
                        Delay = TimeSpan.Zero,
                        Property = Border.BackgroundProperty,
                        Duration = TimeSpan.FromMilliseconds(200)
                    }
                }
            });
            styles.Add(elevatedBorder);

            var elevatedBorderHover = new Style(x => x.OfType<Border>().Class("dp1-3").Class(":pointerover"));
            elevatedBorderHover.Add(new Setter
            {
                Property = Border.BackgroundProperty,
                Value = new SolidColorBrush { Opacity = 0.16, Color = Colors.White }
            });
            styles.Add(elevatedBorderHover);

            context.PopParent();
            // Completes the name scope once every style has been added.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Same shape as CreateStyles, but it fills the collection through PopulateStyles.
        /// </summary>
        public static Styles BuildStyles(IServiceProvider serviceProvider)
        {
            Styles styles = new Styles();
            PopulateStyles(serviceProvider, styles);
            return styles;
        }
    }
}

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Belrirel.Ui.Core.AvaloniaControls;
using SvgImage = Avalonia.Svg.Skia.Svg;

namespace CompiledAvaloniaXaml
{
    public partial class ButtonStyles
    {
        /// <summary>
        /// Builds the template content of a <see cref="PokerCard"/>.
        /// </summary>
        private class PokerCardTemplateBuilder
        {
            /// <summary>
            /// Relative asset paths in the suit icon styles, such as /Assets/Images/spade.svg,
            /// resolve against this URI.
            /// </summary>
            private static readonly Uri BaseUri = new Uri("avares://Belrirel.Ui.Core.AvaloniaControls/PokerCard.axaml");

            internal static object Build(IServiceProvider serviceProvider)
            {
                // Resources come from the root object only when it is a Styles. Otherwise this
                // stays null, and lookups go to the Application resources alone.
                IResourceProvider rootResources = null;
                if (serviceProvider != null)
                {
                    var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
                    rootResources = rootProvider?.RootObject as Styles;
                }

                var root = new Grid();
                // When HasCard is false, the whole card, back and face alike, is hidden.
                BindToTemplate(root, Visual.IsVisibleProperty, PokerCard.HasCardProperty);
                // The back and the face share the single grid cell. Which one shows depends on
                // IsNotShowingCards and IsShowingCards.
                root.Children.Add(CreateCardBack());
                root.Children.Add(CreateCardFace(rootResources));
                return root;
            }

            private static Viewbox CreateCardBack()
            {
                var viewbox = new Viewbox();
                BindToTemplate(viewbox, Visual.IsVisibleProperty, PokerCard.IsNotShowingCardsProperty);

                var border = new Border();
                // The fixed 50 by 65 card is scaled by its Viewbox to the space it is given. The
                // scaling keeps the ratio.
                border.SetValue(Layoutable.WidthProperty, 50d, BindingPriority.Template);
                border.SetValue(Layoutable.HeightProperty, 65d, BindingPriority.Template);
                border.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Gray), BindingPriority.Template);
                border.SetValue(Border.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.White), BindingPriority.Template);
                border.SetValue(Border.BorderThicknessProperty, new Thickness(2d, 2d, 2d, 2d), BindingPriority.Template);
                border.SetValue(Border.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d), BindingPriority.Template);

                viewbox.Child = border;
                return viewbox;
            }

            private static Viewbox CreateCardFace(IResourceProvider rootResources)
            {
                var viewbox = new Viewbox();
                BindToTemplate(viewbox, Visual.IsVisibleProperty, PokerCard.IsShowingCardsProperty);
                viewbox.SetValue(Layoutable.UseLayoutRoundingProperty, false, BindingPriority.Template);

                var border = new Border();
                border.SetValue(Layoutable.WidthProperty, 50d, BindingPriority.Template);
                border.SetValue(Layoutable.HeightProperty, 65d, BindingPriority.Template);
                // Each suit flag toggles one class, which selects one of the suit styles below. If
                // more than one flag is true, the style added later wins where they set the same
                // property.
                BindClassToTemplate(border, "IsClub", PokerCard.IsClubProperty);
                BindClassToTemplate(border, "IsDiamond", PokerCard.IsDiamondProperty);
                BindClassToTemplate(border, "IsHeart", PokerCard.IsHeartProperty);
                BindClassToTemplate(border, "IsSpade", PokerCard.IsSpadeProperty);
                border.SetValue(Border.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d), BindingPriority.Template);

                // Resources are looked up once, when the template is built. A missing key leaves
                // the setter value null.
                border.Styles.Add(CreateSuitBorderStyle("IsClub", "ClubStroke2", "CardLgBrushClub2", rootResources));
                border.Styles.Add(CreateSuitBorderStyle("IsDiamond", "DiamondStroke2", "CardLgBrushDiamond2", rootResources));
                border.Styles.Add(CreateSuitBorderStyle("IsHeart", "HeartStroke2", "CardLgBrushHeart2", rootResources));
                border.Styles.Add(CreateSuitBorderStyle("IsSpade", "SpadeStroke2", "CardLgBrushSpade2", rootResources));

                var content = new Grid();
                content.Children.Add(CreateSuitIcon());
                content.Children.Add(CreateRankText(rootResources));

                border.Child = content;
                viewbox.Child = border;
                return viewbox;
            }

            private static Style CreateSuitBorderStyle(string suitClass, string strokeKey, string backgroundKey, IResourceProvider rootResources)
            {
                var style = new Style(x => x.OfType<Border>().Class(suitClass));
                style.Add(new Setter(Border.BorderBrushProperty, FindResource(rootResources, strokeKey)));
                style.Add(new Setter(Border.BorderThicknessProperty, new Thickness(2d, 2d, 2d, 2d)));
                style.Add(new Setter(Border.BackgroundProperty, FindResource(rootResources, backgroundKey)));
                return style;
            }

            private static SvgImage CreateSuitIcon()
            {
                var icon = new SvgImage(BaseUri);
                icon.SetValue(Layoutable.WidthProperty, 200d, BindingPriority.Template);
                icon.SetValue(Layoutable.MarginProperty, new Thickness(40d, 0d, 0d, 0d), BindingPriority.Template);
                BindClassToTemplate(icon, "club", PokerCard.IsClubProperty);
                BindClassToTemplate(icon, "diamond", PokerCard.IsDiamondProperty);
                BindClassToTemplate(icon, "heart", PokerCard.IsHeartProperty);
                BindClassToTemplate(icon, "spade", PokerCard.IsSpadeProperty);

                // The Path is set only by a suit class. If no suit flag is true, the icon gets no
                // path.
                icon.Styles.Add(CreateSuitIconStyle("spade", "/Assets/Images/spade.svg"));
                icon.Styles.Add(CreateSuitIconStyle("heart", "/Assets/Images/heart.svg"));
                icon.Styles.Add(CreateSuitIconStyle("diamond", "/Assets/Images/diamond.svg"));
                icon.Styles.Add(CreateSuitIconStyle("club", "/Assets/Images/club.svg"));
                return icon;
            }

            private static Style CreateSuitIconStyle(string suitClass, string path)
            {
                var style = new Style(x => x.OfType<SvgImage>().Class(suitClass));
                style.Add(new Setter(SvgImage.PathProperty, path));
                return style;
            }

            private static TextBlock CreateRankText(IResourceProvider rootResources)
            {
                var text = new TextBlock();
                text.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                text.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                // The resource may be a binding, a FontFamily or missing. A missing key sets a
                // null family at template priority. Any other type throws.
                object font = FindResource(rootResources, "Montserrat");
                if (font is IBinding fontBinding)
                {
                    AvaloniaObjectExtensions.Bind(text, TextBlock.FontFamilyProperty, fontBinding, null);
                }
                else if (font == null || font is FontFamily)
                {
                    text.SetValue(TextBlock.FontFamilyProperty, (FontFamily)font, BindingPriority.Template);
                }
                else
                {
                    throw new InvalidCastException();
                }

                text.SetValue(TextBlock.FontSizeProperty, 45d, BindingPriority.Template);
                text.SetValue(TextBlock.FontWeightProperty, FontWeight.Normal, BindingPriority.Template);
                BindToTemplate(text, TextBlock.TextProperty, PokerCard.RankProperty);
                return text;
            }

            private static void BindToTemplate(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty templateProperty)
            {
                AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(templateProperty), null);
            }

            private static void BindClassToTemplate(StyledElement target, string className, AvaloniaProperty templateProperty)
            {
                StyledElementExtensions.BindClass(target, className, new TemplateBinding(templateProperty), null);
            }

            /// <summary>
            /// The root resources are searched first and the Application second, both under the
            /// application's current theme variant. The result is null when neither has the key or
            /// when there is no Application.
            /// </summary>
            private static object FindResource(IResourceProvider rootResources, string key)
            {
                var application = Application.Current;
                var theme = application?.ActualThemeVariant;
                object value;
                if (rootResources != null && rootResources.TryGetResource(key, theme, out value))
                {
                    return value;
                }
                if (application != null && application.TryGetResource(key, theme, out value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}

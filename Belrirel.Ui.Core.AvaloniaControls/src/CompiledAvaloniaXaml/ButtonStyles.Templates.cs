/*
 * Builds the trees behind the library's control templates and themes from a few helpers. Bound
 * ties a template element's property to the templated control with a TemplateBinding, and Named
 * names a part and registers it in the name scope the provider offers. ContentPart and ItemsPart
 * build the shared presenters. Theme wraps a builder in a ControlTheme whose template runs it with
 * a TemplateScope, so each applied template registers its parts in its own scope. Each Build
 * returns either a control tree or a theme.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using Belrirel.Ui.Core.AvaloniaControls;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// The template contents that the compiled styles build, each the plainest tree that shows its
    /// control's own content and properties, with the named parts its styles select.
    /// </summary>
    public partial class ButtonStyles
    {
        /// <summary>
        /// Returns target so calls nest inside object initializers; the TemplateBinding resolves
        /// only once the element sits in a template applied to a control that owns
        /// templateProperty.
        /// </summary>
        private static T Bound<T>(T target, AvaloniaProperty property, AvaloniaProperty templateProperty) where T : AvaloniaObject
        {
            target.Bind(property, new TemplateBinding(templateProperty));
            return target;
        }

        /// <summary>
        /// With a null provider, or one that offers no INameScope, the name is set but not
        /// registered, so lookups in the scope will not find the part.
        /// </summary>
        private static T Named<T>(IServiceProvider sp, T control, string name) where T : Control
        {
            control.Name = name;
            (sp?.GetService(typeof(INameScope)) as INameScope)?.Register(name, control);
            return control;
        }

        /// <summary>A ContentPresenter named PART_ContentPresenter showing the templated control's content and frame.</summary>
        private static ContentPresenter ContentPart(IServiceProvider sp)
        {
            // Every presenter gets the same name, so each builder here uses ContentPart at most
            // once per template to keep names unique in a scope.
            var presenter = Named(sp, new ContentPresenter(), "PART_ContentPresenter");
            Bound(presenter, ContentPresenter.ContentProperty, ContentControl.ContentProperty);
            Bound(presenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
            // Background, frame, padding and foreground are drawn by the presenter, so the
            // templated control's own values show even where no outer element binds them.
            Bound(presenter, ContentPresenter.BackgroundProperty, TemplatedControl.BackgroundProperty);
            Bound(presenter, ContentPresenter.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            Bound(presenter, ContentPresenter.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
            Bound(presenter, ContentPresenter.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
            Bound(presenter, ContentPresenter.PaddingProperty, TemplatedControl.PaddingProperty);
            Bound(presenter, ContentPresenter.ForegroundProperty, TemplatedControl.ForegroundProperty);
            Bound(presenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
            Bound(presenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
            return presenter;
        }

        /// <summary>
        /// The ItemsControl that owns the template supplies this presenter's items and panel.
        /// </summary>
        private static ItemsPresenter ItemsPart(IServiceProvider sp) => Named(sp, new ItemsPresenter(), "PART_ItemsPresenter");

        /// <summary>
        /// FuncControlTemplate calls the lambda with the templated control and this template
        /// instance's scope; the TemplateScope gets no fallback provider, so builders run through
        /// Theme receive only INameScope.
        /// </summary>
        private static ControlTheme Theme(Type targetType, Func<IServiceProvider, Control> build) => new(targetType)
        {
            Setters = { new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate((_, scope) => build(new TemplateScope(scope)))) },
        };

        /// <summary>Hands a template's own name scope to a builder, with any other service from the given provider.</summary>
        private sealed class TemplateScope(INameScope scope, IServiceProvider? provider = null) : IServiceProvider
        {
            /// <summary>
            /// Answers INameScope with the given scope and forwards any other type, returning null
            /// when there is no provider.
            /// </summary>
            public object? GetService(Type serviceType) => serviceType == typeof(INameScope) ? scope : provider?.GetService(serviceType);
        }

        /// <summary>Buttons with a class template show their content and frame only.</summary>
        private class ButtonPresenterTemplate
        {
            /// <summary>
            /// Static, so the derived classes below share it: SecondaryButtonTemplate.Build
            /// resolves to this method.
            /// </summary>
            public static object Build(IServiceProvider sp) => ContentPart(sp);
        }

        private sealed class SecondaryButtonTemplate : ButtonPresenterTemplate;
        private sealed class IconButtonTemplate : ButtonPresenterTemplate;
        private sealed class PillButtonTemplate : ButtonPresenterTemplate;
        private sealed class WhiteButtonTemplate : ButtonPresenterTemplate;

        /// <summary>AnimatedCircle: a ring in the foreground colour.</summary>
        private static class AnimatedCircleTemplateBuilder
        {
            /// <summary>
            /// Size and thickness are fixed; only the stroke colour follows the control.
            /// </summary>
            public static object Build(IServiceProvider sp) =>
                Bound(new Ellipse { Width = 24, Height = 24, StrokeThickness = 3 }, Shape.StrokeProperty, TemplatedControl.ForegroundProperty);
        }

        /// <summary>The "MaterialCard" theme: a Card's content in its inner border.</summary>
        private static class MaterialCardThemeBuilder
        {
            /// <summary>
            /// Returns a ControlTheme for Card, not a control; its template calls CardContent each
            /// time it is applied.
            /// </summary>
            public static object Build(IServiceProvider sp) => Theme(typeof(Card), CardContent);

            internal static Control CardContent(IServiceProvider sp)
            {
                // The border takes the card's CornerRadius and Padding, and the content presenter
                // inside it binds them as well.
                var border = Named(sp, new Border(), "PART_InnerBorder");
                Bound(border, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                Bound(border, Border.PaddingProperty, TemplatedControl.PaddingProperty);
                border.Child = ContentPart(sp);
                return border;
            }
        }

        /// <summary>The implicit Card theme, the same as "MaterialCard".</summary>
        private static class CardThemeBuilder
        {
            /// <summary>
            /// Shares CardContent with the MaterialCard theme, so a change there alters both.
            /// </summary>
            public static object Build(IServiceProvider sp) => Theme(typeof(Card), MaterialCardThemeBuilder.CardContent);
        }

        /// <summary>ComboGroupMatrix: 13 by 13 cells, each shaded by its hand class's weight.</summary>
        private static class ComboGroupMatrixTemplateBuilder
        {
            public static object Build(IServiceProvider sp)
            {
                // The UniformGrid fills row by row in the order of Cells. Each cell is 30 by 30,
                // so the grid is 390 square. The green border's opacity is the weight: 1 is full,
                // 0.5 is half, and 0 shows nothing. The tooltip shows WeightText.
                var items = new ItemsControl
                {
                    ItemsPanel = new FuncTemplate<Panel?>(() => new UniformGrid { Columns = 13, Rows = 13 }),
                    ItemTemplate = new FuncDataTemplate<ComboGroupCell>((cell, _) => new Grid
                    {
                        Width = 30,
                        Height = 30,
                        Children =
                        {
                            new Border { Background = Brushes.SeaGreen, [!Visual.OpacityProperty] = new Binding(nameof(ComboGroupCell.Weight)) },
                            new TextBlock
                            {
                                FontSize = 9,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center,
                                [!TextBlock.TextProperty] = new Binding(nameof(ComboGroupCell.ComboGroup)),
                                [!ToolTip.TipProperty] = new Binding(nameof(ComboGroupCell.WeightText)),
                            },
                        },
                    }),
                };
                // ItemsSource follows the matrix's Cells, so each rebuild of Cells redraws the
                // grid.
                return Bound(items, ItemsControl.ItemsSourceProperty, ComboGroupMatrix.CellsProperty);
            }
        }

        /// <summary>ComboMatrix: its items, each drawn by the cell template.</summary>
        private partial class ComboMatrixTemplateBuilder
        {
            public static object Build(IServiceProvider sp)
            {
                // Items wrap left to right; each gets a new control from
                // CellTemplateBuilder.Build, with a TemplateScope that gives the item's own name
                // scope and falls back to sp for other services.
                var items = new ItemsControl
                {
                    ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel()),
                    ItemTemplate = new FuncDataTemplate<object>((_, scope) => (Control)CellTemplateBuilder.Build(new TemplateScope(scope, sp))),
                };
                // ItemsSource passes straight through from the ComboMatrix.
                return Bound(items, ItemsControl.ItemsSourceProperty, ComboMatrix.ItemsSourceProperty);
            }
        }

        /// <summary>DialogBox: its content in a rounded frame.</summary>
        private static class DialogBoxTemplateBuilder
        {
            /// <summary>
            /// The border's fixed background and rounding sit behind the presenter, which still
            /// draws the DialogBox's own Background, frame and Padding.
            /// </summary>
            public static object Build(IServiceProvider sp) => new Border
            {
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(16),
                Background = new SolidColorBrush(0xFF2A2A2Au),
                Child = ContentPart(sp),
            };
        }

        /// <summary>LibraryButton: title, author and description above its content.</summary>
        private static class LibraryButtonTemplateBuilder
        {
            /// <summary>
            /// Only the title is semi-bold and only the description wraps; the content comes last.
            /// </summary>
            public static object Build(IServiceProvider sp) => new Border
            {
                Padding = new Thickness(8),
                Child = new StackPanel
                {
                    Children =
                    {
                        Bound(new TextBlock { FontWeight = FontWeight.SemiBold }, TextBlock.TextProperty, LibraryButton.TitleProperty),
                        Bound(new TextBlock(), TextBlock.TextProperty, LibraryButton.AuthorProperty),
                        Bound(new TextBlock { TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, LibraryButton.DescriptionProperty),
                        ContentPart(sp),
                    },
                },
            };
        }

        /// <summary>LoadingAnimation: an active circle above its caption.</summary>
        private static class LoadingAnimationTemplateBuilder
        {
            /// <summary>
            /// The circle carries the is-active class for styles to select and has its own
            /// RotateTransform; the caption follows LoadingAnimation.Text.
            /// </summary>
            public static object Build(IServiceProvider sp) => new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
                {
                    new AnimatedCircle { Classes = { "is-active" }, RenderTransform = new RotateTransform() },
                    Bound(new TextBlock { HorizontalAlignment = HorizontalAlignment.Center }, TextBlock.TextProperty, LoadingAnimation.TextProperty),
                },
            };
        }

        /// <summary>PokerChipsWithText: a chip and its text, shown only when there is a value.</summary>
        private static class PokerChipsWithTextTemplateBuilder
        {
            /// <summary>
            /// Visibility is bound on the whole panel, so chip and text hide together when HasValue
            /// is false.
            /// </summary>
            public static object Build(IServiceProvider sp) => Bound(new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    new Ellipse { Width = 12, Height = 12, Fill = Brushes.Goldenrod, Stroke = Brushes.White, StrokeThickness = 1 },
                    Bound(new TextBlock(), TextBlock.TextProperty, PokerChipsWithText.TextProperty),
                },
            }, Visual.IsVisibleProperty, PokerChipsWithText.HasValueProperty);
        }

        /// <summary>The implicit ListBoxItem theme: its content with the "ListBoxItemPadding" padding.</summary>
        private static class ListBoxItemThemeBuilder
        {
            public static object Build(IServiceProvider sp)
            {
                // Padding comes from the ListBoxItemPadding dynamic resource, so it follows that
                // resource wherever it is defined or changed.
                var theme = Theme(typeof(ListBoxItem), ContentPart);
                theme.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new DynamicResourceExtension("ListBoxItemPadding")));
                return theme;
            }
        }

        /// <summary>SelectableButtonsControl: its items.</summary>
        private static class SelectableButtonsControlTemplateBuilder
        {
            /// <summary>
            /// The border draws nothing itself; the presenter lays out items in the control's
            /// ItemsPanel.
            /// </summary>
            public static object Build(IServiceProvider sp) => new Border { Child = ItemsPart(sp) };
        }

        /// <summary>The "SpinnerSvg" image.</summary>
        private static class SpinnerSvgBuilder
        {
            /// <summary>
            /// The SVG is loaded from the library's assets each time Build runs, with no base URI
            /// since the path is absolute.
            /// </summary>
            public static object Build(IServiceProvider sp) => new SvgImage
            {
                Source = SvgSource.Load("avares://Belrirel.Ui.Core.AvaloniaControls/Assets/Images/spinner.svg", null),
            };
        }

        /// <summary>The implicit Spinner theme: the "SpinnerSvg" image.</summary>
        private static class SpinnerThemeBuilder
        {
            /// <summary>
            /// Fully qualified because Avalonia.Controls also has a Spinner type; the image source
            /// is the SpinnerSvg resource, looked up dynamically.
            /// </summary>
            public static object Build(IServiceProvider sp) => Theme(typeof(Belrirel.Ui.Core.AvaloniaControls.Spinner), _ => new Image
            {
                Width = 32,
                Height = 32,
                [!Image.SourceProperty] = new DynamicResourceExtension("SpinnerSvg"),
            });
        }

        /// <summary>SpinningCard: a card back.</summary>
        private static class SpinningCardTemplateBuilder
        {
            /// <summary>
            /// A fixed 46 by 65 rounded card with a white 2 pixel edge; nothing binds to the
            /// SpinningCard's own properties, so its Background or size settings do not change it.
            /// </summary>
            public static object Build(IServiceProvider sp) => new Border
            {
                Width = 46,
                Height = 65,
                CornerRadius = new CornerRadius(6),
                Background = new SolidColorBrush(0xFF808080u),
                BorderBrush = Brushes.White,
                BorderThickness = new Thickness(2),
            };
        }

        /// <summary>StrategyLegend: its items.</summary>
        private static class StrategyLegendTemplateBuilder
        {
            /// <summary>
            /// The ItemsPresenter is the whole template, with no frame or background.
            /// </summary>
            public static object Build(IServiceProvider sp) => ItemsPart(sp);
        }
    }
}

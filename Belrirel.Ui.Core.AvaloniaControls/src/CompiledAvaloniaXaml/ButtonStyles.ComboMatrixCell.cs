/*
 * Builds the visual tree for one cell of a combo matrix as a two-row grid, entirely in code. Build
 * creates the root and adds three children in a fixed order: a badge showing two cards, an area
 * showing action and value text, and a transparent overlay that carries a tooltip table. Every
 * fixed property goes through SetTemplateValue at template priority, while the changing content
 * comes from bindings against the cell's data context (Card1Rank, Actions, Freqs, and so on). The
 * optional name scope from the service provider is passed only to the values area, which registers
 * the "actionsVb" element.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Belrirel.Ui.Core.AvaloniaControls;

namespace CompiledAvaloniaXaml
{
#pragma warning disable 1591
    public partial class ButtonStyles
    {
        private partial class ComboMatrixTemplateBuilder
        {
            private partial class CellTemplateBuilder
            {
                private const string SourceUri = "avares://Belrirel.Ui.Core.AvaloniaControls/ComboMatrix.axaml";
                private const string SuitColorConverterKey = "CardSuitToColorConverter";

                /// <summary>
                /// The provider may be null, and then so is the name scope; only the values area
                /// uses it. The overlay is added last so it sits above the badge and values area
                /// and is the element the pointer hits for the tooltip.
                /// </summary>
                public static object Build(IServiceProvider prov)
                {
                    var nameScope = prov?.GetService(typeof(INameScope)) as INameScope;

                    var root = new Grid();
                    SetTemplateValue(root, Layoutable.MarginProperty, new Thickness(0, 0, 0, 0));
                    root.RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(1, GridUnitType.Star)),
                    };

                    root.Children.Add(CreateCardsBadge(prov));
                    root.Children.Add(CreateValuesArea(nameScope));
                    root.Children.Add(CreateTooltipOverlay());

                    return root;
                }

                /// <summary>
                /// Returns a rounded, padded badge in row 0 (the Auto row) that holds one text
                /// block of four runs with a plain space between the two cards. For example, the
                /// runs read Card1Rank, Card1Suit, a space, then Card2Rank and Card2Suit.
                /// </summary>
                private static Border CreateCardsBadge(IServiceProvider prov)
                {
                    var border = new Border();
                    SetTemplateValue(border, Layoutable.MarginProperty, new Thickness(5, 5, 0, 0));
                    SetTemplateValue(border, Decorator.PaddingProperty, new Thickness(1, 1, 1, 1));
                    SetTemplateValue(border, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    SetTemplateValue(border, Border.BackgroundProperty, new ImmutableSolidColorBrush(0x55FFFFFFu));
                    SetTemplateValue(border, Border.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8));

                    var textBlock = new TextBlock();
                    border.Child = textBlock;
                    // The text block takes its font family from the templated parent, but each
                    // suit run replaces it with its own family.
                    textBlock.Bind(TextBlock.FontFamilyProperty, (IBinding)new TemplateBinding(TemplatedControl.FontFamilyProperty));
                    SetTemplateValue(textBlock, TextBlock.FontSizeProperty, 10d);
                    SetTemplateValue(textBlock, TextBlock.FontWeightProperty, FontWeight.SemiBold);

                    textBlock.Inlines.Add(CreateCardRun(prov, "Card1Rank", "Card1Suit", false));
                    textBlock.Inlines.Add(CreateCardRun(prov, "Card1Suit", "Card1Suit", true));
                    textBlock.Inlines.Add(" ");
                    textBlock.Inlines.Add(CreateCardRun(prov, "Card2Rank", "Card2Suit", false));
                    textBlock.Inlines.Add(CreateCardRun(prov, "Card2Suit", "Card2Suit", true));

                    return border;
                }

                /// <summary>
                /// Each run's text comes from textPath and its color from suitPath through the
                /// shared converter. The rank runs pass their own card's suit path, so a rank is
                /// drawn in the same color as its suit symbol. Only runs with useDefaultFont set
                /// (the suit runs) get the "Default" family resolved against SourceUri.
                /// </summary>
                private static Run CreateCardRun(IServiceProvider prov, string textPath, string suitPath, bool useDefaultFont)
                {
                    var run = new Run();
                    if (useDefaultFont)
                    {
                        SetTemplateValue(run, TextElement.FontFamilyProperty, new FontFamily(new Uri(SourceUri), "Default"));
                    }
                    SetTemplateValue(run, TextElement.FontWeightProperty, FontWeight.SemiBold);

                    // The converter is looked up by key through the provider each time a run is
                    // created, so each of the four runs performs its own lookup.
                    var suitColorConverter = (IValueConverter)new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(SuitColorConverterKey).ProvideValue(prov);
                    run.Bind(TextElement.ForegroundProperty, new Binding(suitPath) { Converter = suitColorConverter });
                    run.Bind(Run.TextProperty, new Binding(textPath));
                    return run;
                }

                /// <summary>
                /// Returns row 1 of the root as two equal star columns along the bottom. The left
                /// column holds the Actions text and the right column holds DisplayValues. Both are
                /// wrapped in DownOnly viewboxes, so the text can shrink to fit its column but is
                /// never enlarged.
                /// </summary>
                private static Grid CreateValuesArea(INameScope nameScope)
                {
                    var grid = new Grid();
                    SetTemplateValue(grid, Grid.RowProperty, 1);
                    SetTemplateValue(grid, Layoutable.MarginProperty, new Thickness(5, 5, 5, 5));
                    SetTemplateValue(grid, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                    SetTemplateValue(grid, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                    grid.ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    };

                    var actionsViewbox = new Viewbox();
                    grid.Children.Add(actionsViewbox);
                    // The name is set on the element and also registered in the name scope when
                    // one exists, so lookups by "actionsVb" work only when the provider supplied a
                    // scope.
                    actionsViewbox.Name = "actionsVb";
                    nameScope?.Register("actionsVb", actionsViewbox);
                    SetTemplateValue(actionsViewbox, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    SetTemplateValue(actionsViewbox, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                    SetTemplateValue(actionsViewbox, Viewbox.StretchDirectionProperty, StretchDirection.DownOnly);

                    var actionsLabel = CreateValueLabel("Actions");
                    BindForegroundToMatrix(actionsLabel);
                    actionsViewbox.Child = actionsLabel;

                    var valuesViewbox = new Viewbox();
                    grid.Children.Add(valuesViewbox);
                    SetTemplateValue(valuesViewbox, Grid.ColumnProperty, 1);
                    SetTemplateValue(valuesViewbox, Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    SetTemplateValue(valuesViewbox, Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                    SetTemplateValue(valuesViewbox, Viewbox.StretchDirectionProperty, StretchDirection.DownOnly);

                    var valuesGrid = new Grid();
                    valuesViewbox.Child = valuesGrid;

                    // This second Actions label shares a cell with DisplayValues and has a brush
                    // whose alpha byte is zero, so it is never seen. It still counts when the
                    // inner grid is measured, so the right-hand viewbox's content is always at
                    // least as large as the actions text.
                    var sizingLabel = CreateValueLabel("Actions");
                    SetTemplateValue(sizingLabel, TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu));
                    valuesGrid.Children.Add(sizingLabel);

                    var displayValuesLabel = CreateValueLabel("DisplayValues");
                    BindForegroundToMatrix(displayValuesLabel);
                    valuesGrid.Children.Add(displayValuesLabel);

                    return grid;
                }

                /// <summary>
                /// Returns a label at font size 20 with no margin whose content is bound to
                /// contentPath on the data context. Callers set the foreground themselves.
                /// </summary>
                private static Label CreateValueLabel(string contentPath)
                {
                    var label = new Label();
                    SetTemplateValue(label, Layoutable.MarginProperty, new Thickness(0, 0, 0, 0));
                    label.Bind(ContentControl.ContentProperty, new Binding(contentPath));
                    SetTemplateValue(label, TemplatedControl.FontSizeProperty, 20d);
                    return label;
                }

                /// <summary>
                /// The binding walks up the visual tree to the nearest ComboMatrix and uses its
                /// Foreground. The visible text therefore follows the matrix's color rather than
                /// any foreground set on an element in between.
                /// </summary>
                private static void BindForegroundToMatrix(Label label)
                {
                    label.Bind(TemplatedControl.ForegroundProperty, new Binding("Foreground")
                    {
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ComboMatrix) }
                    });
                }

                /// <summary>
                /// The overlay's spans of 20 go past the root's two rows, so the grid clamps them
                /// and the overlay covers the whole cell. The transparent background makes it
                /// respond to hit tests across its full area, which the tooltip needs.
                /// </summary>
                private static Grid CreateTooltipOverlay()
                {
                    var overlay = new Grid();
                    SetTemplateValue(overlay, Grid.RowSpanProperty, 20);
                    SetTemplateValue(overlay, Grid.ColumnSpanProperty, 20);
                    SetTemplateValue(overlay, Panel.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu));

                    // The tooltip content is a three-column grid. Row 0 holds the fixed headers
                    // Action, Frequency and EV, and row 1 holds the bound Actions, Freqs and Evs
                    // values. Every column after the first has a 5-unit left margin.
                    var tip = new Grid();
                    SetTemplateValue(overlay, ToolTip.TipProperty, tip);
                    tip.ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                        new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                        new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                    };
                    tip.RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(1, GridUnitType.Star)),
                        new RowDefinition(new GridLength(1, GridUnitType.Star)),
                    };

                    var actionHeader = new Label();
                    SetTemplateValue(actionHeader, ContentControl.ContentProperty, "Action");
                    tip.Children.Add(actionHeader);

                    var frequencyHeader = new Label();
                    SetTemplateValue(frequencyHeader, Grid.ColumnProperty, 1);
                    SetTemplateValue(frequencyHeader, Layoutable.MarginProperty, new Thickness(5, 0, 0, 0));
                    SetTemplateValue(frequencyHeader, ContentControl.ContentProperty, "Frequency");
                    tip.Children.Add(frequencyHeader);

                    var evHeader = new Label();
                    SetTemplateValue(evHeader, Grid.ColumnProperty, 2);
                    SetTemplateValue(evHeader, Layoutable.MarginProperty, new Thickness(5, 0, 0, 0));
                    SetTemplateValue(evHeader, ContentControl.ContentProperty, "EV");
                    tip.Children.Add(evHeader);

                    var actionsValue = new Label();
                    SetTemplateValue(actionsValue, Grid.RowProperty, 1);
                    actionsValue.Bind(ContentControl.ContentProperty, new Binding("Actions"));
                    tip.Children.Add(actionsValue);

                    var frequenciesValue = new Label();
                    SetTemplateValue(frequenciesValue, Grid.RowProperty, 1);
                    SetTemplateValue(frequenciesValue, Grid.ColumnProperty, 1);
                    SetTemplateValue(frequenciesValue, Layoutable.MarginProperty, new Thickness(5, 0, 0, 0));
                    // When Freqs is a number, P0 shows it as a whole percent. For example, 0.25 is
                    // displayed as 25%, with the exact form depending on the current culture.
                    frequenciesValue.Bind(ContentControl.ContentProperty, new Binding("Freqs") { StringFormat = "P0" });
                    tip.Children.Add(frequenciesValue);

                    var evsValue = new Label();
                    SetTemplateValue(evsValue, Grid.RowProperty, 1);
                    SetTemplateValue(evsValue, Grid.ColumnProperty, 2);
                    SetTemplateValue(evsValue, Layoutable.MarginProperty, new Thickness(5, 0, 0, 0));
                    evsValue.Bind(ContentControl.ContentProperty, new Binding("Evs"));
                    tip.Children.Add(evsValue);

                    return overlay;
                }

                /// <summary>
                /// Sets a value at template priority, which is below a local value. A value set
                /// directly on these elements at run time therefore takes precedence over the
                /// defaults written here.
                /// </summary>
                private static void SetTemplateValue<T>(AvaloniaObject target, StyledProperty<T> property, T value)
                {
                    target.SetValue(property, value, BindingPriority.Template);
                }
            }
        }
    }
#pragma warning restore 1591
}

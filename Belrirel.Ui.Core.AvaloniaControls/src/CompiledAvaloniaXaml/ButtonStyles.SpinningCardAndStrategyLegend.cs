/*
 * Fills Styles roots with one style each: SpinningCard gets two endless animations and a template,
 * and StrategyLegend gets a template only. Each Populate method works on a root the caller
 * supplies, and its Create twin makes a new Styles and fills it. The context built first carries
 * the outer provider, the provider singleton and the asset URI. It is handed to the deferred
 * template factory, so the template builders run with it each time a control's template is
 * applied.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using Belrirel.Ui.Core.AvaloniaControls;

namespace CompiledAvaloniaXaml
{
    public partial class ButtonStyles
    {
        public static void PopulateSpinningCardStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { SpinningCardProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/SpinningCard.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // OfType matches the exact type, so classes derived from SpinningCard do not get this
            // style.
            var style = new Style(x => Selectors.OfType(x, typeof(SpinningCard)));
            var spinAnimation = new Animation();
            spinAnimation.IterationCount = IterationCount.Infinite;
            spinAnimation.Duration = TimeSpan.FromSeconds(1.5);
            var spinStart = new KeyFrame();
            // The angle and scale setters act on the RotateTransform and ScaleTransform that
            // SpinningCard puts in its RenderTransform group.
            spinStart.Setters.Add(new Setter{
                Property = RotateTransform.AngleProperty, Value = 0.0d});
            // Cues are parsed with the invariant culture so the percent text reads the same under
            // any locale; 0% and 100% bound each 1.5 second turn from 0 to 360 degrees.
            spinStart.Cue = Cue.Parse("0%", CultureInfo.InvariantCulture);
            spinAnimation.Children.Add(spinStart);
            var spinEnd = new KeyFrame();
            spinEnd.Setters.Add(new Setter{
                Property = Visual.OpacityProperty, Value = 1.0d});
            spinEnd.Setters.Add(new Setter{
                Property = RotateTransform.AngleProperty, Value = 360.0d});
            spinEnd.Cue = Cue.Parse("100%", CultureInfo.InvariantCulture);
            spinAnimation.Children.Add(spinEnd);
            style.Animations.Add(spinAnimation);
            var pulseAnimation = new Animation();
            pulseAnimation.IterationCount = IterationCount.Infinite;
            // AlternateReverse runs the first pass backwards, so the card grows from half size to
            // full in the first second, shrinks back in the next, and keeps alternating.
            pulseAnimation.PlaybackDirection = PlaybackDirection.AlternateReverse;
            pulseAnimation.Duration = TimeSpan.FromSeconds(1);
            var pulseStart = new KeyFrame();
            pulseStart.Setters.Add(new Setter{
                Property = ScaleTransform.ScaleXProperty, Value = 1.0d});
            pulseStart.Setters.Add(new Setter{
                Property = ScaleTransform.ScaleYProperty, Value = 1.0d});
            pulseStart.Cue = Cue.Parse("0%", CultureInfo.InvariantCulture);
            pulseAnimation.Children.Add(pulseStart);
            var pulseEnd = new KeyFrame();
            pulseEnd.Setters.Add(new Setter{
                Property = ScaleTransform.ScaleXProperty, Value = 0.5d});
            pulseEnd.Setters.Add(new Setter{
                Property = ScaleTransform.ScaleYProperty, Value = 0.5d});
            pulseEnd.Cue = Cue.Parse("100%", CultureInfo.InvariantCulture);
            pulseAnimation.Children.Add(pulseEnd);
            style.Animations.Add(pulseAnimation);
            // The factory takes the context now but calls SpinningCardTemplateBuilder.Build only
            // when the template is applied, once for each SpinningCard.
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(SpinningCardTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
        }
        public static Styles CreateSpinningCardStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateSpinningCardStyles(sp, rootInstance);
            return rootInstance;
        }
        public static void PopulateStrategyLegendStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { StrategyLegendProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/StrategyLegend.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // Each PushParent is matched by a PopParent below in reverse order, so the stack is
            // empty again when the method returns; while an object is on top, it is the
            // TargetObject that markup extensions see.
            context.PushParent(rootInstance);
            var style = new Style();
            context.PushParent(style);
            style.Selector = Selectors.OfType(null, typeof(StrategyLegend));
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // The deferred factory is made while the template is the innermost parent.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(StrategyLegendTemplateBuilder.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);
            context.PopParent();
            rootInstance.Add(style);
            context.PopParent();
        }
        public static Styles CreateStrategyLegendStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateStrategyLegendStyles(sp, rootInstance);
            return rootInstance;
        }
    }
}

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
        public static void PopulateSpinningCardStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var __xamlIlSp = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp, new object[] { SpinningCardTemplateClosure.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/SpinningCard.axaml");
            __xamlIlSp.RootObject = rootInstance;
            __xamlIlSp.IntermediateRoot = rootInstance;
            var __resourceDictionary2 = 
            rootInstance
            ;
            // OfType matches SpinningCard exactly, not types derived from it.
            var __style1 = new global::Avalonia.Styling.Style(x => global::Avalonia.Styling.Selectors.OfType(x, typeof(global::Belrirel.Ui.Core.AvaloniaControls.SpinningCard)));
            var __animation1 = new global::Avalonia.Animation.Animation();
            // Runs alongside the pulse animation. The 1.5 s spin and the 2 s pulse line up again
            // only every 6 s.
            __animation1.IterationCount = global::Avalonia.Animation.IterationCount.Infinite;
            __animation1.Duration = global::System.TimeSpan.FromSeconds(1.5);
            var __animation1_Children = __animation1.Children;
            var __keyFrame1 = new global::Avalonia.Animation.KeyFrame();
            __keyFrame1.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = RotateTransform.AngleProperty, Value = 0.0d});
            __keyFrame1.Cue = global::Avalonia.Animation.Cue.Parse("0%", CultureInfo.InvariantCulture);
            __animation1_Children.Add(__keyFrame1);
            var __keyFrame2 = new global::Avalonia.Animation.KeyFrame();
            __keyFrame2.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = Visual.OpacityProperty, Value = 1.0d});
            __keyFrame2.Setters.Add(new global::Avalonia.Styling.Setter{
                // 360 degrees is the same angle as 0, so each loop ends where the next begins
                // without a visible jump. The 0% key frame sets no opacity, so only the end of
                // each loop sets it.
                Property = RotateTransform.AngleProperty, Value = 360.0d});
            __keyFrame2.Cue = global::Avalonia.Animation.Cue.Parse("100%", CultureInfo.InvariantCulture);
            __animation1_Children.Add(__keyFrame2);
            __style1.Animations.Add(__animation1);
            var __animation2 = new global::Avalonia.Animation.Animation();
            __animation2.IterationCount = global::Avalonia.Animation.IterationCount.Infinite;
            // AlternateReverse starts each run from the 100% key frame, so the pulse goes 0.5 →
            // 1.0 in the first second and 1.0 → 0.5 in the next. One full pulse takes 2 s.
            __animation2.PlaybackDirection = global::Avalonia.Animation.PlaybackDirection.AlternateReverse;
            __animation2.Duration = global::System.TimeSpan.FromSeconds(1);
            var __animation2_Children = __animation2.Children;
            var __keyFrame3 = new global::Avalonia.Animation.KeyFrame();
            __keyFrame3.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = ScaleTransform.ScaleXProperty, Value = 1.0d});
            __keyFrame3.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = ScaleTransform.ScaleYProperty, Value = 1.0d});
            __keyFrame3.Cue = global::Avalonia.Animation.Cue.Parse("0%", CultureInfo.InvariantCulture);
            __animation2_Children.Add(__keyFrame3);
            var __keyFrame4 = new global::Avalonia.Animation.KeyFrame();
            __keyFrame4.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = ScaleTransform.ScaleXProperty, Value = 0.5d});
            __keyFrame4.Setters.Add(new global::Avalonia.Styling.Setter{
                Property = ScaleTransform.ScaleYProperty, Value = 0.5d});
            __keyFrame4.Cue = global::Avalonia.Animation.Cue.Parse("100%", CultureInfo.InvariantCulture);
            __animation2_Children.Add(__keyFrame4);
            __style1.Animations.Add(__animation2);
            __style1.Add(new global::Avalonia.Styling.Setter(
            ) {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    // The template body is built through SpinningCardTemplateBuilder each time the
                    // template is applied, so every card gets its own visual tree.
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(new global::System.Func<global::System.IServiceProvider, object>(SpinningCardTemplateBuilder.Build), __xamlIlSp)
                    , 
                }
                ,
            }
            )
;
            __resourceDictionary2.Add(__style1);
        }
        /// <summary>
        /// Builds a fresh Styles. The Populate methods instead append to an existing instance, so
        /// calling them twice on one instance adds the style twice.
        /// </summary>
        public static global::Avalonia.Styling.Styles CreateSpinningCardStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateSpinningCardStyles(sp, rootInstance);
            return rootInstance;
        }
        public static void PopulateStrategyLegendStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var __xamlIlSp = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp, new object[] { StrategyLegendTemplateClosure.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/StrategyLegend.axaml");
            __xamlIlSp.RootObject = rootInstance;
            __xamlIlSp.IntermediateRoot = rootInstance;
            var __p0 = 
            rootInstance
            ;
            // Every PushParent here must be matched by a PopParent in reverse order. There are
            // four of each, so the parent stack the template builder sees stays consistent.
            __xamlIlSp.PushParent(__p0);
            var __resourceDictionary1 = 
            __p0
            ;
            var __style = new global::Avalonia.Styling.Style();
            __xamlIlSp.PushParent(__style);
            // A null previous selector makes this a bare type selector. It matches StrategyLegend
            // exactly.
            __style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.StrategyLegend));
            var __setter = new global::Avalonia.Styling.Setter();
            __xamlIlSp.PushParent(__setter);
            __setter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var __controlTemplate = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            __xamlIlSp.PushParent(__controlTemplate);
            __controlTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(new global::System.Func<global::System.IServiceProvider, object>(StrategyLegendTemplateBuilder.Build), __xamlIlSp);
            // The template is popped before it becomes the setter's value, so the setter is again
            // the current parent.
            __xamlIlSp.PopParent();__setter.Value = __controlTemplate;
            __xamlIlSp.PopParent();
            __style.Add(__setter);
            __xamlIlSp.PopParent();__resourceDictionary1.Add(__style);
            __xamlIlSp.PopParent();
        }
        public static global::Avalonia.Styling.Styles CreateStrategyLegendStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateStrategyLegendStyles(sp, rootInstance);
            return rootInstance;
        }
    }
}

/*
 * Builds Avalonia style and resource objects for the custom controls, with one Populate and Create
 * pair per avares markup URI. Each Populate method opens a XamlIlContext from the service
 * provider, a provider singleton and that URI. It points the context's roots at the caller's
 * Styles or ResourceDictionary, appends type-selected styles or deferred entries, then completes
 * the context's name scope. Control templates, themes and the spinner graphic are not built here:
 * each builder is wrapped in a deferred factory with the captured context and runs later. Each
 * Create method only allocates a fresh root, hands it to the matching Populate and returns it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Belrirel.Ui.Core.AvaloniaControls;

namespace CompiledAvaloniaXaml
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ButtonStyles
    {
        /// <summary>
        /// Appends one style to rootInstance that matches AnimatedCircle controls carrying the
        /// is-active class and gives them a looping rotation animation plus a control template.
        /// When the class is removed the style stops matching, so both the animation and this
        /// template stop applying. Existing entries in rootInstance are kept, since the style is
        /// added rather than replacing anything.
        /// </summary>
        public static void PopulateAnimatedCircleStyles(IServiceProvider sp, Styles rootInstance)
        {
            // The provider array and the avares URI are handed to the context, which the deferred
            // builders receive later; the URI serves as the base for resolving relative references
            // made through this context.
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { AnimatedCircleProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/AnimatedCircle.axaml");
            // Both roots point at the caller's instance, so lookups through the context reach the
            // object being filled rather than a separate one.
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // Each push here is matched by one pop below (root, style, setter, template: four of
            // each), so the parent stack is back to where it started before the name scope is
            // completed.
            context.PushParent(rootInstance);
            var style = new Style();
            context.PushParent(style);
            // OfType with a null previous selector matches the AnimatedCircle type on its own, and
            // Class adds the is-active condition; a control without that class gets neither the
            // animation nor this template.
            style.Selector = Selectors.Class(Selectors.OfType(null, typeof(AnimatedCircle)), "is-active");
            // The animation belongs to the style, so each matching AnimatedCircle runs it
            // independently while it carries the class.
            style.Animations.Add(new Animation()
            {
                // The cycle repeats until the style stops applying.
                IterationCount = IterationCount.Infinite,
                Duration = TimeSpan.FromSeconds(1.5),
                Children =
                {
                    new KeyFrame()
                    {
                        // Cues are parsed with the invariant culture so the percentage text is
                        // read the same under any user locale.
                        Cue = Cue.Parse("0%", CultureInfo.InvariantCulture),
                        Setters =
                        {
                            new Setter()
                            {
                                Property = RotateTransform.AngleProperty,
                                Value = 0d,
                            },
                        },
                    },
                    new KeyFrame()
                    {
                        // At 0% the angle is 0 and at 100% it is 360, which
                        // is the same visual position, so looping gives a
                        // seamless turn with no jump. One cycle is
                        // 1.5 seconds per full turn, or 240 degrees per second.
                        Cue = Cue.Parse("100%", CultureInfo.InvariantCulture),
                        Setters =
                        {
                            new Setter()
                            {
                                // This last frame carries two setters, opacity 1 and the final
                                // angle, and both are reached at the 1.5 second mark of each
                                // cycle.
                                Property = Visual.OpacityProperty,
                                Value = 1d,
                            },
                            new Setter()
                            {
                                Property = RotateTransform.AngleProperty,
                                Value = 360d,
                            },
                        },
                    },
                },
            });
            // The template setter is built step by step: each object is pushed as a parent while
            // it is configured, then popped once it is attached to its owner.
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // The factory wraps AnimatedCircleTemplateBuilder.Build together with this context, so
            // no template visuals are created now; they are built later, when the template is
            // built for a control.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(AnimatedCircleTemplateBuilder.Build, context);
            // Pops run in reverse push order: template, then setter, then style, then root.
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);
            context.PopParent();
            // The style is added to the root only after its selector, animation and template
            // setter are all set.
            rootInstance.Add(style);
            context.PopParent();
            // Completing the name scope stops further registrations in it, so it comes after
            // everything in this method is built and every parent is popped.
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new Styles holding exactly what PopulateAnimatedCircleStyles appends; call
        /// Populate directly to fill an existing collection instead.
        /// </summary>
        public static Styles CreateAnimatedCircleStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateAnimatedCircleStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Adds two deferred entries to rootInstance, one under the string key MaterialCard and one
        /// under the Card type; neither value is created until it is first looked up.
        /// </summary>
        public static void PopulateCardResources(IServiceProvider sp, ResourceDictionary rootInstance)
        {
            var context = new XamlIlContext.Context<ResourceDictionary>(sp, new object[] { CardProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/Card.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            // A string key is found only by lookups that ask for MaterialCard by that exact name.
            rootInstance.AddDeferred("MaterialCard", XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(MaterialCardThemeBuilder.Build, context));
            // Keying by typeof(Card) lets a lookup that uses the control type as its key resolve
            // to this entry, which CardThemeBuilder.Build creates on first access.
            rootInstance.AddDeferred(typeof(Card), XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(CardThemeBuilder.Build, context));
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        public static ResourceDictionary CreateCardResources(IServiceProvider sp)
        {
            var rootInstance = new ResourceDictionary();
            PopulateCardResources(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one style that matches every ComboGroupMatrix, with no class condition and no
        /// animation. The style and its setter are built with object initializers, and this method
        /// never pushes or pops parents.
        /// </summary>
        public static void PopulateComboGroupMatrixStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { ComboGroupMatrixProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/ComboGroupMatrix.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            var style = new Style()
            {
                Selector = Selectors.OfType(null, typeof(ComboGroupMatrix)),
            };
            // The template's content is a deferred factory over
            // ComboGroupMatrixTemplateBuilder.Build, so no visuals exist until a control applies
            // the template.
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(ComboGroupMatrixTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateComboGroupMatrixStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateComboGroupMatrixStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one style giving every ComboMatrix a red foreground and a control template; it
        /// uses the same four-push, four-pop sequence as the AnimatedCircle style.
        /// </summary>
        public static void PopulateComboMatrixStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { ComboMatrixProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/ComboMatrix.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            var style = new Style();
            context.PushParent(style);
            // With no class condition the style matches every ComboMatrix instance, so the red
            // foreground holds unless a more specific style or a local value on the control
            // overrides it.
            style.Selector = Selectors.OfType(null, typeof(ComboMatrix));
            style.Add(new Setter()
            {
                // The brush is an immutable solid red; being immutable, one instance can be shared
                // by every ComboMatrix the style matches.
                Property = TemplatedControl.ForegroundProperty,
                Value = new ImmutableSolidColorBrush(Colors.Red),
            });
            // The foreground setter is added before this template setter; both belong to the same
            // style and apply whenever it matches.
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // Template visuals come later from ComboMatrixTemplateBuilder.Build, which runs with
            // this context.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(ComboMatrixTemplateBuilder.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);
            context.PopParent();
            rootInstance.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateComboMatrixStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateComboMatrixStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one unconditional template style for DialogBox, built with object initializers
        /// and without any parent pushes.
        /// </summary>
        public static void PopulateDialogBoxStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { DialogBoxProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/DialogBox.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // Matching on the type alone means every DialogBox gets this template regardless of
            // its classes.
            var style = new Style()
            {
                Selector = Selectors.OfType(null, typeof(DialogBox)),
            };
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(DialogBoxTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateDialogBoxStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateDialogBoxStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one unconditional template style for LibraryButton, built with object
        /// initializers and without parent pushes.
        /// </summary>
        public static void PopulateLibraryButtonStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { LibraryButtonProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/LibraryButton.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // No class condition, so every LibraryButton gets the template that
            // LibraryButtonTemplateBuilder.Build produces.
            var style = new Style()
            {
                Selector = Selectors.OfType(null, typeof(LibraryButton)),
            };
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(LibraryButtonTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateLibraryButtonStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateLibraryButtonStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one style for LoadingAnimation that, like AnimatedCircle, needs the is-active
        /// class, but carries only a template and no animation.
        /// </summary>
        public static void PopulateLoadingAnimationStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { LoadingAnimationProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/LoadingAnimation.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            var style = new Style();
            context.PushParent(style);
            // A LoadingAnimation without is-active gets no template from this style; adding the
            // class makes the template apply, and removing it stops it.
            style.Selector = Selectors.Class(Selectors.OfType(null, typeof(LoadingAnimation)), "is-active");
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // Template content is produced later by LoadingAnimationTemplateBuilder.Build with
            // this context.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(LoadingAnimationTemplateBuilder.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);
            context.PopParent();
            rootInstance.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateLoadingAnimationStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateLoadingAnimationStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one unconditional template style for PokerCard, using the push and pop sequence
        /// with four pushes matched by four pops.
        /// </summary>
        public static void PopulatePokerCardStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { PokerCardProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/PokerCard.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            var style = new Style();
            context.PushParent(style);
            // No class condition, so every PokerCard gets this template.
            style.Selector = Selectors.OfType(null, typeof(PokerCard));
            var templateSetter = new Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(PokerCardTemplateBuilder.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Add(templateSetter);
            context.PopParent();
            rootInstance.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreatePokerCardStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulatePokerCardStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one unconditional template style for PokerChipsWithText, built with object
        /// initializers and without parent pushes.
        /// </summary>
        public static void PopulatePokerChipsWithTextStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { PokerChipsWithTextProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/PokerChipsWithText.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // Every PokerChipsWithText matches, and its template visuals come from
            // PokerChipsWithTextTemplateBuilder.Build when applied.
            var style = new Style()
            {
                Selector = Selectors.OfType(null, typeof(PokerChipsWithText)),
            };
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(PokerChipsWithTextTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreatePokerChipsWithTextStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulatePokerChipsWithTextStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Internal, unlike the other Populate methods, so code outside this assembly cannot call
        /// it directly. It adds one value stored at once and one deferred entry.
        /// </summary>
        internal static void PopulateListBoxItemResources(IServiceProvider sp, ResourceDictionary rootInstance)
        {
            var context = new XamlIlContext.Context<ResourceDictionary>(sp, new object[] { ListBoxItemProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/ResourceDictionary1.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            // Thickness arguments run left, top, right and bottom, so this padding is 12 on both
            // sides, 9 on top and 12 at the bottom. Unlike the deferred entry after it, the value
            // is stored immediately.
            rootInstance.Add("ListBoxItemPadding", new Thickness(12d, 9d, 12d, 12d));
            // Keyed by the Avalonia ListBoxItem type, so a type-keyed lookup for ListBoxItem
            // resolves to this entry, which ListBoxItemThemeBuilder.Build creates on first access.
            rootInstance.AddDeferred(typeof(ListBoxItem), XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(ListBoxItemThemeBuilder.Build, context));
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Internal counterpart of the public Create methods; the dictionary it returns holds the
        /// padding value and the deferred ListBoxItem entry.
        /// </summary>
        internal static ResourceDictionary CreateListBoxItemResources(IServiceProvider sp)
        {
            var rootInstance = new ResourceDictionary();
            PopulateListBoxItemResources(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Appends one unconditional template style for SelectableButtonsControl, built with object
        /// initializers and without parent pushes.
        /// </summary>
        public static void PopulateSelectableButtonsControlStyles(IServiceProvider sp, Styles rootInstance)
        {
            var context = new XamlIlContext.Context<Styles>(sp, new object[] { SelectableButtonsControlProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/SelectableButtonsControl.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            // Every SelectableButtonsControl matches, and its template comes from
            // SelectableButtonsControlTemplateBuilder.Build.
            var style = new Style()
            {
                Selector = Selectors.OfType(null, typeof(SelectableButtonsControl)),
            };
            style.Add(new Setter()
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate()
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(SelectableButtonsControlTemplateBuilder.Build, context),
                },
            });
            rootInstance.Add(style);
            context.AvaloniaNameScope.Complete();
        }
        public static Styles CreateSelectableButtonsControlStyles(IServiceProvider sp)
        {
            var rootInstance = new Styles();
            PopulateSelectableButtonsControlStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Adds two deferred entries, SpinnerSvg by string key and the Spinner type by type key;
        /// both builders share this one context.
        /// </summary>
        public static void PopulateSpinnerResources(IServiceProvider sp, ResourceDictionary rootInstance)
        {
            var context = new XamlIlContext.Context<ResourceDictionary>(sp, new object[] { SpinnerProvider.Singleton }, "avares://Belrirel.Ui.Core.AvaloniaControls/Spinner.axaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            context.PushParent(rootInstance);
            // The SpinnerSvg value is created by SpinnerSvgBuilder.Build only when something first
            // looks up that key.
            rootInstance.AddDeferred("SpinnerSvg", XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(SpinnerSvgBuilder.Build, context));
            // The fully qualified type name pins the key to the Spinner in
            // Belrirel.Ui.Core.AvaloniaControls rather than any other type of that name in scope.
            rootInstance.AddDeferred(typeof(Belrirel.Ui.Core.AvaloniaControls.Spinner), XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(SpinnerThemeBuilder.Build, context));
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Creates and fills a new dictionary; its two entries are still created lazily, on first
        /// lookup.
        /// </summary>
        public static ResourceDictionary CreateSpinnerResources(IServiceProvider sp)
        {
            var rootInstance = new ResourceDictionary();
            PopulateSpinnerResources(sp, rootInstance);
            return rootInstance;
        }
    }
}

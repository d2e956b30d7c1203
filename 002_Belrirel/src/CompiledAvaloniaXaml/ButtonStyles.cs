namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class ButtonStyles
    {
        /// <summary>
        /// Builds one style for AnimatedCircle that applies only while the control carries the
        /// "is-active" class; removing the class drops both the animation and the template, so the
        /// control falls back to any other matching style.
        /// </summary>
        public static void PopulateAnimatedCircleStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            // The context is keyed to the AnimatedCircle.axaml resource URI, so relative lookups
            // inside the deferred template resolve against that file rather than the caller's.
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bi.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/AnimatedCircle.axaml");
            // RootObject and IntermediateRoot must both point at the instance being filled, so
            // that Populate can target an existing Styles object as well as one made by Create.
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            // Every PushParent is matched by a PopParent in reverse order; the parent stack lets
            // markup extensions inside the template find their enclosing style and setter, so an
            // unbalanced push would hand them the wrong ancestor.
            avaloniaresources.PushParent(rootInstance);
            var style = new global::Avalonia.Styling.Style();
            avaloniaresources.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.AnimatedCircle)), "is-active");
            // The animation runs with no end while the selector matches and stops when the
            // "is-active" class is removed.
            style.Animations.Add(
                            new global::Avalonia.Animation.Animation()
                            {
                                // Parsed as text, so the value must be a form IterationCount.Parse
                                // accepts; "INFINITE" means the cycle repeats until the style
                                // stops applying.
                                IterationCount = global::Avalonia.Animation.IterationCount.Parse("INFINITE"),
                                Duration = global::System.TimeSpan.FromTicks(15000000L),
                                Children = 
                                        {
                                            new global::Avalonia.Animation.KeyFrame()
                                            {
                                                // Cues are parsed with the invariant culture so a
                                                // percentage reads the same under any user locale.
                                                Cue = global::Avalonia.Animation.Cue.Parse("0%", global::System.Globalization.CultureInfo.InvariantCulture),
                                                Setters = 
                                                        {
                                                            new global::Avalonia.Styling.Setter()
                                                            {
                                                                // RotateTransform.AngleProperty only takes effect if
                                                                // the animated element has a RotateTransform to
                                                                // target.
                                                                Property = global::Avalonia.Media.RotateTransform.AngleProperty,
                                                                Value = 0d,
                                                            },
                                                        },
                                            },
                                            new global::Avalonia.Animation.KeyFrame()
                                            {
                                                // At 0% the angle is 0 and at 100% it is 360, which
                                                // is the same visual position, so looping gives a
                                                // seamless turn with no jump. One cycle is
                                                // 15,000,000 ticks, that is 1.5 seconds per full
                                                // turn, or 240 degrees per second.
                                                Cue = global::Avalonia.Animation.Cue.Parse("100%", global::System.Globalization.CultureInfo.InvariantCulture),
                                                Setters = 
                                                        {
                                                            new global::Avalonia.Styling.Setter()
                                                            {
                                                                // Opacity is set only on the last keyframe, so there
                                                                // is no starting value to interpolate from and it
                                                                // holds at 1 rather than fading in on each cycle.
                                                                Property = global::Avalonia.Visual.OpacityProperty,
                                                                Value = 1d,
                                                            },
                                                            new global::Avalonia.Styling.Setter()
                                                            {
                                                                Property = global::Avalonia.Media.RotateTransform.AngleProperty,
                                                                Value = 360d,
                                                            },
                                                        },
                                            },
                                        },
                            });
            // The template is part of the same class-qualified style, so an AnimatedCircle without
            // "is-active" gets neither this animation nor this template.
            var templateSetter = new global::Avalonia.Styling.Setter();
            avaloniaresources.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            avaloniaresources.PushParent(template);
            // The template tree is not built here; the factory runs the closure each time a
            // control instance is templated, so every control gets its own visual tree.
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_1.Build, avaloniaresources);
            avaloniaresources.PopParent();
            templateSetter.Value = template;
            avaloniaresources.PopParent();
            style.Add(templateSetter);
            avaloniaresources.PopParent();
            rootInstance.Add(style);
            avaloniaresources.PopParent();
            // Completing the name scope ends registration, so names declared in this file must all
            // be registered before this call.
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a fresh Styles on each call; callers that want to add into an existing
        /// collection use the Populate method instead.
        /// </summary>
        public static global::Avalonia.Styling.Styles CreateAnimatedCircleStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateAnimatedCircleStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Resource dictionaries hold entries that are created lazily, unlike the Styles files,
        /// which add style objects directly.
        /// </summary>
        public static void PopulateCardResources(global::System.IServiceProvider sp, global::Avalonia.Controls.ResourceDictionary rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(sp,
new object[] { bl.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/Card.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            // "MaterialCard" is built only on first lookup by that key; each lookup goes through
            // the deferred factory instead of being parsed at load time.
            rootInstance.AddDeferred("MaterialCard", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_11.Build, avaloniaresources));
            // Keyed by the Card type, so this entry acts as the implicit theme for Card controls
            // and needs no explicit key where it is used.
            rootInstance.AddDeferred(typeof(global::Belrirel.Ui.Core.AvaloniaControls.Card), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_14.Build, avaloniaresources));
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Controls.ResourceDictionary CreateCardResources(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Controls.ResourceDictionary();
            PopulateCardResources(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// This file builds its tree with object initializers and never pushes parents, so nothing
        /// in it can depend on the parent stack during setup.
        /// </summary>
        public static void PopulateComboGroupMatrixStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bn.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/ComboGroupMatrix.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            var style = new global::Avalonia.Styling.Style()
            {
                Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.ComboGroupMatrix)),
            };
            style.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_16.Build, avaloniaresources),
                },
            });
            // The style is added only after its setter is attached, so the collection never holds
            // a half-filled style.
            rootInstance.Add(style);
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateComboGroupMatrixStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateComboGroupMatrixStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// ComboMatrix is the one control here that gets a foreground setter in addition to its
        /// template.
        /// </summary>
        public static void PopulateComboMatrixStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { SingletonHolder.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/ComboMatrix.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            var style = new global::Avalonia.Styling.Style();
            avaloniaresources.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.ComboMatrix));
            style.Add(new global::Avalonia.Styling.Setter()
            {
                // The brush is an immutable solid color given as a packed 32-bit ARGB value; being
                // immutable, one instance can be shared by every ComboMatrix the style matches.
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(4294901760u),
            });
            // The foreground setter is added before the template setter; both belong to the same
            // style, so either one applies whenever the type selector matches.
            var templateSetter = new global::Avalonia.Styling.Setter();
            avaloniaresources.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            avaloniaresources.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_17.Build, avaloniaresources);
            avaloniaresources.PopParent();
            templateSetter.Value = template;
            avaloniaresources.PopParent();
            style.Add(templateSetter);
            avaloniaresources.PopParent();
            rootInstance.Add(style);
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateComboMatrixStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateComboMatrixStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Applies to every DialogBox, since the selector checks only the type and needs no class.
        /// </summary>
        public static void PopulateDialogBoxStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bp.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/DialogBox.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            var style = new global::Avalonia.Styling.Style()
            {
                Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.DialogBox)),
            };
            style.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_22.Build, avaloniaresources),
                },
            });
            rootInstance.Add(style);
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateDialogBoxStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateDialogBoxStyles(sp, rootInstance);
            return rootInstance;
        }
        public static void PopulateLibraryButtonStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bs.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/LibraryButton.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            var style = new global::Avalonia.Styling.Style()
            {
                Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.LibraryButton)),
            };
            style.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_27.Build, avaloniaresources),
                },
            });
            rootInstance.Add(style);
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateLibraryButtonStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateLibraryButtonStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// As with AnimatedCircle, the template here applies only while the "is-active" class is
        /// set, so an inactive LoadingAnimation has no template from this file.
        /// </summary>
        public static void PopulateLoadingAnimationStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bt.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/LoadingAnimation.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            var style = new global::Avalonia.Styling.Style();
            avaloniaresources.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.LoadingAnimation)), "is-active");
            var templateSetter = new global::Avalonia.Styling.Setter();
            avaloniaresources.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            avaloniaresources.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_29.Build, avaloniaresources);
            avaloniaresources.PopParent();
            templateSetter.Value = template;
            avaloniaresources.PopParent();
            style.Add(templateSetter);
            avaloniaresources.PopParent();
            rootInstance.Add(style);
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateLoadingAnimationStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateLoadingAnimationStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Every PokerCard gets this template; the content comes from a closure that builds a new
        /// tree for each card.
        /// </summary>
        public static void PopulatePokerCardStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bx.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/PokerCard.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            var style = new global::Avalonia.Styling.Style();
            avaloniaresources.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.PokerCard));
            var templateSetter = new global::Avalonia.Styling.Setter();
            avaloniaresources.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            avaloniaresources.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(PokerCardTemplateBuilder.Build, avaloniaresources);
            avaloniaresources.PopParent();
            templateSetter.Value = template;
            avaloniaresources.PopParent();
            style.Add(templateSetter);
            avaloniaresources.PopParent();
            rootInstance.Add(style);
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreatePokerCardStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulatePokerCardStyles(sp, rootInstance);
            return rootInstance;
        }
        public static void PopulatePokerChipsWithTextStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { bz.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/PokerChipsWithText.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            var style = new global::Avalonia.Styling.Style()
            {
                Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.PokerChipsWithText)),
            };
            style.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_45.Build, avaloniaresources),
                },
            });
            rootInstance.Add(style);
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreatePokerChipsWithTextStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulatePokerChipsWithTextStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Internal, unlike the other Populate and Create methods, so it can only be reached from
        /// this assembly.
        /// </summary>
        internal static void PopulateListBoxItemResources(global::System.IServiceProvider sp, global::Avalonia.Controls.ResourceDictionary rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(sp,
new object[] { cc.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/ResourceDictionary1.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            // Stored as a ready value rather than deferred; the order is left, top, right, bottom,
            // so the bottom padding of 12 is 3 more than the top padding of 9.
            rootInstance.Add("ListBoxItemPadding", new global::Avalonia.Thickness(12d, 9d, 12d, 12d));
            // Keyed by ListBoxItem, so once merged it acts as the implicit theme for every list
            // box item in scope, not just those of this library's controls.
            rootInstance.AddDeferred(typeof(global::Avalonia.Controls.ListBoxItem), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_59.Build, avaloniaresources));
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        internal static global::Avalonia.Controls.ResourceDictionary CreateListBoxItemResources(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Controls.ResourceDictionary();
            PopulateListBoxItemResources(sp, rootInstance);
            return rootInstance;
        }
        public static void PopulateSelectableButtonsControlStyles(global::System.IServiceProvider sp, global::Avalonia.Styling.Styles rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp,
new object[] { cd.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/SelectableButtonsControl.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            var style = new global::Avalonia.Styling.Style()
            {
                Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Belrirel.Ui.Core.AvaloniaControls.SelectableButtonsControl)),
            };
            style.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                {
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_64.Build, avaloniaresources),
                },
            });
            rootInstance.Add(style);
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles CreateSelectableButtonsControlStyles(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Styling.Styles();
            PopulateSelectableButtonsControlStyles(sp, rootInstance);
            return rootInstance;
        }
        /// <summary>
        /// Both entries are deferred, so the "SpinnerSvg" resource and the Spinner theme cost
        /// nothing until first requested.
        /// </summary>
        public static void PopulateSpinnerResources(global::System.IServiceProvider sp, global::Avalonia.Controls.ResourceDictionary rootInstance)
        {
            var avaloniaresources = new global::XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(sp,
new object[] { ce.Singleton },
"avares://Belrirel.Ui.Core.AvaloniaControls/Spinner.axaml");
            avaloniaresources.RootObject = rootInstance;
            avaloniaresources.IntermediateRoot = rootInstance;
            avaloniaresources.PushParent(rootInstance);
            // The Spinner theme can reference "SpinnerSvg" by key because both entries sit in the
            // same dictionary; renaming the key means changing every lookup that uses it.
            rootInstance.AddDeferred("SpinnerSvg", global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_65.Build, avaloniaresources));
            rootInstance.AddDeferred(typeof(global::Belrirel.Ui.Core.AvaloniaControls.Spinner), global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<object>(XamlClosure_66.Build, avaloniaresources));
            avaloniaresources.PopParent();
            avaloniaresources.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Controls.ResourceDictionary CreateSpinnerResources(global::System.IServiceProvider sp)
        {
            var rootInstance = new global::Avalonia.Controls.ResourceDictionary();
            PopulateSpinnerResources(sp, rootInstance);
            return rootInstance;
        }
    }
}

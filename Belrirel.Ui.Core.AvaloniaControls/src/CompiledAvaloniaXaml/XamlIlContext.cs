/*
 * Context answers service requests for the style builders. INameScope gets the scope, and the
 * parent stack, root, URI and target interfaces get the context itself. Any other type goes first
 * to the static providers and then to the outer provider. Builders push each object while they
 * fill it and pop it afterwards, so the top of the stack is the target a markup extension sees;
 * pops must match pushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;

/// <summary>
/// The service provider that the compiled styles build their objects with: it holds the root being
/// filled, the stack of parents (resource lookups walk it, nearest first, before the provider it
/// was made from), the file's base URI, the name scope and the target of a markup extension.
/// </summary>
public static class XamlIlContext
{
    public class Context<TTarget> : IServiceProvider, IAvaloniaXamlIlParentStackProvider, IRootObjectProvider, IUriContext, IProvideValueTarget
    {
        /// <summary>
        /// May be null; any lookup that falls back to it then yields null.
        /// </summary>
        private readonly IServiceProvider? _parentProvider;
        private readonly object[] _staticProviders;
        /// <summary>
        /// The parent stack, with the innermost parent last.
        /// </summary>
        private readonly List<object> _parents = new();

        public Context(IServiceProvider? parentProvider, object[] staticProviders, string baseUri)
        {
            _parentProvider = parentProvider;
            _staticProviders = staticProviders;
            BaseUri = new Uri(baseUri);
            // Reuses the outer provider's name scope when it offers one, so names registered
            // through this context land in the same scope; otherwise it starts a new one.
            AvaloniaNameScope = parentProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
        }

        /// <summary>
        /// When unset, IRootObjectProvider falls back to the outer provider's root.
        /// </summary>
        public TTarget? RootObject { get; set; }

        public object? IntermediateRoot { get; set; }

        public object? ProvideTargetProperty { get; set; }

        public INameScope AvaloniaNameScope { get; }

        public Uri BaseUri { get; set; }

        public void PushParent(object parent) => _parents.Add(parent);

        /// <summary>
        /// Removes the innermost parent; calling it with nothing pushed throws.
        /// </summary>
        public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

        public IEnumerable<object> Parents
        {
            get
            {
                // Enumerable.Reverse yields a reversed sequence and leaves _parents untouched;
                // with A then B pushed, this gives B, A, then the outer provider's parents.
                IEnumerable<object> own = Enumerable.Reverse(_parents);
                return _parentProvider?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) is IAvaloniaXamlIlParentStackProvider outer
                    ? own.Concat(outer.Parents)
                    : own;
            }
        }

        /// <summary>
        /// Falls back to the outer provider's root, and is null when neither has one.
        /// </summary>
        object IRootObjectProvider.RootObject =>
            (object?)RootObject ?? (_parentProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject!;

        /// <summary>
        /// Falls back to the root object when no intermediate root is set.
        /// </summary>
        object IRootObjectProvider.IntermediateRootObject => IntermediateRoot ?? ((IRootObjectProvider)this).RootObject;

        /// <summary>
        /// The last pushed parent, or null when the stack is empty; outer providers' parents are
        /// not consulted here.
        /// </summary>
        object IProvideValueTarget.TargetObject => _parents.LastOrDefault()!;

        /// <summary>
        /// Whatever a builder last stored in ProvideTargetProperty; null until it is set.
        /// </summary>
        object IProvideValueTarget.TargetProperty => ProvideTargetProperty!;

        public object? GetService(Type serviceType)
        {
            if (serviceType == typeof(INameScope))
            {
                return AvaloniaNameScope;
            }

            if (serviceType == typeof(IAvaloniaXamlIlParentStackProvider) || serviceType == typeof(IRootObjectProvider)
                || serviceType == typeof(IUriContext) || serviceType == typeof(IProvideValueTarget))
            {
                return this;
            }

            // IsInstanceOfType picks the first static provider of the requested type, so asking a
            // SpinningCard context for SpinningCardProvider returns its singleton; any other type
            // goes to the outer provider.
            return _staticProviders.FirstOrDefault(serviceType.IsInstanceOfType) ?? _parentProvider?.GetService(serviceType);
        }
    }
}

/// <summary>
/// Property lookups the compiled styles hand to markup extensions as their target.
/// </summary>
public static class XamlIlHelpers
{
    /// <summary>The target of the hover setter in the card styles: a border's brush.</summary>
    public static object BorderBrushProperty() => Avalonia.Controls.Border.BorderBrushProperty;
}

namespace CompiledAvaloniaXaml
{
    // One static provider per compiled file; each context is given its file's instance.
    internal sealed class AnimatedCircleProvider { public static readonly AnimatedCircleProvider Singleton = new(); }
    /// <summary>
    /// These classes hold no state; a context finds one only by its type, so each request for a
    /// provider type returns the same instance.
    /// </summary>
    internal sealed class CardProvider { public static readonly CardProvider Singleton = new(); }
    internal sealed class ComboGroupMatrixProvider { public static readonly ComboGroupMatrixProvider Singleton = new(); }
    internal sealed class ComboMatrixProvider { public static readonly ComboMatrixProvider Singleton = new(); }
    internal sealed class DialogBoxProvider { public static readonly DialogBoxProvider Singleton = new(); }
    internal sealed class LibraryButtonProvider { public static readonly LibraryButtonProvider Singleton = new(); }
    internal sealed class LoadingAnimationProvider { public static readonly LoadingAnimationProvider Singleton = new(); }
    internal sealed class PokerCardProvider { public static readonly PokerCardProvider Singleton = new(); }
    internal sealed class PokerChipsWithTextProvider { public static readonly PokerChipsWithTextProvider Singleton = new(); }
    internal sealed class ListBoxItemProvider { public static readonly ListBoxItemProvider Singleton = new(); }
    internal sealed class SelectableButtonsControlProvider { public static readonly SelectableButtonsControlProvider Singleton = new(); }
    internal sealed class SpinnerProvider { public static readonly SpinnerProvider Singleton = new(); }
    internal sealed class CardStylesProvider { public static readonly CardStylesProvider Singleton = new(); }
    internal sealed class SpinningCardProvider { public static readonly SpinningCardProvider Singleton = new(); }
    internal sealed class StrategyLegendProvider { public static readonly StrategyLegendProvider Singleton = new(); }
}

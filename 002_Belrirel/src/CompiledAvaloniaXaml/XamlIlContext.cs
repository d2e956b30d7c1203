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
        private readonly IServiceProvider? _parentProvider;
        private readonly object[] _staticProviders;
        private readonly List<object> _parents = new();

        public Context(IServiceProvider? parentProvider, object[] staticProviders, string baseUri)
        {
            _parentProvider = parentProvider;
            _staticProviders = staticProviders;
            BaseUri = new Uri(baseUri);
            AvaloniaNameScope = parentProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
        }

        public TTarget? RootObject { get; set; }

        public object? IntermediateRoot { get; set; }

        public object? ProvideTargetProperty { get; set; }

        public INameScope AvaloniaNameScope { get; }

        public Uri BaseUri { get; set; }

        public void PushParent(object parent) => _parents.Add(parent);

        public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

        public IEnumerable<object> Parents
        {
            get
            {
                IEnumerable<object> own = Enumerable.Reverse(_parents);
                return _parentProvider?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) is IAvaloniaXamlIlParentStackProvider outer
                    ? own.Concat(outer.Parents)
                    : own;
            }
        }

        object IRootObjectProvider.RootObject =>
            (object?)RootObject ?? (_parentProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject!;

        object IRootObjectProvider.IntermediateRootObject => IntermediateRoot ?? ((IRootObjectProvider)this).RootObject;

        object IProvideValueTarget.TargetObject => _parents.LastOrDefault()!;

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
    public static object kw() => Avalonia.Controls.Border.BorderBrushProperty;
}

namespace CompiledAvaloniaXaml
{
    // One static provider per compiled file; each context is given its file's instance.
    internal sealed class bi { public static readonly bi Singleton = new(); }
    internal sealed class bl { public static readonly bl Singleton = new(); }
    internal sealed class bn { public static readonly bn Singleton = new(); }
    internal sealed class SingletonHolder { public static readonly SingletonHolder Singleton = new(); }
    internal sealed class bp { public static readonly bp Singleton = new(); }
    internal sealed class bs { public static readonly bs Singleton = new(); }
    internal sealed class bt { public static readonly bt Singleton = new(); }
    internal sealed class bx { public static readonly bx Singleton = new(); }
    internal sealed class bz { public static readonly bz Singleton = new(); }
    internal sealed class cc { public static readonly cc Singleton = new(); }
    internal sealed class cd { public static readonly cd Singleton = new(); }
    internal sealed class ce { public static readonly ce Singleton = new(); }
    internal sealed class SharedInstances2 { public static readonly SharedInstances2 Singleton = new(); }
    internal sealed class SpinningCardTemplateClosure { public static readonly SpinningCardTemplateClosure Singleton = new(); }
    internal sealed class StrategyLegendTemplateClosure { public static readonly StrategyLegendTemplateClosure Singleton = new(); }
}

// Stand-in for the Material.Icons.Avalonia package (served only for Avalonia 12): the icon markup
// extension and the kinds this project's XAML uses, each shown as a plain text glyph.
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace Material.Icons
{
    public enum MaterialIconKind
    {
        Random,
        WindowClose,
        Close,
    }
}

namespace Material.Icons.Avalonia
{
    using Material.Icons;

    public class MaterialIconExt : MarkupExtension
    {
        public MaterialIconExt()
        {
        }

        public MaterialIconExt(MaterialIconKind kind)
        {
            Kind = kind;
        }

        public MaterialIconKind Kind { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => new TextBlock
        {
            Text = Kind switch
            {
                MaterialIconKind.Random => "\u2684",
                _ => "\u2715",
            },
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
    }
}

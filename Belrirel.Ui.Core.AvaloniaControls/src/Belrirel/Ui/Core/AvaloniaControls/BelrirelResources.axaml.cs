using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// The library's resource dictionary; a host merges it into its application's resources.
    /// </summary>
    public partial class BelrirelResources : ResourceDictionary
    {
        public BelrirelResources()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

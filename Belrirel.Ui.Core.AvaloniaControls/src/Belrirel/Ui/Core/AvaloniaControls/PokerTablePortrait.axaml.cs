using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Belrirel.Ui.Core.AvaloniaControls;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    /// <summary>
    /// The portrait layout of PokerTable, with the same properties and range overlay.
    /// </summary>
    public partial class PokerTablePortrait : PokerTable
    {
        public PokerTablePortrait()
        {
            InitializeComponent();
        }
    }
}

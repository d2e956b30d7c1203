using System.Runtime.InteropServices.JavaScript;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Belrirel.Ui.Core.AvaloniaControls;
using Belrirel.Ui.Core.ViewModels;

namespace Belrirel.Ui.Core.AvaloniaControls
{
    public partial class PokerTablePortrait : UserControl
    {
    }
}

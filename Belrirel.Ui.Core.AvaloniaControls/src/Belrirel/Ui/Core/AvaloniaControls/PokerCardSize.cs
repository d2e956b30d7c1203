namespace Belrirel.Ui.Core.AvaloniaControls;

/// <summary>
/// The size presets of a PokerCard.
/// </summary>
public enum PokerCardSize
{
    Tiny,
    Medium,
    Normal,
    Large,
}

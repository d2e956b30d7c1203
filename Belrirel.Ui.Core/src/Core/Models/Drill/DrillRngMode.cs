namespace Belrirel.Core.Models.Drill;

/// <summary>
/// What a drill's random number picks; Combo is the default.
/// </summary>
public enum DrillRngMode
{
    Combo,
}

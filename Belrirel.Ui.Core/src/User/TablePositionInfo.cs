/*
 * Holds a position, defaulting to Top 800 and Left 100, a size that defaults to zero height and
 * width, and a maximized flag.
 */
namespace Belrirel.Ui.Core.User;

public class TablePositionInfo
{
    public float Top { get; set; } = 800;
    public float Left { get; set; } = 100;
    public float Height { get; set; }
    public float Width { get; set; }
    public bool IsMaximized { get; set; }
}

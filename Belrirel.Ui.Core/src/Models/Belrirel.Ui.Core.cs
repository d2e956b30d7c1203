/*
 * Defines a selectable item contract that raises property-change notifications, plus enums picking
 * matrix and bet-size display modes.
 */
using System.ComponentModel;

namespace Belrirel.Ui.Core.Models
{
    public interface ISelectableItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Typed as object, so any payload fits; callers must cast.
        /// </summary>
        object ItemObject { get; set; }

        string Text { get; set; }

        bool IsSelected { get; set; }

        bool IsEnabled { get; set; }
    }

    public enum MatrixDisplayType
    {
        Range,
        Ev,
        Strategy
    }
}

namespace Belrirel.Ui.Core.User
{
    public enum BetSizeDisplayType
    {
        Size = 0,
        PercentPot
    }
}

/*
 * A bindable item for one action out of a node: it carries an id, a display label, a street and
 * enabled and selection flags. Each setter stores a differing value and raises PropertyChanged, so
 * a bound view refreshes only on real changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Poker;

namespace Belrirel.Ui.Core.Models;

/*
 This class is for a child node, which represents the
 summary of every action possible from a node
 */

public class NodeChildItem(string id, string actionLabel) : INotifyPropertyChanged
{
    /// <summary>
    /// Strings are compared ordinally, so a change in letter case alone still counts as a change
    /// and raises an event.
    /// </summary>
    public string Id { get; set { if (string.Equals(field, value, StringComparison.Ordinal)) return; field = value; OnPropertyChanged(); } } = id;
    public string ActionLabel { get; set { if (string.Equals(field, value, StringComparison.Ordinal)) return; field = value; OnPropertyChanged(); } } = actionLabel;
    public Poker.Enums.Street Street { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    /// <summary>
    /// Items start enabled and with HasPostflopNodes true, while both selection flags start false.
    /// </summary>
    public bool IsEnabled { get; set { if (field == value) return; field = value; OnPropertyChanged(); } } = true;
    public bool IsSelected { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    public bool IsMostRecentSelection { get; set { if (field == value) return; field = value; OnPropertyChanged(); } }
    public bool HasPostflopNodes { get; set { if (field == value) return; field = value; OnPropertyChanged(); } } = true;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Controls that show an item by its string form display the action label.
    /// </summary>
    public override string ToString() => ActionLabel;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/*
 * Wraps a value of type T with selected, enabled and most-recent-selection flags, and raises
 * PropertyChanged only when a stored value actually changes. Display text prefers an explicit Text
 * and otherwise falls back to the wrapped value's ToString. ItemObject exposes the same value
 * untyped, so code that does not know T can read and replace it through the Item setter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belrirel.Ui.Core.Models;

/// <summary>
/// Represents a selectable item with IsSelected property for custom control support.
/// This provides an abstraction for selected items without depending on WPF-specific types.
/// </summary>
public class SelectableItem<T> : ISelectableItem, INotifyPropertyChanged
{
    public SelectableItem(T item)
    {
        Item = item;
        // New items start enabled, while both selection flags keep their default of false.
        IsEnabled = true;
    }

    private T item;
    public T Item
    {
        get => item;
        set
        {
            if (Equals(item, value))
                return;
            item = value;
            // Text is announced as well because, when no explicit text is set, it is derived from
            // Item.
            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(ItemObject));
            OnPropertyChanged(nameof(Item));
        }
    }

    private string _text;
    public string Text
    {
        // Whitespace-only text counts as unset: with _text " " and Item 5 this returns "5", and
        // with both null it returns an empty string.
        get => !string.IsNullOrWhiteSpace(_text) ? _text : Item?.ToString() ?? string.Empty;
        set
        {
            if (string.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            OnPropertyChanged();
        }
    }

    private bool isSelected;
    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected == value)
                return;
            isSelected = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Indicates the most recently selected item.
    /// </summary>
    private bool isMostRecentSelection;

    public bool IsMostRecentSelection
    {
        get => isMostRecentSelection;
        set
        {
            if (isMostRecentSelection == value)
                return;
            isMostRecentSelection = value;
            OnPropertyChanged();
        }
    }

    private bool isEnabled;
    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value)
                return;
            isEnabled = value;
            OnPropertyChanged();
        }
    }

    public object ItemObject
    {
        get => Item;
        set
        {
            // Setting a value equal to the current item does nothing, and a value that is not a T
            // fails at the cast below.
            if (Equals(ItemObject, value))
                return;
            Item = (T)value;
            OnPropertyChanged();
        }
    }

    public override string ToString()
    {
        return Text;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}

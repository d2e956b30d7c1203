/*
 * Checks that SelectableItem's text falls back to the wrapped item when unset or blank, and which
 * change notifications each setter raises.
 */
using Belrirel.Ui.Core.Models;

namespace Tests.UiCore;

public class SelectableItemTests
{
    [Fact]
    public void Text_FallsBackToTheItem()
    {
        var item = new SelectableItem<int>(7);
        var changed = new List<string?>();
        item.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Assert.Equal("7", item.Text);
        item.Text = "seven";
        Assert.Equal("seven", item.Text);
        item.Text = "  ";
        Assert.Equal("7", item.Text);
        // Setting Item raises ItemObject before Item.
        item.Item = 8;

        Assert.Equal([nameof(item.Text), nameof(item.Text), nameof(item.Text), nameof(item.ItemObject), nameof(item.Item)], changed);
        Assert.True(item.IsEnabled);
    }
}

/*
 * Keeps the registered grid columns at the width of the widest element reported so far. Each
 * Update registers the element's column, then widens every registered column or sizes only this
 * one.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace GarvoMex.UI.Helpers;

public class ColumnSharedSizeGroup : DependencyObject
{
	private readonly List<ColumnDefinition> _columns = [];
	private double _columnWidth;

	public void Update(FrameworkElement item)
	{
		// The item must sit directly in a Grid, otherwise the cast throws.
		var column = ((Grid)item.Parent).ColumnDefinitions[(int)item.GetValue(Grid.ColumnProperty)];
		if (!_columns.Contains(column))
		{
			_columns.Add(column);
		}
		List<ColumnDefinition> changed = [];
		// Example: widths 80, 120, then 100 leave every column at 120; the size never shrinks.
		if (item.ActualWidth > _columnWidth)
		{
			_columnWidth = item.ActualWidth;
			changed.AddRange(_columns);
		}
		else changed.Add(column);

		foreach (var columnDefinition in changed)
		{
			columnDefinition.Width = new GridLength(_columnWidth);
		}
	}
}

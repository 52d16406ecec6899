/*
 * Searches the WinUI visual tree through VisualTreeHelper. It can walk upward from an element to
 * its nearest ancestor of a type, or downward depth-first to find the first matching descendant or
 * every descendant of a type.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace GarvoMex.UI.Helpers;

internal class VisualTreeHelpers
{
	public static T? FindAncestor<T> (DependencyObject current) where T : DependencyObject
	{
		// The start element itself is skipped: the search begins at its parent and returns null
		// once it passes the root.
		current = VisualTreeHelper.GetParent(current);

		while (current != null)
		{
			if (current is T)
			{
				return (T)current;
			}
			current = VisualTreeHelper.GetParent(current);
		}
		return null;
	}

	/// <summary>
	/// https://github.com/microsoft/microsoft-ui-xaml/issues/8083
	/// </summary>
	public static T? FindChild<T>(DependencyObject? parent, Predicate<T>? predicate = null) where T: DependencyObject
	{
		if (parent == null)
		{
			return null;
		}

		int count = VisualTreeHelper.GetChildrenCount(parent);

		T? foundChild = null;

		for (int i = 0; i < count; i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(parent, i);

			if (child is T typedChild)
			{
				if (predicate == null || predicate(typedChild))
				{
					foundChild = typedChild;
					break;
				}
			}

			// A child of type T that fails the predicate is still searched below, so the first
			// match in pre-order is returned.
			foundChild = FindChild<T>(child, predicate);

			if (foundChild != null)
			{
				break;
			}
		}

		return foundChild;
	}

	public static IEnumerable<T> FindChildren<T>(DependencyObject? depObj) where T : DependencyObject
	{
		// https://stackoverflow.com/a/31965677/21678241
		if (depObj != null)
		{
			// Results are yielded lazily in pre-order, so the tree is walked only as the caller
			// enumerates.
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				DependencyObject? child = VisualTreeHelper.GetChild(depObj, i);
				if (child != null && child is T)
				{
					yield return (T)child;
				}

				foreach (T childOfChild in FindChildren<T>(child))
				{
					yield return childOfChild;
				}
			}
		}
	}

	/// <summary>
	/// The app's window (the main window or the script explorer) that shows the element, or null.
	/// </summary>
	public static Window? FindHostWindow(UIElement element)
	{
		Window?[] windows =
		[
			App.Window,
			CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<WindowProvider<ScriptExplorer.ScriptExplorerWindow>>()?.Current,
		];
		return windows.FirstOrDefault(window => window?.Content?.XamlRoot is { } root && root == element.XamlRoot);
	}
}

/*
 * Keeps the snippet list scrolled to the bottom when items are added. On load the page subscribes
 * to change notifications from the repeater's items source, and it unsubscribes on unload. Each
 * Add registers a one-shot SizeChanged handler on the repeater. Once the repeater has grown, that
 * handler removes itself and scrolls the viewer to its full scrollable height.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.Foundation.Collections;
using GarvoMex.Snippets;

namespace GarvoMex.UI.ScriptExplorer;

public sealed partial class SnippetsView : Page
{
    public SnippetsView()
    {
        InitializeComponent();
        Loaded += SnippetsView_Loaded;
        Unloaded += SnippetsView_Unloaded;
    }

    private void SnippetsView_Loaded(object sender, RoutedEventArgs e)
    {
        // Attach to ItemsSource collection change event
        if (SnippetsRepeater.ItemsSource is INotifyCollectionChanged incc)
        {
            incc.CollectionChanged += ItemsSourceView_CollectionChanged;
        }
    }

    private void SnippetsView_Unloaded(object sender, RoutedEventArgs e)
    {
        // Clean up to avoid memory leaks
        if (SnippetsRepeater.ItemsSource is INotifyCollectionChanged incc)
        {
            incc.CollectionChanged -= ItemsSourceView_CollectionChanged;
        }
    }

    private void ItemsSourceView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only additions trigger scrolling, so removals, moves and resets leave the scroll
        // position where it is.
        if (e.Action != NotifyCollectionChangedAction.Add)
            return;

        // Scrolling here would use the old height because the new item is not laid out yet.
        // Waiting for the resize gives the grown ScrollableHeight.
        SnippetsRepeater.SizeChanged += SnippetsRepeater_SizeChanged;
    }

    private void SnippetsRepeater_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Detaching first makes the handler fire once per addition, so later resizes do not jump
        // to the bottom.
        SnippetsRepeater.SizeChanged -= SnippetsRepeater_SizeChanged;

        SnippetsScrollViewer.ScrollToVerticalOffset(SnippetsScrollViewer.ScrollableHeight);
    }
}

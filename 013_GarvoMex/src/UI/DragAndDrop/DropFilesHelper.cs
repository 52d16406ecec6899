/*
 * Lets any XAML element accept files dropped from outside when an attached AllowDrop property is
 * set, and forwards those drops to the element's data context. Turning the property on subscribes
 * DragOver and Drop handlers, and turning it off removes them. Each event turns the dropped
 * storage items into a read-only list of paths wrapped in a DragInfo. An IAsyncDropTarget, an
 * IDropTarget, or both may then inspect it, and the operation chosen during DragOver is reported
 * back to the system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace GarvoMex.UI.DragAndDrop;

public class DropFilesHelper
{
    public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(
        "AllowDrop",
        typeof(bool),
        typeof(DropFilesHelper),
        new PropertyMetadata(false, OnAllowDropChanged));

    public static bool GetAllowDrop(DependencyObject d)
    {
        return (bool)d.GetValue(AllowDropProperty);
    }

    public static void SetAllowDrop(DependencyObject d, bool value)
    {
        d.SetValue(AllowDropProperty, value);
    }

    /// <summary>
    /// Runs only when the value actually changes, so handlers are never subscribed twice through
    /// this property; elements that are not UIElements are ignored.
    /// </summary>
    private static void OnAllowDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is UIElement element)
        {
            bool allowDrop = (bool)d.GetValue(AllowDropProperty);

            if (allowDrop)
            {
                element.AllowDrop = true;
                element.DragOver += Element_DragOver;
                element.Drop += Element_Drop;
            }
            else
            {
                element.AllowDrop = false;
                element.DragOver -= Element_DragOver;
                element.Drop -= Element_Drop;
            }
        }
    }

    static void Element_DragOver(object sender, DragEventArgs e)
    {
        // Unless the sender is a FrameworkElement whose data context implements either interface,
        // the drop is refused.
        if (sender is not FrameworkElement element || element.DataContext is not IAsyncDropTarget && element.DataContext is not IDropTarget)
        {
            e.AcceptedOperation = DataPackageOperation.None;
            return;
        }

        DragInfo dragInfo = new(GetData(e.DataView));

        // A data context implementing both interfaces gets both calls, and the later IDropTarget
        // call has the final say on AcceptedOperation.
        if (element.DataContext is IAsyncDropTarget asyncDropTarget)
        {
            asyncDropTarget.DragOver(dragInfo);
        }
        if (element.DataContext is IDropTarget dropTarget)
        {
            dropTarget.DragOver(dragInfo);
        }

        e.AcceptedOperation = dragInfo.AcceptedOperation;
        e.DragUIOverride.IsCaptionVisible = false;
        e.DragUIOverride.IsGlyphVisible = true;
        e.DragUIOverride.IsContentVisible = true;
    }

    static async void Element_Drop(object sender, DragEventArgs e)
    {
        if (sender is not FrameworkElement element)
        {
            return;
        }

        DragInfo dragInfo = new(GetData(e.DataView));

        // The async target is awaited before the sync one runs, so with both interfaces the drop
        // is handled in that order.
        if (element.DataContext is IAsyncDropTarget asyncDropTarget)
        {
            await asyncDropTarget.DropAsync(dragInfo);
        }
        if (element.DataContext is IDropTarget dropTarget)
        {
            dropTarget.Drop(dragInfo);
        }
    }

    /// <summary>
    /// Waits synchronously for the items; returns null when the drag carries no storage items, e.g.
    /// plain text, or an empty list of them.
    /// </summary>
    static object? GetData(DataPackageView dataView)
    {
        if (dataView.Contains(StandardDataFormats.StorageItems))
        {
            IReadOnlyList<IStorageItem> files = dataView.GetStorageItemsAsync().GetAwaiter().GetResult();
            if (files.Count > 0)
            {
                return files.Select(file => file.Path).ToList().AsReadOnly();
            }
        }

        return null;
    }
}

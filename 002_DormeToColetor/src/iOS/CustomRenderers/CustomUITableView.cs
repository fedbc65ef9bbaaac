using System;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.iOS;

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    /// <summary>
    /// The table that CustomTableRenderer shows for a ListView: one row per templated cell of the
    /// list, drawn by that cell's Forms renderer; a tap goes back to the list (SelectedItem,
    /// ItemTapped), pulling down runs its RefreshCommand, and any change of its items reloads the
    /// table. The renderer builds a new table for each element, so oldElement is not used.
    /// </summary>
    public class CustomUITableView : UITableView
    {
        public CustomUITableView(ListView oldElement, ListView element, CGRect frame) : base(frame, UITableViewStyle.Plain)
        {
            ((ITemplatedItemsView<Cell>)element).TemplatedItems.CollectionChanged += (sender, e) => ReloadData();
            RowHeight = AutomaticDimension;
            EstimatedRowHeight = 44;
            Source = new CellSource(element);

            if (element.IsPullToRefreshEnabled)
            {
                RefreshControl = new UIRefreshControl();
                RefreshControl.ValueChanged += (sender, e) => element.SendRefreshing();
                element.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName && !element.IsRefreshing)
                        RefreshControl.EndRefreshing();
                };
            }
        }

        private class CellSource : UITableViewSource
        {
            private readonly ListView _list;

            public CellSource(ListView list)
            {
                _list = list;
            }

            public override nint RowsInSection(UITableView tableview, nint section)
            {
                return ((ITemplatedItemsView<Cell>)_list).TemplatedItems.Count;
            }

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var cell = ((ITemplatedItemsView<Cell>)_list).TemplatedItems[indexPath.Row];
                var renderer = (CellRenderer)Registrar.Registered.GetHandlerForObject<IRegisterable>(cell);
                return renderer.GetCell(cell, tableView.DequeueReusableCell(cell.GetType().FullName), tableView);
            }

            public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
            {
                _list.NotifyRowTapped(indexPath.Row, null);
            }
        }
    }
}

// Stand-in for the Syncfusion SfListView control (Syncfusion.SfListView.XForms, not served here): SfListView with
// ItemsSource, ItemTemplate and ItemTapped, the ListViewItem that holds each item's view, and ItemTappedEventArgs.
// Each item gets a ListViewItem with the template's view bound to the item; tapping it (its tap gesture) raises
// ItemTapped with the item as ItemData.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// A vertical list: one ListViewItem per item of ItemsSource, built from ItemTemplate.
    /// </summary>
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).BuildItems());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).BuildItems());

        private readonly StackLayout _items = new StackLayout { Spacing = 0 };

        public SfListView()
        {
            Content = _items;
        }

        /// <summary>
        /// Raised when an item is tapped; ItemData is that item.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The view for an item (a DataTemplateSelector picks one per item); without it the item's
        /// text is shown.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void BuildItems()
        {
            _items.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var view = template != null ? (View)template.CreateContent() : new Label { Text = item?.ToString() };
                _items.Children.Add(new ListViewItem(this, item, view));
            }
        }

        internal void OnItemTapped(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }
    }

    /// <summary>
    /// Holds the view of one list item; its binding context is the item.
    /// </summary>
    public class ListViewItem : ContentView
    {
        internal ListViewItem(SfListView listView, object item, View view)
        {
            BindingContext = item;
            Content = view;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => listView.OnItemTapped(item)) });
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        /// <summary>
        /// The item that was tapped.
        /// </summary>
        public object ItemData { get; }
    }
}

/*
 * Grid with rows of 55 and 20 units that numbers each ItemRangeDatePicker child in the order it is
 * added. It keeps one item selected, by number in TypeChecked and by reference in ItemChecked. The
 * selection changes through an item's Clicked event or through SetItem, and each path then
 * repaints every item with the on or off filter image. Setting TypeChecked directly repaints
 * nothing, because its change callback is empty.
 */
using System;
using Xamarin.Forms;


namespace PRIBETRO.App
{
    public class RangeDatePicker : Grid
    {
        public static readonly BindableProperty TypeCheckedProperty =
            BindableProperty.CreateAttached("TypeChecked", typeof(Int32), typeof(Int32), 0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnBindingParameterChanged);

        /// <summary>
        /// Next CheckOrder to hand out; it starts at 0, rises by one per item added and is never
        /// reset.
        /// </summary>
        protected Int32 Counter;

        public RangeDatePicker()
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

        }

        public ItemRangeDatePicker ItemChecked { get; private set; }

        public int TypeChecked
        {
            get { return (int)GetValue(TypeCheckedProperty); }
            set { SetValue(TypeCheckedProperty, value); }
        }

        protected override void OnChildAdded(Element child)
        {
            // Only the exact type is numbered; subclasses and other views take the plain path
            // below.
            if (typeof(ItemRangeDatePicker) == child.GetType())
            {
                var item = child as ItemRangeDatePicker;

                item.CheckOrder = Counter++;
                item.Clicked += OnItemRangeDatePickerTypeCheckedChanged;

                base.OnChildAdded(child);

                // Children.Count includes children that are not items, so ItemChecked is preset
                // only when this item is the grid's first child.
                if (Children.Count == 1)
                {
                    ItemChecked = item;
                }

                // Repainting on each add gives the new item its image at once. With TypeChecked at
                // its default 0, the first item added shows btnFilterOn.png.
                PrintItemRangeDatePicker();

            }
            else
            {
                base.OnChildAdded(child);
            }
        }

        private static void OnBindingParameterChanged(BindableObject bindable, object value, object newValue)
        {
        }

        private void PrintItemRangeDatePicker()
        {
            foreach (var child in Children)
            {
                if (typeof(ItemRangeDatePicker) == child.GetType())
                {
                    var item = child as ItemRangeDatePicker;
                    var checkOrder = Convert.ToInt32(item.CheckOrder);

                    if (TypeChecked == checkOrder)
                    {
                        item.Image = (FileImageSource)ImageSource.FromFile("btnFilterOn.png");
                    }
                    else
                    {
                        item.Image = (FileImageSource)ImageSource.FromFile("btnFilterOff.png");
                    }
                }
            }
        }

        /// <summary>
        /// Selects the item whose CheckOrder matches. If none matches, the selection stays as it
        /// was, but the images are still repainted.
        /// </summary>
        public void SetItem(int checkOrder)
        {
            foreach (var child in this.Children)
            {
                if (child.GetType() == typeof(ItemRangeDatePicker))
                {
                    var item = child as ItemRangeDatePicker;
                    if (item.CheckOrder == checkOrder)
                    {
                        this.ItemChecked = item;
                        this.TypeChecked = checkOrder;
                    }
                }
            }

            this.PrintItemRangeDatePicker();
        }

        private void OnItemRangeDatePickerTypeCheckedChanged(object sender, EventArgs args)
        {
            var test = sender as ItemRangeDatePicker;

            TypeChecked = Convert.ToInt32(test.CheckOrder);
            ItemChecked = test;

            PrintItemRangeDatePicker();
        }
    }
}

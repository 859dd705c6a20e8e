using System;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// A row of ItemRadio children that behave like radio buttons: each child gets a CheckOrder
    /// from 0 in order of addition, the first one starts checked, and tapping one checks it and
    /// unchecks the others. The checked one is drawn in the primary colour.
    /// </summary>
    public class FilterRadio : StackLayout
    {
        /// <summary>
        /// Hands out CheckOrder values from 0 in order of addition.
        /// </summary>
        protected int Counter;

        public ItemRadio ItemChecked { get; private set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            var item = child as ItemRadio;
            if (item == null)
                return;

            item.CheckOrder = Counter++;
            item.Clicked += OnItemRadioClicked;

            if (ItemChecked == null)
                ItemChecked = item;

            PrintItemRadio();
        }

        /// <summary>
        /// Checks sender and unchecks every other radio. The pages also call it to restore a
        /// saved choice.
        /// </summary>
        public void OnItemRadioTypeCheckedChanged(ItemRadio sender, EventArgs e)
        {
            ItemChecked = sender;
            PrintItemRadio();
        }

        private void OnItemRadioClicked(object sender, EventArgs e)
        {
            OnItemRadioTypeCheckedChanged(sender as ItemRadio, e);
        }

        private void PrintItemRadio()
        {
            foreach (var child in Children)
            {
                var item = child as ItemRadio;
                if (item == null)
                    continue;

                if (item == ItemChecked)
                {
                    item.BackgroundColor = GetColor("primary-color", Color.FromHex("#0B3C5D"));
                    item.TextColor = Color.White;
                }
                else
                {
                    item.BackgroundColor = GetColor("base-light-gray", Color.FromHex("#E0E0E0"));
                    item.TextColor = GetColor("base-dark-gray", Color.FromHex("#5F6368"));
                }
            }
        }

        private static Color GetColor(string key, Color fallback)
        {
            object value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            return fallback;
        }
    }
}

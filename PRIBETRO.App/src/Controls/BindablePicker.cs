using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// A Picker filled from a dictionary of text to code: each key is the text shown in the list and
    /// its value is the code the page reads back through Selected.
    /// </summary>
    public class BindablePicker : Picker
    {
        private Dictionary<object, object> source;
        private List<KeyValuePair<object, object>> entries = new List<KeyValuePair<object, object>>();

        /// <summary>
        /// Setting it replaces the items, in the dictionary's order, and clears the selection.
        /// </summary>
        public Dictionary<object, object> Source
        {
            get { return source; }
            set
            {
                source = value;
                entries = value == null ? new List<KeyValuePair<object, object>>() : value.ToList();

                SelectedIndex = -1;
                Items.Clear();
                foreach (var entry in entries)
                    Items.Add(entry.Key.ToString());
            }
        }

        /// <summary>
        /// The selected text and code; with nothing selected both Key and Value are null.
        /// </summary>
        public KeyValuePair<object, object> Selected
        {
            get
            {
                if (SelectedIndex < 0 || SelectedIndex >= entries.Count)
                    return new KeyValuePair<object, object>(null, null);

                return entries[SelectedIndex];
            }
        }

        /// <summary>
        /// Selects the item whose text is key; an unknown key clears the selection.
        /// </summary>
        public void SetSelectedItem(string key)
        {
            SelectedIndex = Items.IndexOf(key);
        }
    }
}

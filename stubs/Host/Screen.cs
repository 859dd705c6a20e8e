// Stands in for what the Android renderers draw: finds the pages and views a user sees, in screen order, and
// writes them as lines of text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace PRIBETRO.Stubs.Host
{
    internal static class Screen
    {
        private const int MaxRows = 50;

        /// <summary>Every page on screen, outermost first: the top modal page (or the main page) and the pages it holds.</summary>
        public static List<Page> ShownPages(Page root)
        {
            var pages = new List<Page>();
            AddShown(root, pages);
            return pages;
        }

        /// <summary>The page the user works with: inside the menu page when it is open, else the top of the navigation.</summary>
        public static Page Top(Page page)
        {
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    return Top(masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail);
                case FlyoutPage flyout:
                    return Top(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
                case NavigationPage navigation when Shown(navigation) != null:
                    return Top(Shown(navigation));
                default:
                    return page;
            }
        }

        /// <summary>
        /// The page the navigation shows: the top of its stack, as the Android renderer pushes every page of the
        /// stack. (A page pushed while its NavigationPage is still being built leaves CurrentPage on the root.)
        /// </summary>
        public static Page Shown(NavigationPage navigation)
        {
            return ((INavigationPageController)navigation).Pages.LastOrDefault() ?? navigation.CurrentPage;
        }

        /// <summary>The elements the user sees on the page, in screen order: toolbar items, tabs, views, list rows.</summary>
        public static List<Element> Elements(Page page)
        {
            var found = new List<Element>();
            foreach (var item in ToolbarItems(page))
            {
                found.Add(item);
            }

            if (page is TabbedPage tabs)
            {
                found.AddRange(tabs.Children);
                if (tabs.CurrentPage != null)
                {
                    Walk(tabs.CurrentPage, found);
                }
            }
            else
            {
                Walk(page, found);
            }

            return found;
        }

        public static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            // Android shows the toolbar items of the current page (with those of a tabbed page's current
            // tab), and those of the pages holding it.
            if (page is TabbedPage tabs && tabs.CurrentPage != null)
            {
                foreach (var item in tabs.CurrentPage.ToolbarItems)
                {
                    yield return item;
                }
            }

            for (Element e = page; e != null; e = e.Parent)
            {
                if (e is Page p)
                {
                    foreach (var item in p.ToolbarItems)
                    {
                        yield return item;
                    }
                }
            }
        }

        public static string Text(Element e)
        {
            switch (e)
            {
                case Label label:
                    return Clean(label.FormattedText != null ? label.FormattedText.ToString() : label.Text);
                case Button button:
                    return Clean(button.Text);
                case ImageButton imageButton:
                    return ImageName(imageButton.Source);
                case Image image:
                    return ImageName(image.Source);
                case ToolbarItem toolbarItem:
                    return Clean(toolbarItem.Text) ?? ImageName(toolbarItem.IconImageSource);
                case Page tab:
                    return Clean(tab.Title);
                case Cell cell:
                    return RowText(cell);
                default:
                    return null;
            }
        }

        /// <summary>The element's x:Name (Forms copies it into StyleId), or the name of the field that holds it.</summary>
        public static string Name(Element e)
        {
            if (!string.IsNullOrEmpty(e.StyleId))
            {
                return e.StyleId;
            }

            for (Element owner = e.Parent; owner != null; owner = owner.Parent)
            {
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && ReferenceEquals(field.GetValue(owner), e))
                        {
                            return field.Name;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The view whose tap recognizers a tap on <paramref name="e"/> reaches, as a finger touches the top view
        /// first: one with recognizers laid over it or over a parent (a later child of the same grid covering its
        /// cell; the outermost wins), else itself or the nearest parent with one.
        /// </summary>
        public static View TapTarget(Element e)
        {
            View found = null;
            for (; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                // Only later children of the same grid count as views laid over this one, unlike
                // Android, which hit-tests every view by its laid-out bounds.
                var over = e is View under && e.Parent is Grid grid
                    ? grid.Children.SkipWhile(c => c != under).Skip(1).LastOrDefault(c => c.IsVisible && c.Opacity > 0 && !c.InputTransparent && Covers(c, under) && c.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    : null;
                found = over ?? found ?? (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? view : null);
            }

            return found;
        }

        // Whether the grid cells of the view on top take in the first cell of the view under it.
        private static bool Covers(View top, View under)
        {
            return Grid.GetRow(top) <= Grid.GetRow(under) && Grid.GetRow(under) < Grid.GetRow(top) + Grid.GetRowSpan(top)
                && Grid.GetColumn(top) <= Grid.GetColumn(under) && Grid.GetColumn(under) < Grid.GetColumn(top) + Grid.GetColumnSpan(top);
        }

        public static ListView ListOf(Cell cell)
        {
            return cell.Parent as ListView;
        }

        public static string Render(Page page, string alert)
        {
            var text = new StringBuilder();
            var container = page.Parent as Page;
            text.Append("== ").Append(Clean(page.Title) ?? "").Append(" (").Append(page.GetType().Name).Append(") ==").AppendLine();
            if (page.IsBusy)
            {
                text.AppendLine("(ocupado)");
            }

            // Every toolbar item is listed in the one bar here, unlike Android, which puts items
            // with the Secondary order in the overflow menu.
            var toolbar = ToolbarItems(page).Select(t => "[" + Text(t) + "]").ToList();
            if (toolbar.Count > 0)
            {
                text.Append("barra: ").AppendLine(string.Join(" ", toolbar));
            }

            var elements = Elements(page);
            if (page is TabbedPage tabs)
            {
                text.Append("abas: ").AppendLine(string.Join(" ", tabs.Children.Select(t => t == tabs.CurrentPage ? "*" + Text(t) + "*" : "[" + Text(t) + "]")));
            }

            foreach (var e in elements)
            {
                string line = Line(e);
                if (line != null)
                {
                    text.AppendLine(line);
                }
            }

            if (alert != null)
            {
                text.AppendLine("-- alerta --").AppendLine(alert);
            }

            return text.ToString();
        }

        private static string Line(Element e)
        {
            if (Inside<Cell>(e) && !(e is Cell))
            {
                return null;
            }

            string name = Name(e);
            string named = name != null ? " #" + name : "";
            string text = Text(e);
            switch (e)
            {
                case ToolbarItem _:
                case Page _:
                    return null;
                case Label _:
                    if (text == null)
                    {
                        return null;
                    }

                    return TapTarget(e) != null ? "<" + text + ">" : text;
                case Button button:
                    return "[" + text + "]" + named + Disabled(button);
                case ImageButton imageButton:
                    return "[img " + (text ?? name ?? "imagem") + "]" + Disabled(imageButton);
                case Image _:
                    return TapTarget(e) != null ? "<img " + (text ?? name ?? "imagem") + ">" : null;
                case Entry entry:
                    return "entrada" + named + ": \"" + Typed(entry.Text, entry.IsPassword) + "\"" + Hint(entry.Placeholder) + Disabled(entry);
                case Editor editor:
                    return "texto" + named + ": \"" + Typed(editor.Text, false) + "\"" + Hint(editor.Placeholder) + Disabled(editor);
                case SearchBar search:
                    return "busca" + named + ": \"" + Typed(search.Text, false) + "\"" + Hint(search.Placeholder);
                case Picker picker:
                    string chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")";
                    return "lista de escolha" + named + ": " + chosen + " {" + string.Join(" | ", picker.Items) + "}" + Disabled(picker);
                case DatePicker date:
                    return "data" + named + ": " + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture) + Disabled(date);
                case TimePicker time:
                    return "hora" + named + ": " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format, CultureInfo.CurrentCulture);
                case Switch toggle:
                    return "chave" + named + ": " + (toggle.IsToggled ? "ligada" : "desligada") + Disabled(toggle);
                case CheckBox check:
                    return "marcação" + named + ": " + (check.IsChecked ? "marcada" : "desmarcada") + Disabled(check);
                case ActivityIndicator busy:
                    return busy.IsRunning ? "(carregando…)" : null;
                case WebView web:
                    return "web" + named + ": " + ((web.Source as UrlWebViewSource)?.Url ?? "(html)");
                case ListView list:
                    int count = Rows(list).Count();
                    return "lista" + named + ": " + count + (count == 1 ? " linha" : " linhas");
                case Cell cell:
                    return "  - " + (TapTarget(cell) != null ? "<" + text + ">" : text);
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && !HasVisibleContent(view):
                    return "<" + (name ?? view.GetType().Name) + ">";
                default:
                    return null;
            }
        }

        private static void Walk(Element e, List<Element> found)
        {
            // A transparent button laid over a field still takes the finger (FavoredCreate's bank field).
            if (e is VisualElement visual && (!visual.IsVisible || (visual.Opacity <= 0 && !(e is Button))))
            {
                return;
            }

            if (!(e is Page))
            {
                found.Add(e);
            }

            if (e is ListView list)
            {
                int shown = 0;
                foreach (var cell in Rows(list))
                {
                    found.Add(cell);
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View, found);
                    }

                    // At most MaxRows rows are walked here, unlike Android's list, which creates
                    // cells only for the rows scrolled into view.
                    if (++shown >= MaxRows)
                    {
                        break;
                    }
                }

                return;
            }

            foreach (var child in ((IElementController)e).LogicalChildren)
            {
                if (!(child is Page))
                {
                    Walk(child, found);
                }
            }
        }

        /// <summary>The rows of a list as its renderer gets them: one cell per item, made from the item template.</summary>
        public static IEnumerable<Cell> Rows(ListView list)
        {
            var items = list.TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    yield return items[i];
                }

                yield break;
            }

            // Group header cells are left out in this stub, unlike Android's list adapter, which
            // shows a header row before each group's items.
            for (int g = 0; g < items.Count; g++)
            {
                var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                {
                    yield return group[i];
                }
            }
        }

        /// <summary>Where the cell stands in its list, as ListView.NotifyRowTapped takes it.</summary>
        public static (int group, int index) RowPosition(ListView list, Cell cell)
        {
            var items = list.TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                return (-1, items.IndexOf(cell));
            }

            for (int g = 0; g < items.Count; g++)
            {
                var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                {
                    if (group[i] == cell)
                    {
                        return (g, i);
                    }
                }
            }

            return (-1, -1);
        }

        private static string RowText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return Clean(string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " · " + textCell.Detail);
                case SwitchCell switchCell:
                    return Clean(switchCell.Text) + ": " + (switchCell.On ? "ligada" : "desligada");
                case EntryCell entryCell:
                    return Clean(entryCell.Label) + ": " + entryCell.Text;
                case ViewCell viewCell when viewCell.View != null:
                    var parts = new List<Element>();
                    Walk(viewCell.View, parts);
                    return string.Join(" | ", parts.Select(p => p is Entry entry ? entry.Text : p is Label || p is Button ? Text(p) : null).Where(t => !string.IsNullOrEmpty(t)));
                default:
                    return "";
            }
        }

        private static bool HasVisibleContent(View view)
        {
            var inner = new List<Element>();
            Walk(view, inner);
            return inner.Any(i => i != view && (i is Label && Text(i) != null || i is Image || i is Button || i is InputView));
        }

        private static void AddShown(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }

            pages.Add(page);
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    AddShown(masterDetail.Master, pages);
                    AddShown(masterDetail.Detail, pages);
                    break;
                case FlyoutPage flyout:
                    AddShown(flyout.Flyout, pages);
                    AddShown(flyout.Detail, pages);
                    break;
                case NavigationPage navigation:
                    AddShown(Shown(navigation), pages);
                    break;
                case TabbedPage tabs:
                    AddShown(tabs.CurrentPage, pages);
                    break;
                case CarouselPage carousel:
                    AddShown(carousel.CurrentPage, pages);
                    break;
            }
        }

        private static bool Inside<T>(Element e)
        {
            for (e = e.Parent; e != null; e = e.Parent)
            {
                if (e is T)
                {
                    return true;
                }
            }

            return false;
        }

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return null;
            }
        }

        private static string Typed(string text, bool password)
        {
            text = text ?? "";
            return password ? new string('•', text.Length) : text;
        }

        private static string Hint(string placeholder)
        {
            return string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")";
        }

        private static string Disabled(VisualElement e)
        {
            return e.IsEnabled ? "" : " (desativado)";
        }

        private static string Clean(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            return string.Join(" ", text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}

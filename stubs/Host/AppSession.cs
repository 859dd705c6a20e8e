// Stands in for the Android activity that holds the app (MainActivity with Forms' Platform: modal pages, alerts,
// page appearing/disappearing, the back key) and for the user's finger on the screen: the driver that the console
// and the tests use. Every command runs on the main thread and returns once the app is idle again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIBETRO.Stubs.Host.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PRIBETRO.Stubs.Host
{
    public sealed partial class AppSession : IDisposable
    {
        private readonly MainThread main = MainThread.Instance;
        private readonly ModalNavigation modals = new ModalNavigation();
        private readonly List<object> alerts = new List<object>();
        private readonly List<Uri> openedUris = new List<Uri>();
        private List<Page> shown = new List<Page>();
        private VisualElement focused;
        private int errorsSeen;

        private AppSession()
        {
        }

        /// <summary>The session started last (Forms has one application per process).</summary>
        public static AppSession Current { get; private set; }

        public Application Application { get; private set; }

        /// <summary>How long a command waits for the app to become idle, in milliseconds.</summary>
        public int Timeout { get; set; } = 10000;

        /// <summary>True once the app has ended itself, or was left with the back key on its first page.</summary>
        public bool Closed { get; private set; }

        /// <summary>The addresses the app asked the phone to open (Device.OpenUri).</summary>
        public IReadOnlyList<Uri> OpenedUris
        {
            get { lock (openedUris) return openedUris.ToArray(); }
        }

        /// <summary>Every exception the app left unhandled on the main thread (on a phone each one ends the app).</summary>
        public IReadOnlyList<Exception> Errors => main.Errors;

        /// <summary>The page the user works with: the top modal page, else the menu when it is open, else the top of the navigation.</summary>
        public Page CurrentPage => main.Invoke(() => Screen.Top(Root()));

        /// <summary>The open alert or action sheet (newest first shown): its title and message, one a line; null when none is open.</summary>
        public string Alert => main.Invoke(() => AlertText(TopAlert()));

        /// <summary>The buttons of the open alert or action sheet.</summary>
        public IReadOnlyList<string> AlertButtons => main.Invoke(() => Buttons(TopAlert()));

        /// <summary>Boots Forms once per process, creates the application, shows its main page and waits until it is idle.</summary>
        public static AppSession Start(Func<Application> createApplication)
        {
            HeadlessForms.Init();
            Current?.Dispose();
            var session = new AppSession();
            Current = session;
            session.errorsSeen = session.main.Errors.Count;
            session.Do(() => session.Load(createApplication));
            return session;
        }

        /// <summary>The current screen as text: title, toolbar, labels, entries, buttons, pickers, list rows and the open alert.</summary>
        public string Render()
        {
            return main.Invoke(() =>
            {
                string alert = AlertText(TopAlert());
                if (alert != null)
                {
                    alert += Environment.NewLine + string.Join(" ", Buttons(TopAlert()).Select(b => "[" + b + "]"));
                }

                return Screen.Render(Screen.Top(Root()), alert);
            });
        }

        /// <summary>
        /// Taps what shows the text or has the x:Name: a button, toolbar item or tab; a label, image or layout
        /// whose (or whose parent's) TapGestureRecognizer then fires; a list row; a switch or check box.
        /// </summary>
        public void Tap(string textOrName)
        {
            Do(() =>
            {
                RequireNoAlert();
                TapElement(FindOnScreen(textOrName, e => true, Actionable));
            });
        }

        /// <summary>
        /// Focuses the entry (by x:Name or placeholder), clears it and types the text one letter at a time. As with
        /// the phone's keyboard, the app handles each letter before the next comes, and when the app moves the focus
        /// to another entry (Focus()) the next letters go there.
        /// </summary>
        public void Type(string entryNameOrPlaceholder, string text)
        {
            InputView input = null;
            InputView moved = null;
            List<InputView> inputs = null;
            EventHandler<VisualElement.FocusRequestArgs> follow = (sender, args) =>
            {
                if (args.Focus && sender is InputView next)
                {
                    moved = next;
                    args.Result = true;
                }
            };
            Do(() =>
            {
                RequireNoAlert();
                input = (InputView)FindOnScreen(entryNameOrPlaceholder, e => e is InputView, e => true);
                RequireEnabled(input, entryNameOrPlaceholder);
                if (input.IsReadOnly)
                {
                    throw new InvalidOperationException("'" + entryNameOrPlaceholder + "' é somente leitura.");
                }

                Focus(input);
                input.Text = "";
                inputs = Inputs(Screen.Top(Root())).ToList();
                inputs.ForEach(i => i.FocusChangeRequested += follow);
            });
            try
            {
                foreach (char letter in text ?? "")
                {
                    bool full = false;
                    main.Invoke(() =>
                    {
                        if (moved != null && moved != input)
                        {
                            input = moved;
                            Focus(input);
                        }

                        moved = null;
                        string current = input.Text ?? "";
                        full = current.Length >= input.MaxLength;
                        if (!full)
                        {
                            input.Text = current + letter;
                        }
                    });

                    // What the letter queued on the main thread (e.g. the rest of a handler after an await) runs first.
                    main.Invoke(() => { });
                    if (full)
                    {
                        break;
                    }
                }
            }
            finally
            {
                main.Invoke(() => inputs.ForEach(i => i.FocusChangeRequested -= follow));
            }

            Do(() => { });
        }

        // Every entry of the page, shown or not.
        private static IEnumerable<InputView> Inputs(Element e)
        {
            if (e is InputView input)
            {
                yield return input;
            }

            foreach (var child in ((IElementController)e).LogicalChildren)
            {
                foreach (var found in Inputs(child))
                {
                    yield return found;
                }
            }
        }

        /// <summary>Presses the keyboard's enter key in the entry (Completed) or search bar (SearchButtonPressed).</summary>
        public void Complete(string entryNameOrPlaceholder)
        {
            Do(() =>
            {
                RequireNoAlert();
                var input = FindOnScreen(entryNameOrPlaceholder, e => e is Entry || e is SearchBar || e is Editor, e => true);
                Focus((VisualElement)input);
                switch (input)
                {
                    case Entry entry:
                        entry.SendCompleted();
                        break;
                    case SearchBar search:
                        ((ISearchBarController)search).OnSearchButtonPressed();
                        break;
                    case Editor editor:
                        editor.SendCompleted();
                        break;
                }
            });
        }

        /// <summary>Chooses an item of a picker (by x:Name or title), or sets a date picker to a date (dd/MM/aaaa).</summary>
        public void Pick(string pickerName, string item)
        {
            Do(() =>
            {
                RequireNoAlert();
                var view = (VisualElement)FindOnScreen(pickerName, e => e is Picker || e is DatePicker || e is TimePicker, e => true);
                RequireEnabled(view, pickerName);
                Focus(view);
                switch (view)
                {
                    case Picker picker:
                        int index = BestMatch(picker.Items, item);
                        if (index < 0)
                        {
                            throw new InvalidOperationException("'" + pickerName + "' não tem o item '" + item + "'. Itens: " + string.Join(" | ", picker.Items));
                        }

                        picker.SelectedIndex = index;
                        break;
                    case DatePicker date:
                        date.Date = DateTime.Parse(item, CultureInfo.CurrentCulture).Date;
                        break;
                    case TimePicker time:
                        time.Time = TimeSpan.Parse(item, CultureInfo.CurrentCulture);
                        break;
                }

                Unfocus();
            });
        }

        /// <summary>Presses a button of the open alert or action sheet.</summary>
        public void Answer(string button)
        {
            Do(() =>
            {
                var alert = TopAlert() ?? throw new InvalidOperationException("Nenhum alerta aberto.");
                var buttons = Buttons(alert);
                int index = BestMatch(buttons, button);
                if (index < 0)
                {
                    throw new InvalidOperationException("O alerta não tem o botão '" + button + "'. Botões: " + string.Join(" | ", buttons));
                }

                Close(alert, buttons[index]);
            });
        }

        /// <summary>The phone's back key: closes an open alert, else the menu, else goes back a page or closes a modal page.</summary>
        public void Back()
        {
            Do(() =>
            {
                var alert = TopAlert();
                if (alert != null)
                {
                    Close(alert, null);
                    return;
                }

                var top = modals.ModalStack.LastOrDefault();
                if (top != null)
                {
                    if (!top.SendBackButtonPressed())
                    {
                        Application.NavigationProxy.PopModalAsync(false);
                    }

                    return;
                }

                switch (Application.MainPage)
                {
                    case MasterDetailPage masterDetail when masterDetail.IsPresented:
                        masterDetail.IsPresented = false;
                        return;
                    case FlyoutPage flyout when flyout.IsPresented:
                        flyout.IsPresented = false;
                        return;
                }

                if (!Application.MainPage.SendBackButtonPressed())
                {
                    Quit();
                }
            });
        }

        /// <summary>Scrolls a list to its end, as a finger does: its last row comes on screen (ItemAppearing).</summary>
        public void Scroll(string listName)
        {
            var list = Find<ListView>(listName);
            Do(() =>
            {
                RequireNoAlert();
                var rows = list.TemplatedItems;
                if (rows.Count > 0)
                {
                    ((IListViewController)list).SendCellAppearing(rows[rows.Count - 1]);
                }
            });
        }

        /// <summary>Opens the side menu (MasterDetailPage.IsPresented) with a swipe, where the app lets it (IsGestureEnabled).</summary>
        public void OpenMenu()
        {
            Do(() =>
            {
                RequireNoAlert();
                switch (Root())
                {
                    case MasterDetailPage masterDetail when masterDetail.IsGestureEnabled:
                        masterDetail.IsPresented = true;
                        break;
                    case FlyoutPage flyout when flyout.IsGestureEnabled:
                        flyout.IsPresented = true;
                        break;
                    default:
                        throw new InvalidOperationException("Esta tela não tem menu.");
                }
            });
        }

        /// <summary>Waits until the app is idle: nothing queued on the main thread and no async handler running (or it waits for an alert).</summary>
        public bool Idle(int ms = -1)
        {
            return main.WaitIdle(ms < 0 ? Timeout : ms, HasAlert);
        }

        /// <summary>Checks the condition on the main thread until it holds or the time runs out; tells which.</summary>
        public bool WaitUntil(Func<bool> condition, int ms = -1)
        {
            long deadline = Environment.TickCount64 + (ms < 0 ? Timeout : ms);
            while (!main.Invoke(condition))
            {
                if (Environment.TickCount64 >= deadline)
                {
                    return false;
                }

                Thread.Sleep(20);
            }

            return true;
        }

        /// <summary>Runs code on the main thread (to read or change the app's objects) and returns its result.</summary>
        public T OnMain<T>(Func<T> function)
        {
            return main.Invoke(function);
        }

        /// <summary>The view, toolbar item, tab or list row on the current page that shows the text or has the x:Name.</summary>
        public T Find<T>(string textOrName) where T : Element
        {
            return main.Invoke(() => (T)FindOnScreen(textOrName, e => e is T, e => true));
        }

        /// <summary>Sends the app to sleep (Forms saves Application.Properties then) and stops the session.</summary>
        public void Dispose()
        {
            main.Invoke(() =>
            {
                Application?.SendSleep();
                main.Drained -= Sync;
                HeadlessForms.Services.UriOpened -= UriOpened;
                HeadlessForms.Services.QuitRequested -= Quit;
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            });
            if (Current == this)
            {
                Current = null;
            }

            Disposing();
        }

        // What the app's start adds (the device services, the Api stand-in), and what it stops at the end.
        partial void Loading();

        partial void Disposing();

        internal void Quit()
        {
            Closed = true;
            Console.WriteLine("[host] o app foi fechado");
        }

        private void Load(Func<Application> createApplication)
        {
            main.ForgetOperations();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Open(args));
            HeadlessForms.Services.UriOpened += UriOpened;
            HeadlessForms.Services.QuitRequested += Quit;
            main.Drained += Sync;
            Loading();

            Application = createApplication();
            Application.NavigationProxy.Inner = modals;
            Application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                }
            };
            Application.SendStart();
        }

        private void Do(Action command)
        {
            main.Invoke(command);
            Idle();
            var errors = main.Errors;
            if (errors.Count > errorsSeen)
            {
                var first = errors[errorsSeen];
                errorsSeen = errors.Count;
                throw new InvalidOperationException("O app falhou: " + first.Message, first);
            }
        }

        private Page Root()
        {
            return modals.ModalStack.LastOrDefault() ?? Application.MainPage;
        }

        // What the platform does after every pass of the main thread: the pages now on screen are platform-enabled
        // (so their alerts show), those that left get Disappearing and those that came get Appearing.
        private void Sync()
        {
            if (Current != this || Application?.MainPage == null)
            {
                return;
            }

            var now = Screen.ShownPages(Root());
            foreach (var page in now)
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                }
            }

            var before = shown;
            shown = now;
            foreach (var page in Enumerable.Reverse(before))
            {
                if (!now.Contains(page))
                {
                    page.SendDisappearing();
                }
            }

            foreach (var page in now)
            {
                if (!before.Contains(page))
                {
                    page.SendAppearing();
                }
            }
        }

        private void UriOpened(Uri uri)
        {
            lock (openedUris)
            {
                openedUris.Add(uri);
            }
        }

        private void Open(object alert)
        {
            lock (alerts)
            {
                alerts.Add(alert);
            }
        }

        private object TopAlert()
        {
            lock (alerts)
            {
                return alerts.LastOrDefault();
            }
        }

        private bool HasAlert()
        {
            lock (alerts)
            {
                return alerts.Count > 0;
            }
        }

        private void Close(object alert, string button)
        {
            lock (alerts)
            {
                alerts.Remove(alert);
            }

            switch (alert)
            {
                case AlertArguments message:
                    message.SetResult(button != null && button == message.Accept);
                    break;
                case ActionSheetArguments sheet:
                    sheet.SetResult(button);
                    break;
            }
        }

        private static string AlertText(object alert)
        {
            switch (alert)
            {
                case AlertArguments message:
                    return string.Join(Environment.NewLine, new[] { message.Title, message.Message }.Where(t => !string.IsNullOrEmpty(t)));
                case ActionSheetArguments sheet:
                    return sheet.Title ?? "";
                default:
                    return null;
            }
        }

        private static List<string> Buttons(object alert)
        {
            var buttons = new List<string>();
            switch (alert)
            {
                case AlertArguments message:
                    buttons.Add(message.Accept);
                    buttons.Add(message.Cancel);
                    break;
                case ActionSheetArguments sheet:
                    buttons.Add(sheet.Destruction);
                    buttons.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
                    buttons.Add(sheet.Cancel);
                    break;
            }

            buttons.RemoveAll(string.IsNullOrEmpty);
            return buttons;
        }

        private void RequireNoAlert()
        {
            string alert = AlertText(TopAlert());
            if (alert != null)
            {
                throw new InvalidOperationException("Há um alerta aberto: " + alert);
            }
        }

        private static void RequireEnabled(VisualElement view, string key)
        {
            for (Element e = view; e is VisualElement visual; e = e.Parent)
            {
                if (!visual.IsEnabled)
                {
                    throw new InvalidOperationException("'" + key + "' está desativado.");
                }
            }
        }

        private Element FindOnScreen(string key, Func<Element, bool> kind, Func<Element, bool> preferred)
        {
            var page = Screen.Top(Root());
            var candidates = Screen.Elements(page).Where(kind).ToList();
            Func<string, bool> exact = k => k == key;
            Func<string, bool> loose = k => k != null && k.IndexOf(key, StringComparison.CurrentCultureIgnoreCase) >= 0;
            var found = candidates.FirstOrDefault(e => preferred(e) && Keys(e).Any(exact))
                ?? candidates.FirstOrDefault(e => Keys(e).Any(exact))
                ?? candidates.FirstOrDefault(e => preferred(e) && Keys(e).Any(loose))
                ?? candidates.FirstOrDefault(e => Keys(e).Any(loose));
            if (found == null)
            {
                throw new InvalidOperationException("Nada na tela corresponde a '" + key + "'." + Environment.NewLine + Screen.Render(page, null));
            }

            return found;
        }

        private static IEnumerable<string> Keys(Element e)
        {
            yield return Screen.Name(e);
            yield return Screen.Text(e);
            switch (e)
            {
                case InputView input:
                    yield return (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    break;
                case Picker picker:
                    yield return picker.Title;
                    break;
            }
        }

        private static bool Actionable(Element e)
        {
            return e is Button || e is ImageButton || e is ToolbarItem || e is Page || e is Cell || e is Switch || e is CheckBox
                || Screen.TapTarget(e) != null;
        }

        private void TapElement(Element e)
        {
            string key = Screen.Text(e) ?? Screen.Name(e) ?? e.GetType().Name;
            switch (e)
            {
                case Button button:
                    RequireEnabled(button, key);
                    button.SendClicked();
                    return;
                case ImageButton imageButton:
                    RequireEnabled(imageButton, key);
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case ToolbarItem toolbarItem:
                    if (!toolbarItem.IsEnabled)
                    {
                        throw new InvalidOperationException("'" + key + "' está desativado.");
                    }

                    ((IMenuItemController)toolbarItem).Activate();
                    return;
                case Page tab when tab.Parent is TabbedPage tabs:
                    tabs.CurrentPage = tab;
                    return;
                case Switch toggle:
                    RequireEnabled(toggle, key);
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case CheckBox check:
                    RequireEnabled(check, key);
                    check.IsChecked = !check.IsChecked;
                    return;
            }

            var target = Screen.TapTarget(e);
            if (target != null)
            {
                RequireEnabled(target, key);
                foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    recognizer.SendTapped(target);
                }

                return;
            }

            var cell = e as Cell;
            for (var parent = e.Parent; cell == null && parent != null; parent = parent.Parent)
            {
                cell = parent as Cell;
            }

            if (cell != null && Screen.ListOf(cell) is ListView list)
            {
                RequireEnabled(list, key);
                var (group, index) = Screen.RowPosition(list, cell);
                if (group < 0)
                {
                    list.NotifyRowTapped(index, cell);
                }
                else
                {
                    list.NotifyRowTapped(group, index, cell);
                }

                return;
            }

            if (e is InputView input)
            {
                RequireEnabled(input, key);
                Focus(input);
                return;
            }

            throw new InvalidOperationException("'" + key + "' não reage a toques.");
        }

        private void Focus(VisualElement view)
        {
            if (focused == view)
            {
                return;
            }

            Unfocus();
            ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            focused = view;
        }

        private void Unfocus()
        {
            if (focused != null)
            {
                ((IElementController)focused).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                focused = null;
            }
        }

        private static int BestMatch(IList<string> items, string wanted)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == wanted)
                {
                    return i;
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (string.Equals(items[i], wanted, StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && items[i].IndexOf(wanted, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

/*
 * Stand-in for the phone's screen and its user, on the headless platform (HeadlessPlatform).
 * As Android's renderer does, it enables every page the app holds (so alerts are shown), sends
 * Appearing/Disappearing as pages come and go (push, pop, Detail, MainPage, tabs, modal pages),
 * keeps the modal stack, and rejects a PushAsync outside any NavigationPage. After each operation
 * it runs the app's pending work and prints what the phone shows: the title, toolbar items, an
 * open alert, action sheet or prompt, open popups (Rg.Plugins.Popup) and the page's visible
 * elements in order, list rows built from their templates. The user's operations (tap, type, pick,
 * menu, back, answer, scan, drag) are raised through the same public calls a renderer uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Headless
{
    public sealed class HeadlessScreen
    {
        private static readonly Dictionary<Type, FieldInfo[]> _namedFields = new Dictionary<Type, FieldInfo[]>();

        private readonly Application _app;
        private readonly UiLoop _loop;
        private readonly List<Page> _modals = new List<Page>();
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private readonly ConditionalWeakTable<CollectionView, Dictionary<object, View>> _rows = new ConditionalWeakTable<CollectionView, Dictionary<object, View>>();
        private List<Page> _shown = new List<Page>();
        private string _note;

        // Raised by `drag <row> <row>` with the two rows' indexes in their list (the host hands it
        // to the app's IDraggableViewCell).
        public event Action<int, int> Dragged;

        public bool Closed { get; private set; }

        internal HeadlessScreen(Application app)
        {
            _app = app;
            _loop = HeadlessPlatform.Loop;
            app.NavigationProxy.Inner = new AndroidNavigation(_modals);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => Show(new Dialog
            {
                Kind = "alert", Title = a.Title, Message = a.Message,
                Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                Answer = b => a.SetResult(b == a.Accept),
                Dismiss = () => a.SetResult(false)
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) => Show(new Dialog
            {
                Kind = "sheet", Title = a.Title,
                Buttons = a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray(),
                Answer = b => a.SetResult(b),
                Dismiss = () => a.SetResult(null)
            }));
            // Here an answer longer than MaxLength is cut: with MaxLength 4, "abcdef" gives
            // "abcd". On the phone the edit box stops input at that length. Pressing Accept
            // returns InitialValue, or "" when it is null, because no text was typed. Pressing
            // Cancel gives null, as dismissing does.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) => Show(new Dialog
            {
                Kind = "prompt", Title = a.Title, Message = a.Message, Value = a.InitialValue ?? a.Placeholder,
                Buttons = new[] { a.Accept, a.Cancel },
                Answer = b => a.SetResult(b == a.Cancel ? null : b == a.Accept ? a.InitialValue ?? "" : a.MaxLength >= 0 && b.Length > a.MaxLength ? b.Substring(0, a.MaxLength) : b),
                Dismiss = () => a.SetResult(null),
                TakesText = true
            }));
            Do(() =>
            {
                while (PopupNavigation.PopupStack.Count > 0)
                    PopupNavigation.PopAsync();
                app.SendStart();
            });
        }

        // A dialog asked for on any thread opens on the UI loop.
        private void Show(Dialog dialog) => _loop.Post(_ => _dialogs.Add(dialog), null);

        internal void Detach()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        // Ends Run after the current command (the host's way to close the app).
        public void Close() => Closed = true;

        public string Screen() => Do(() => { });

        // Runs code on the UI loop (as if on the phone's main thread), then the app's pending work.
        public string Invoke(Action action) => Do(action);

        public void Pump() => Do(() => { });

        public string Tap(string text) => Do(() =>
        {
            NoDialog();
            var shot = Take();
            var hit = Find(shot.Active, text, i => i.Tap != null, false);
            if (hit == null && shot.Popup != null && Find(shot.Page, text, i => i.Tap != null, false) != null)
            {
                // The popup covers the page: the tap lands on its background.
                shot.Popup.SendBackgroundClick();
                _note = $"'{text}' is under the popup: tapped the popup's background";
                return;
            }
            (hit ?? throw NotFound("nothing to tap", text)).Tap();
        });

        public string Type(string field, string text) => Do(() =>
        {
            NoDialog();
            var shot = Take();
            var hit = Find(shot.Active, field, i => i.Field != null && !(i.Field is Picker), true);
            var view = (VisualElement)hit.Field;
            Enabled(view, field);
            switch (view)
            {
                case InputView input:
                    // The whole text arrives in one assignment between a focus and an unfocus, so
                    // TextChanged fires once. On the phone typing changes the text key by key.
                    // Completed is not raised here, since no return key is pressed.
                    view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    input.Text = text;
                    view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    break;
                case DatePicker date:
                    // The text is parsed in the current culture and set straight on the picker,
                    // where the phone would open a date dialog; text that does not parse throws,
                    // and Run prints that as an error line.
                    date.Date = DateTime.Parse(text, CultureInfo.CurrentCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text, CultureInfo.CurrentCulture);
                    break;
            }
        });

        public string Pick(string field, string item) => Do(() =>
        {
            NoDialog();
            var picker = (Picker)Find(Take().Active, field, i => i.Field is Picker, true).Field;
            Enabled(picker, field);
            var index = Match(picker.Items, item);
            if (index < 0)
                throw new InvalidOperationException($"'{field}' has no item '{item}' (items: {string.Join(" | ", picker.Items)})");
            // SelectedIndex is set directly, and the phone's list dialog never opens. The item is
            // the one that equals the wanted text after Norm, else the first that contains it; for
            // example "red" picks "Dark red" only when no item is exactly "red".
            picker.SelectedIndex = index;
        });

        public string Menu() => Do(() =>
        {
            NoDialog();
            var flyout = Chain(false).OfType<FlyoutPage>().LastOrDefault() ?? throw new InvalidOperationException("this page has no menu");
            flyout.IsPresented = true;
        });

        // The Android back button: closes a dialog, else goes to the top popup, else closes an open
        // menu, else goes to the page (a page that does not handle it pops itself).
        public string Back() => Do(() =>
        {
            if (_dialogs.Count > 0)
            {
                var dialog = _dialogs[_dialogs.Count - 1];
                _dialogs.Remove(dialog);
                dialog.Dismiss();
            }
            else if (PopupNavigation.PopupStack.Count > 0)
            {
                if (!PopupNavigation.PopupStack[PopupNavigation.PopupStack.Count - 1].SendBackButtonPressed())
                    PopupNavigation.PopAsync();
            }
            else if (Chain(false).OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented) is FlyoutPage flyout)
                flyout.IsPresented = false;
            else if (!Root.SendBackButtonPressed())
                _note = "back was not handled: Android leaves the app here";
        });

        // Presses a button of the open alert or action sheet, or for a prompt its buttons or
        // anything else as the text typed into it.
        public string Answer(string text) => Do(() =>
        {
            var dialog = _dialogs.LastOrDefault() ?? throw new InvalidOperationException("no alert is open");
            var index = Match(dialog.Buttons, text);
            if (dialog.TakesText && index >= 0 && Norm(dialog.Buttons[index]) != Norm(text))
                index = -1;
            if (index < 0 && !dialog.TakesText)
                throw new InvalidOperationException($"the {dialog.Kind} has no button '{text}' (buttons: {string.Join(" | ", dialog.Buttons)})");
            _dialogs.Remove(dialog);
            dialog.Answer(index < 0 ? text : dialog.Buttons[index]);
        });

        // The camera of the open scanner page reads `text`.
        public string Scan(string text) => Do(() =>
        {
            var scanner = _shown.OfType<ZXingScannerPage>().LastOrDefault() ?? throw new InvalidOperationException("no scanner is open");
            if (!scanner.Read(text))
                throw new InvalidOperationException("the scanner is not scanning");
        });

        public string Drag(string fromRow, string toRow) => Do(() =>
        {
            NoDialog();
            var shot = Take();
            var from = Find(shot.Active, fromRow, i => i.Row >= 0, true);
            var to = Find(shot.Active, toRow, i => i.Row >= 0 && i.List == from.List, true);
            if (Dragged == null)
                throw new InvalidOperationException("nothing handles dragging rows");
            Dragged(from.Row, to.Row);
        });

        // One command as typed: screen, tap <text>, type <field> <text>, pick <field> <item>, menu,
        // back, answer <button or text>, scan <text>, drag <row> <row>, quit. A field or row with
        // spaces is written in double quotes. Returns the screen, or null after quit.
        public string Execute(string command)
        {
            var (verb, rest) = Next(command);
            switch (verb.ToLowerInvariant())
            {
                case "":
                case "screen": return Screen();
                case "tap": return Tap(Unquote(rest));
                case "type": { var (field, text) = Next(rest); return Type(field, Unquote(text)); }
                case "pick": { var (field, item) = Next(rest); return Pick(field, Unquote(item)); }
                case "menu": return Menu();
                case "back": return Back();
                case "answer": return Answer(Unquote(rest));
                case "scan": return Scan(Unquote(rest));
                case "drag": { var (from, to) = Next(rest); return Drag(from, Unquote(to)); }
                case "quit": Close(); return null;
                default: throw new InvalidOperationException($"unknown command '{verb}' (screen, tap, type, pick, menu, back, answer, scan, drag, quit)");
            }
        }

        // The text screen: prints the screen, then one command a line until quit, Close or the end.
        public void Run(TextReader input, TextWriter output)
        {
            output.WriteLine(Screen());
            string line;
            while (!Closed && (line = input.ReadLine()) != null)
            {
                string shown;
                try
                {
                    shown = Execute(line);
                }
                catch (Exception e)
                {
                    output.WriteLine($"error: {e.Message}");
                    if (e.InnerException != null)
                        Console.Error.WriteLine(e.InnerException);
                    shown = Closed ? null : Screen();
                }
                if (shown != null)
                    output.WriteLine(shown);
                output.Flush();
            }
        }

        private string Do(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_loop);
            try
            {
                _note = null;
                Exception error = null;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                Sync();
                _loop.Pump(() => _dialogs.Count > 0, Sync);
                if (error != null)
                    ExceptionDispatchInfo.Throw(error);
                // The first exception thrown by queued work becomes this command's error, and the
                // others are cleared. The app keeps running with whatever state the exception
                // left. On the phone an unhandled exception on the main thread ends the app.
                if (_loop.Crashes.Count > 0)
                {
                    var crash = _loop.Crashes[0];
                    _loop.Crashes.Clear();
                    throw new InvalidOperationException($"the app crashed: {crash.GetType().Name}: {crash.Message}", crash);
                }
                return Render();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private Page Root => _modals.Count > 0 ? _modals[_modals.Count - 1] : _app.MainPage;

        // The pages on screen, outermost first; a flyout menu counts as shown (Android keeps it attached).
        private List<Page> Chain(bool withFlyout)
        {
            var chain = new List<Page>();
            for (var page = Root; page != null;)
            {
                chain.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (withFlyout && flyout.Flyout != null)
                        chain.Add(flyout.Flyout);
                    page = flyout.Detail;
                }
                else
                    page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        private IEnumerable<Page> Tree(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            var children = page is NavigationPage nav ? nav.Navigation.NavigationStack
                : page is TabbedPage tabs ? tabs.Children
                : page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : (IEnumerable<Page>)new Page[0];
            foreach (var child in children.SelectMany(Tree))
                yield return child;
        }

        // Enables every page the app holds and sends Appearing/Disappearing for the pages that came
        // on or went off the screen, until the app's handlers change nothing more.
        private void Sync()
        {
            // Appearing and Disappearing are sent for at most ten rounds of changes per Sync. If
            // the app's handlers keep changing the shown pages after that, the rest waits for the
            // next Sync. The Android renderer has no such cap.
            for (var round = 0; round < 10; round++)
            {
                foreach (var page in Tree(_app.MainPage).Concat(_modals.SelectMany(Tree)).ToList())
                {
                    if (!page.IsPlatformEnabled)
                        page.IsPlatformEnabled = true;
                }
                var shown = Chain(true);
                if (shown.SequenceEqual(_shown))
                    return;
                var gone = _shown.Where(p => !shown.Contains(p)).Reverse().ToList();
                var come = shown.Where(p => !_shown.Contains(p)).ToList();
                _shown = shown;
                gone.ForEach(p => p.SendDisappearing());
                come.ForEach(p => p.SendAppearing());
            }
        }

        private void NoDialog()
        {
            if (_dialogs.Count > 0)
                throw new InvalidOperationException($"an {_dialogs[_dialogs.Count - 1].Kind} is open: answer it or go back");
        }

        private static void Enabled(VisualElement view, string name)
        {
            if (!view.IsEnabled || view is InputView input && input.IsReadOnly)
                throw new InvalidOperationException($"'{name}' is disabled");
        }

        private sealed class Dialog
        {
            public string Kind, Title, Message, Value;
            public string[] Buttons;
            public Action<string> Answer;
            public Action Dismiss;
            public bool TakesText;
        }

        // What the screen shows, with what each shown thing does when used.
        private sealed class Shot
        {
            public string Title;
            public bool Busy;
            public List<Item> Toolbar = new List<Item>(), Tabs = new List<Item>(), Page = new List<Item>();
            public List<(PopupPage Page, List<Item> Items)> Popups = new List<(PopupPage, List<Item>)>();
            public PopupPage Popup => Popups.Count > 0 ? Popups[Popups.Count - 1].Page : null;
            public List<Item> Active => Popups.Count > 0 ? Popups[Popups.Count - 1].Items : Toolbar.Concat(Tabs).Concat(Page).ToList();
        }

        private sealed class Item
        {
            public string Text;                 // the line shown; null for the parts of a list row
            public int Indent;
            public List<string> Keys = new List<string>();
            public Action Tap;
            public Element Field;               // what `type` or `pick` fills in
            public object List;
            public int Row = -1;
            public List<string> Parts;          // a list row's texts
        }

        private Shot Take()
        {
            var shot = new Shot();
            var chain = Chain(false);
            var flyout = chain.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented && f.Flyout != null);
            shot.Busy = chain.Any(p => p.IsBusy);
            if (flyout != null)
            {
                shot.Title = flyout.Flyout.Title;
                shot.Page = Walk(flyout.Flyout);
            }
            else
            {
                var nav = chain.OfType<NavigationPage>().LastOrDefault();
                shot.Title = nav?.CurrentPage?.Title ?? chain.LastOrDefault()?.Title;
                foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                {
                    var text = item.Text ?? (item.IconImageSource as FileImageSource)?.File ?? "item";
                    shot.Toolbar.Add(new Item { Text = $"[{text}]", Keys = { text }, Tap = ((IMenuItemController)item).Activate });
                }
                foreach (var tabs in chain.OfType<TabbedPage>())
                {
                    foreach (var child in tabs.Children)
                        shot.Tabs.Add(new Item { Text = child == tabs.CurrentPage ? $"*{child.Title}*" : $"[{child.Title}]", Keys = { child.Title }, Tap = () => tabs.CurrentPage = child });
                }
                shot.Page = Walk(chain.LastOrDefault());
            }
            foreach (var popup in PopupNavigation.PopupStack)
                shot.Popups.Add((popup, Walk(popup)));
            return shot;
        }

        private string Render()
        {
            var shot = Take();
            var text = new StringBuilder();
            text.AppendLine($"== {shot.Title} ==" + (shot.Busy ? " (busy)" : ""));
            if (shot.Toolbar.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" ", shot.Toolbar.Select(i => i.Text)));
            var dialog = _dialogs.LastOrDefault();
            if (dialog != null)
            {
                text.AppendLine($"{dialog.Kind}: {dialog.Title}");
                if (!string.IsNullOrEmpty(dialog.Message))
                    text.AppendLine("  " + Flat(dialog.Message));
                if (dialog.TakesText)
                    text.AppendLine($"  text: {dialog.Value}");
                text.AppendLine("  " + string.Join(" ", dialog.Buttons.Select(b => $"[{b}]")));
            }
            foreach (var (page, items) in shot.Popups)
            {
                text.AppendLine($"popup: {page.Title}");
                Lines(text, items, 1);
            }
            if (shot.Tabs.Count > 0)
                text.AppendLine("tabs: " + string.Join(" ", shot.Tabs.Select(i => i.Text)));
            Lines(text, shot.Page, 0);
            if (_note != null)
                text.AppendLine($"note: {_note}");
            return text.ToString().TrimEnd();
        }

        private static void Lines(StringBuilder text, List<Item> items, int indent)
        {
            foreach (var item in items.Where(i => i.Text != null))
                text.AppendLine(new string(' ', 2 * (indent + item.Indent)) + item.Text);
        }

        private List<Item> Walk(Page page)
        {
            var walker = new Walker(this);
            if (page != null)
                walker.Walk(page, 0, null);
            return walker.Items;
        }

        private sealed class Walker
        {
            private readonly HeadlessScreen _screen;
            private string _label;

            public readonly List<Item> Items = new List<Item>();

            public Walker(HeadlessScreen screen)
            {
                _screen = screen;
            }

            public void Walk(Element element, int indent, Item row)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return;
                switch (element)
                {
                    case Label label:
                        var text = Flat(label.Text ?? label.FormattedText?.ToString());
                        if (text.Length == 0)
                            return;
                        var tap = TapOf(label);
                        var before = _label;
                        Add(new Item { Text = tap != null && row == null ? $"[{text}]" : text, Keys = { text }, Tap = tap }, indent, row);
                        // A bare mark such as the required "*" leaves the field named by the label before it.
                        _label = Norm(text).Length > 0 ? text : before;
                        return;
                    case Button button:
                        var name = Flat(button.Text).Length > 0 ? Flat(button.Text) : ImageName(button.ImageSource);
                        // A tap on a disabled button throws here, so the command reports an error.
                        // On the phone the touch is simply ignored.
                        Add(new Item { Text = $"[{name}]" + Disabled(button), Keys = { name }, Tap = () => { Enabled(button, name); button.SendClicked(); } }, indent, row);
                        return;
                    case ImageButton imageButton:
                        var image = ImageName(imageButton.Source);
                        Add(new Item { Text = $"[{image}]" + Disabled(imageButton), Keys = { image }, Tap = () => { Enabled(imageButton, image); imageButton.SendClicked(); } }, indent, row);
                        return;
                    case Image picture:
                        var owner = Tappable(picture);
                        if (owner != null && (owner == picture || !HasText(owner)))
                            Add(new Item { Text = $"[{ImageName(picture.Source)}]", Keys = { ImageName(picture.Source) }, Tap = TapOf(picture) }, indent, row);
                        return;
                    case InputView input:
                        var password = input is Entry entry && entry.IsPassword;
                        var value = password && !string.IsNullOrEmpty(input.Text) ? new string('*', input.Text.Length) : input.Text;
                        Field(input, input.Placeholder, value + Disabled(input), indent, row);
                        return;
                    case Picker picker:
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                        Field(picker, picker.Title, $"{selected} (pick: {string.Join(" | ", picker.Items)})" + Disabled(picker), indent, row);
                        return;
                    case DatePicker date:
                        Field(date, null, date.Date.ToString(date.Format, CultureInfo.CurrentCulture) + Disabled(date), indent, row);
                        return;
                    case TimePicker time:
                        Field(time, null, DateTime.Today.Add(time.Time).ToString(time.Format, CultureInfo.CurrentCulture) + Disabled(time), indent, row);
                        return;
                    case Switch toggle:
                        Check(toggle, Switch.IsToggledProperty, indent, row);
                        return;
                    case CheckBox check:
                        Check(check, CheckBox.IsCheckedProperty, indent, row);
                        return;
                    case ActivityIndicator busy:
                        if (busy.IsRunning)
                            Add(new Item { Text = "(busy)" }, indent, row);
                        return;
                    case ListView list:
                        Header(list.Header, indent);
                        var cells = list.TemplatedItems;
                        for (var i = 0; i < cells.Count; i++)
                        {
                            var cell = cells[i];
                            var index = i;
                            var line = Row(list, i, Equals(cell.BindingContext, list.SelectedItem) && list.SelectedItem != null, () => list.NotifyRowTapped(index, cell), indent);
                            if (cell is TextCell textCell)
                            {
                                Add(new Item { Text = Flat(textCell.Text), Keys = { Flat(textCell.Text) } }, indent, line);
                                if (!string.IsNullOrEmpty(textCell.Detail))
                                    Add(new Item { Text = Flat(textCell.Detail), Keys = { Flat(textCell.Detail) } }, indent, line);
                            }
                            else if (cell is ViewCell viewCell && viewCell.View != null)
                                Walk(viewCell.View, indent, line);
                            Close(line);
                        }
                        Header(list.Footer, indent);
                        return;
                    case CollectionView collection:
                        Header(collection.Header, indent, collection);
                        var items = collection.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                        if (items.Count == 0 && collection.EmptyView is string empty)
                            Add(new Item { Text = empty }, indent, row);
                        else if (items.Count == 0)
                            Header(collection.EmptyView, indent, collection);
                        // A grouped list shows each group's header, then the group's items.
                        var groups = collection.IsGrouped ? items : new List<object>();
                        if (collection.IsGrouped)
                            items = groups.SelectMany(g => new[] { g }.Concat(((IEnumerable)g).Cast<object>())).ToList();
                        var views = _screen._rows.GetValue(collection, NewRows);
                        var kept = new Dictionary<object, View>();
                        for (var i = 0; i < items.Count; i++)
                        {
                            var item = items[i];
                            var isGroup = groups.Contains(item);
                            if (item == null || !views.TryGetValue(item, out var view))
                                view = RowView(collection, item, isGroup ? collection.GroupHeaderTemplate : null);
                            if (item != null)
                                kept[item] = view;
                            if (isGroup)
                            {
                                Walk(view, indent, null);
                                continue;
                            }
                            var mode = collection.SelectionMode;
                            var chosen = mode == SelectionMode.Single ? Equals(collection.SelectedItem, item) && item != null : mode == SelectionMode.Multiple && collection.SelectedItems.Contains(item);
                            var line = Row(collection, i, chosen, mode == SelectionMode.None ? (Action)null : () => Select(collection, item), indent);
                            Walk(view, indent, line);
                            Close(line);
                        }
                        views.Clear();
                        foreach (var pair in kept)
                            views[pair.Key] = pair.Value;
                        Header(collection.Footer, indent, collection);
                        return;
                }
                var isChecked = element.GetType().GetField("IsCheckedProperty", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as BindableProperty;
                if (isChecked != null && element is VisualElement checkable)
                {
                    Check(checkable, isChecked, indent, row);
                    return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child, indent, row);
            }

            private void Header(object header, int indent, ItemsView owner = null)
            {
                if (header is View view)
                {
                    // As the platform does, a list's header or footer view is its logical child.
                    if (owner != null && view.Parent == null)
                        owner.AddLogicalChild(view);
                    Walk(view, indent, null);
                }
                else if (header is string text)
                    Add(new Item { Text = text }, indent, null);
            }

            private Item Row(object list, int index, bool chosen, Action tap, int indent)
            {
                var line = new Item { List = list, Row = index, Tap = tap, Parts = new List<string>(), Indent = indent, Text = chosen ? "* " : "- " };
                Items.Add(line);
                _label = null;
                return line;
            }

            private static void Close(Item line)
            {
                line.Text += string.Join(" | ", line.Parts);
                line.Keys.Add(string.Join(" | ", line.Parts));
            }

            private void Add(Item item, int indent, Item row)
            {
                if (row != null)
                {
                    row.Parts.Add(item.Text);
                    item.Text = null;
                    item.List = row.List;
                    item.Row = row.Row;
                    item.Tap = item.Tap ?? row.Tap;
                }
                item.Indent = indent;
                Items.Add(item);
                _label = null;
            }

            // A label just before a field names it, and is shown as the field's name only.
            private string Label(Item row)
            {
                var last = Items.LastOrDefault();
                if (_label != null && row == null && last?.Text == _label)
                    Items.Remove(last);
                return _label;
            }

            private void Field(VisualElement field, string placeholder, string value, int indent, Item row)
            {
                var xname = NameOf(field);
                var label = Label(row);
                var name = !string.IsNullOrEmpty(placeholder) ? placeholder : label ?? xname ?? field.GetType().Name;
                var item = new Item { Text = $"{name}: {value}", Field = field, Tap = TapOf(field) };
                item.Keys.AddRange(new[] { placeholder, label, xname }.Where(k => !string.IsNullOrEmpty(k)));
                Add(item, indent, row);
            }

            private void Check(VisualElement check, BindableProperty property, int indent, Item row)
            {
                var name = Label(row) ?? NameOf(check) ?? check.GetType().Name;
                var on = (bool)check.GetValue(property);
                var item = new Item { Text = $"{name}: {(on ? "on" : "off")}" + Disabled(check), Keys = { name }, Tap = () => { Enabled(check, name); check.SetValue(property, !on); } };
                if (NameOf(check) is string xname)
                    item.Keys.Add(xname);
                Add(item, indent, row);
            }

            // The row views kept for a list; a new ItemsSource drops them, as the phone's list makes
            // new cells for a new source.
            private static Dictionary<object, View> NewRows(CollectionView collection)
            {
                var views = new Dictionary<object, View>();
                collection.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName)
                        views.Clear();
                };
                return views;
            }

            private static View RowView(CollectionView collection, object item, DataTemplate groupHeader)
            {
                var template = groupHeader ?? (collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate);
                var content = template?.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = collection;
                return view;
            }

            private static void Select(CollectionView collection, object item)
            {
                if (collection.SelectionMode == SelectionMode.Single)
                    collection.SelectedItem = item;
                else if (!collection.SelectedItems.Remove(item))
                    collection.SelectedItems.Add(item);
            }

            private static string Disabled(VisualElement view) => view.IsEnabled ? "" : " (disabled)";
        }

        // The nearest view from `element` up to its page or list row that reacts to a tap.
        private static View Tappable(Element element)
        {
            for (var e = element; e != null && !(e is Page || e is Cell || e is ItemsView || e is ListView); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            }
            return null;
        }

        private static Action TapOf(Element element)
        {
            var view = Tappable(element);
            if (view == null)
                return null;
            return () =>
            {
                Enabled(view, "it");
                // Only the first TapGestureRecognizer is fired, and its NumberOfTapsRequired is
                // not checked. Android's renderer fires each tap recognizer whose tap count
                // matches the taps made.
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            };
        }

        private static bool HasText(Element element)
        {
            return element is Label label && Flat(label.Text ?? label.FormattedText?.ToString()).Length > 0
                || element is Button button && Flat(button.Text).Length > 0
                || ((IElementController)element).LogicalChildren.Any(c => (!(c is VisualElement v) || v.IsVisible) && HasText(c));
        }

        // The x:Name of an element: the field a XAML class (page or view) holds it in.
        private static string NameOf(Element element)
        {
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                var type = owner.GetType();
                if (type.Assembly == typeof(Element).Assembly)
                    continue;
                if (!_namedFields.TryGetValue(type, out var fields))
                {
                    var found = new List<FieldInfo>();
                    for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                        found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(f => typeof(Element).IsAssignableFrom(f.FieldType)));
                    _namedFields[type] = fields = found.ToArray();
                }
                var field = fields.FirstOrDefault(f => ReferenceEquals(f.GetValue(owner), element));
                if (field != null)
                    return field.Name;
            }
            return null;
        }

        private static string ImageName(ImageSource source) => (source as FileImageSource)?.File ?? "image";

        private static string Flat(string text) => string.Join(" ", (text ?? "").Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries));

        private static string Norm(string text) => Flat(text).Trim('[', ']', '*').Trim().ToLowerInvariant();

        private static int Match(IList<string> choices, string wanted)
        {
            var norm = choices.Select(Norm).ToList();
            var index = norm.IndexOf(Norm(wanted));
            return index >= 0 ? index : norm.FindIndex(c => c.Contains(Norm(wanted)));
        }

        private static Item Find(List<Item> items, string text, Func<Item, bool> usable, bool required)
        {
            var candidates = items.Where(usable).ToList();
            var wanted = Norm(text);
            if (wanted.Length == 0)
                throw new InvalidOperationException("say which one");
            var hit = candidates.FirstOrDefault(i => i.Keys.Any(k => Norm(k) == wanted))
                ?? candidates.FirstOrDefault(i => i.Keys.Any(k => Norm(k).Contains(wanted)));
            if (hit == null && required)
                throw NotFound("no such field or row", text);
            return hit;
        }

        private static Exception NotFound(string what, string text) => new InvalidOperationException($"{what}: '{text}'");

        private static (string, string) Next(string text)
        {
            text = (text ?? "").Trim();
            if (text.StartsWith("\""))
            {
                var end = text.IndexOf('"', 1);
                if (end > 0)
                    return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        private static string Unquote(string text) => text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;

        // The navigation Android's platform gives the application: modal pages are kept on a stack,
        // page pushes outside a NavigationPage fail as they fail on Android.
        private sealed class AndroidNavigation : INavigation
        {
            private readonly List<Page> _modals;

            public AndroidNavigation(List<Page> modals)
            {
                _modals = modals;
            }

            public IReadOnlyList<Page> ModalStack => _modals;

            public IReadOnlyList<Page> NavigationStack => new Page[0];

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                // The page is only added to the stack, and the animated flag is ignored. Appearing
                // comes later, from the Sync that Do runs after the command, not from this call as
                // on the phone.
                _modals.Add(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (_modals.Count == 0)
                    throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                var page = _modals[_modals.Count - 1];
                _modals.RemoveAt(_modals.Count - 1);
                // The top page is removed at once and a finished task is returned, with no closing
                // animation. Its Disappearing is sent by the next Sync.
                return Task.FromResult(page);
            }

            private static Exception Global(string call) => new InvalidOperationException($"{call} is not supported globally on Android, please use a NavigationPage.");

            public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");

            public void RemovePage(Page page) => throw Global("RemovePage");

            public Task<Page> PopAsync() => throw Global("PopAsync");

            public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");

            public Task PopToRootAsync() => throw Global("PopToRootAsync");

            public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");

            public Task PushAsync(Page page) => throw Global("PushAsync");

            public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");
        }
    }
}

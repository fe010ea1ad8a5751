// Stand-in for the phone's screen and touch screen: after each action it prints what the shown page
// holds, and it reads one user action a line, acting on the page's controls as a finger would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class Screen
    {
        const string Help = "actions: type NAME=TEXT (\\n for a new line) | tap TEXT (tap alone: a button with no text) | row N | scroll | refresh | date yyyy-MM-dd | switch NAME | menu | answer TEXT | back";
        readonly MainLoop _loop;
        readonly TextWriter _out;
        Page _shown;
        AlertArguments _alert;
        ActionSheetArguments _sheet;

        public Screen(MainLoop loop, TextWriter output)
        {
            _loop = loop;
            _out = output;
            _loop.AfterWork = FollowPages;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                _alert = alert;
                _out.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
            {
                _sheet = sheet;
                _out.WriteLine($"[sheet] {sheet.Title}: {string.Join(" ", sheet.Buttons.Select(b => $"[{b}]"))} [{sheet.Cancel}]");
            });
        }

        bool WaitingForUser() => _alert != null || _sheet != null;

        static Page Inner(Page page) => page switch
        {
            FlyoutPage flyout => Inner(flyout.Detail),
            NavigationPage navigation => Inner(navigation.CurrentPage),
            _ => page
        };

        static Page Top => Application.Current?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;

        static IEnumerable<Page> Pages(Page page)
        {
            if (page == null) yield break;
            yield return page;
            var children = page switch
            {
                FlyoutPage flyout => new[] { flyout.Flyout, flyout.Detail },
                NavigationPage navigation => navigation.Navigation.NavigationStack.ToArray(),
                _ => new Page[0]
            };
            foreach (var child in children.SelectMany(Pages))
                yield return child;
        }

        /// <summary>Enables every page for the platform and sends appearing and disappearing as the shown page changes.</summary>
        void FollowPages()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return;
            foreach (var page in Pages(main).Concat(main.Navigation.ModalStack.SelectMany(Pages)))
                page.IsPlatformEnabled = true;
            var shown = Inner(Top);
            if (shown == _shown) return;
            var old = _shown;
            _shown = shown;
            old?.SendDisappearing();
            shown?.SendAppearing();
        }

        public int Run(TextReader input)
        {
            // As on the phone, a new MainPage replaces the whole screen, modal pages included.
            Application.Current.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                        Application.Current.MainPage.Navigation.PopModalAsync(false);
            };
            try
            {
                Settle();
                for (string line; !_loop.Quit && (line = input.ReadLine()) != null;)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    _out.WriteLine("> " + line);
                    _loop.Run(() => Act(line.Trim()));
                    Settle();
                }
                return 0;
            }
            catch (Exception ex)
            {
                _out.WriteLine("[crash] " + ex);
                return 1;
            }
        }

        void Settle()
        {
            _loop.RunUntilIdle(WaitingForUser, TimeSpan.FromSeconds(60));
            Print();
        }

        void Act(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            var page = Inner(Top);
            var flyout = Top as FlyoutPage;
            var menuOpen = flyout != null && flyout.IsPresented;
            var root = menuOpen ? flyout.Flyout : page;
            var list = Views(root).OfType<ListView>().FirstOrDefault();
            if (WaitingForUser() && verb != "answer") { NotFound(line + " (an alert waits for its answer)"); return; }
            switch (verb)
            {
                case "type":
                    var equals = argument.IndexOf('=');
                    var name = equals < 0 ? argument : argument.Substring(0, equals).Trim();
                    // Only IsEnabled is checked, so a read-only input still takes text here, while
                    // on a touch screen a read-only Entry or Editor ignores typing.
                    var input = Views(root).OfType<InputView>().FirstOrDefault(v => v.IsEnabled && Names(v).Contains(name));
                    if (input == null) { NotFound(name); return; }
                    // The text is set in one step, while a keyboard changes it one character at a
                    // time. Completed, Focused and Unfocused are never raised here.
                    input.Text = equals < 0 ? "" : argument.Substring(equals + 1).Replace("\\n", "\n");
                    break;
                case "tap":
                    if (!menuOpen && root.ToolbarItems.FirstOrDefault(t => t.Text == argument) is ToolbarItem item) { ((IMenuItemController)item).Activate(); return; }
                    if (Views(root).OfType<Button>().FirstOrDefault(b => (b.Text ?? "") == argument && b.IsEnabled) is Button button) { ((IButtonController)button).SendClicked(); return; }
                    var tapped = Views(root).FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Views(v).OfType<Label>().Any(l => l.Text == argument));
                    if (tapped == null) { NotFound(argument); return; }
                    // Only each recognizer's Command runs, after CanExecute. Its Tapped event is
                    // never raised, unlike a real tap, which raises Tapped and runs the Command.
                    foreach (var tap in tapped.GestureRecognizers.OfType<TapGestureRecognizer>())
                        if (tap.Command?.CanExecute(tap.CommandParameter) == true) tap.Command.Execute(tap.CommandParameter);
                    break;
                case "row":
                    if (list == null || !int.TryParse(argument, out int index) || index < 0 || index >= list.TemplatedItems.Count) { NotFound("row " + argument); return; }
                    list.NotifyRowTapped(index, list.TemplatedItems[index]);
                    break;
                case "scroll":
                    if (list == null || list.TemplatedItems.Count == 0) { NotFound("list rows"); return; }
                    // Only the last row gets ItemAppearing, and at once. A real scroll raises it
                    // for each row as it comes into view.
                    list.SendCellAppearing(list.TemplatedItems[list.TemplatedItems.Count - 1]);
                    break;
                case "refresh":
                    if (list == null || !list.IsPullToRefreshEnabled) { NotFound("list"); return; }
                    list.BeginRefresh();
                    break;
                case "date":
                    var picker = Views(root).OfType<DatePicker>().FirstOrDefault();
                    if (picker == null || !DateTime.TryParse(argument, out var date)) { NotFound("date " + argument); return; }
                    picker.Date = date;
                    break;
                case "switch":
                    // IsEnabled is not checked, so a disabled switch still flips here, while on a
                    // touch screen a disabled Switch ignores touches.
                    var toggle = Views(root).OfType<Switch>().FirstOrDefault(s => Names(s).Contains(argument));
                    if (toggle == null) { NotFound(argument); return; }
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "menu":
                    if (flyout == null) { NotFound("menu"); return; }
                    flyout.IsPresented = true;
                    break;
                case "answer":
                    if (_alert != null && (argument == _alert.Accept || argument == _alert.Cancel))
                    {
                        var alert = _alert;
                        _alert = null;
                        alert.SetResult(argument == alert.Accept);
                    }
                    else if (_sheet != null && (_sheet.Buttons.Contains(argument) || argument == _sheet.Cancel))
                    {
                        var sheet = _sheet;
                        _sheet = null;
                        sheet.SetResult(argument);
                    }
                    else NotFound("answer " + argument);
                    break;
                case "back":
                    if (menuOpen) flyout.IsPresented = false;
                    else if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        var modal = Application.Current.MainPage.Navigation.ModalStack.Last();
                        if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync();
                    }
                    else Application.Current.MainPage.SendBackButtonPressed();
                    break;
                default:
                    _out.WriteLine("[host] " + Help);
                    break;
            }
        }

        void NotFound(string what) => _out.WriteLine("[host] not on the screen: " + what);

        /// <summary>Visible views under an element, in order; a list's rows are not among them.</summary>
        static IEnumerable<View> Views(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible) continue;
                if (child is View view) yield return view;
                // A list's rows are not walked, so buttons, inputs and tap targets inside a row
                // can't be reached here, only whole rows through row N. A real finger could touch
                // them.
                if (child is ListView) continue;
                foreach (var inner in Views(child)) yield return inner;
            }
        }

        /// <summary>What a user reads as a control's name: its placeholder or the texts of the labels before it.</summary>
        static List<string> Names(View view)
        {
            var names = new List<string>();
            if (view is InputView input && !string.IsNullOrEmpty(input.Placeholder)) names.Add(input.Placeholder.Trim());
            for (Element child = view, parent = view.Parent; parent != null && names.Count < 3; child = parent, parent = parent.Parent)
            {
                var siblings = ((IElementController)parent).LogicalChildren.ToList();
                names.AddRange(siblings.Take(siblings.IndexOf(child)).OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text)).Select(l => l.Text.Trim()));
            }
            return names;
        }

        /// <summary>A tappable row is shown as one line, its labels inside it.</summary>
        static bool InTappable(Element element) => element.Parent is View parent && (parent.GestureRecognizers.Count > 0 || InTappable(parent));

        void Print()
        {
            var page = Inner(Top);
            if (page == null) return;
            _out.WriteLine($"=== {page.Title ?? page.GetType().Name} ({page.GetType().Name})");
            if (page.ToolbarItems.Count > 0) _out.WriteLine(string.Join(" ", page.ToolbarItems.Select(t => $"{{{t.Text}}}")));
            PrintViews(page);
            if (Top is FlyoutPage flyout && flyout.IsPresented)
            {
                _out.WriteLine("--- menu");
                PrintViews(flyout.Flyout);
            }
            if (_alert != null) _out.WriteLine($"[alert waiting] {_alert.Title}: {_alert.Message} [{_alert.Accept}] [{_alert.Cancel}]");
            if (_sheet != null) _out.WriteLine($"[sheet waiting] {_sheet.Title}: {string.Join(" ", _sheet.Buttons.Select(b => $"[{b}]"))} [{_sheet.Cancel}]");
            _out.WriteLine("---");
        }

        void PrintViews(Element root)
        {
            foreach (var view in Views(root))
            {
                switch (view)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text) && !InTappable(label):
                        _out.WriteLine(label.Text);
                        break;
                    case InputView input:
                        var text = input is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text;
                        _out.WriteLine($"[{input.Placeholder?.Trim()}: {text}]{(input.IsEnabled && !input.IsReadOnly ? "" : " (read only)")}");
                        break;
                    case Button button:
                        _out.WriteLine($"({button.Text}){(button.IsEnabled ? "" : " (disabled)")}");
                        break;
                    case Switch toggle:
                        _out.WriteLine(toggle.IsToggled ? "[on]" : "[off]");
                        break;
                    case DatePicker picker:
                        _out.WriteLine($"[date: {picker.Date:yyyy-MM-dd}]");
                        break;
                    case WebView web:
                        _out.WriteLine("web: " + (web.Source as HtmlWebViewSource)?.Html);
                        break;
                    case Image image:
                        _out.WriteLine("[image: " + (image.Source is FileImageSource file ? file.File : image.Source == null ? "none" : "picture") + "]");
                        break;
                    case ListView list:
                        for (int i = 0; i < list.TemplatedItems.Count; i++)
                            _out.WriteLine($"#{i} " + string.Join(" | ", Views(list.TemplatedItems[i]).OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text)).Select(l => l.Text)));
                        if (list.Footer is View footer)
                            foreach (var label in new[] { footer }.Concat(Views(footer)).OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)))
                                _out.WriteLine(label.Text);
                        if (list.IsRefreshing) _out.WriteLine("(refreshing)");
                        break;
                    case View tappable when tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        _out.WriteLine("<" + string.Join(" ", Views(tappable).OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text)).Select(l => l.Text)) + ">");
                        break;
                }
            }
        }
    }
}

// Stand-in for the phone's screen and touch input (not available here): it shows the current
// page of the app as text and carries out the user's commands on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvriDor;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace PhoneHost
{
    /// <summary>
    /// Starts the app on the host platform and runs text commands against its screens:
    /// show, type FIELD TEXT, tap NAME, row N, back, answer TEXT, scan CODE, photo, sign, quit.
    /// </summary>
    public class Phone
    {
        static Phone current;
        static HostPlatformSpecific platform;
        static HostPropertiesStore properties;

        readonly StringBuilder output = new StringBuilder();
        readonly HashSet<ScrollView> scrollViews = new HashSet<ScrollView>();
        readonly HashSet<NavigationPage> navigationPages = new HashSet<NavigationPage>();
        // The row views of each list, kept as a platform keeps them, with their row numbers, so
        // that a row's fields can be typed into and tapped ("N.NAME" names NAME in row N).
        readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> rowCells = new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();
        readonly ConditionalWeakTable<Element, object> rowNumbers = new ConditionalWeakTable<Element, object>();
        List<Page> visiblePages = new List<Page>();
        object pendingQuestion;
        TaskCompletionSource<byte[]> pendingPhoto;

        public MainThread MainThread { get; } = new MainThread();
        public HostPlatformServices Services { get; private set; }
        public HostPlatformSpecific Platform => platform;
        public PelroDex.App App { get; private set; }
        public string DataFolder { get; }

        public Phone(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
        }

        /// <summary>
        /// Installs the platform, points the login at the server and starts the app.
        /// </summary>
        public string Start(string server)
        {
            Directory.CreateDirectory(DataFolder);
            SynchronizationContext.SetSynchronizationContext(MainThread);
            Services = new HostPlatformServices(MainThread, DataFolder);
            Device.PlatformServices = Services;
            Device.Info = new HostDeviceInfo();
            // The idiom is always Phone here, whereas a real device reports its own idiom, so a
            // tablet or desktop would give Tablet or Desktop.
            Device.SetIdiom(TargetIdiom.Phone);
            if (platform == null)
            {
                platform = new HostPlatformSpecific(DataFolder);
                properties = new HostPropertiesStore(Path.Combine(DataFolder, "properties.json"));
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostSystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(properties);
                DependencyService.RegisterSingleton<ITMAPlatformSpecific>(platform);
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (p, a) => current.Ask(a, a.Title, a.Message, a.Cancel, a.Accept));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, (p, a) => current.Ask(a, a.Title, null, new[] { a.Cancel, a.Destruction }.Concat(a.Buttons).ToArray()));
                MessagingCenter.Subscribe<Page, PromptArguments>(typeof(Phone), Page.PromptSignalName, (p, a) => current.Ask(a, a.Title, a.Message + " (answer with the text)", a.Cancel, a.Accept));
            }
            platform.Folder = DataFolder;
            properties.File = Path.Combine(DataFolder, "properties.json");
            current = this;
            // A device's camera returns whatever picture the user takes; here the picture is only
            // returned once the 'photo' command runs, and it is always the same file.
            CrossMedia.Current = new MediaImplementation { PhotoSource = OpenCamera };
            if (server != null)
            {
                MIVATIXUtility.loginApiBase = server;
            }

            // A phone starts with a fresh process; in one process the framework's cached
            // connection and session are dropped so that this start reads its own data folder.
            if (MIVATIXUtility.BackgroundQueue != null)
            {
                MIVATIXUtility.BackgroundQueue.IsPaused = true;
            }
            typeof(MIVATIXUtility).GetField("sharedDbConnection", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            typeof(MIVATIXUtility).GetField("langstrings", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            MIVATIXApi.SharedInstance.AuthToken = "";

            return Run(() =>
            {
                App = new PelroDex.App();
                App.SendStart();
            });
        }

        Task<byte[]> OpenCamera()
        {
            pendingPhoto = new TaskCompletionSource<byte[]>();
            Write("(camera open: 'photo' takes the picture)");
            return pendingPhoto.Task;
        }

        void Ask(object question, string title, string message, params string[] buttons)
        {
            pendingQuestion = question;
            Write("ALERT: " + title + (string.IsNullOrEmpty(message) ? "" : " - " + message));
            Write("  answers: " + string.Join(" | ", buttons.Where(b => !string.IsNullOrEmpty(b))));
        }

        void Write(string line)
        {
            lock (output)
            {
                output.AppendLine(line);
            }
        }

        /// <summary>
        /// Runs one command and returns what the phone printed meanwhile.
        /// </summary>
        public string Execute(string commandLine)
        {
            var parts = (commandLine ?? "").Trim().Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "":
                    return Run(() => { });
                case "show":
                    return Run(() => { }, true);
                case "type":
                    return Run(() => TypeInto(arg));
                case "tap":
                    return Run(() => Tap(arg));
                case "row":
                    return Run(() => TapRow(arg));
                case "back":
                    return Run(Back);
                case "answer":
                    return Run(() => Answer(arg));
                case "scan":
                    return Run(() => Scan(arg));
                case "photo":
                    return Run(TakePhoto);
                case "sign":
                    return Run(Sign);
                default:
                    return "unknown command: " + parts[0] + Environment.NewLine;
            }
        }

        string Run(Action action, bool show = false)
        {
            MainThread.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(MainThread);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Write("! " + e);
            }
            // The phone settles when a drain leaves the same pages on screen twice over.
            for (int i = 0, stable = 0; i < 30 && stable < 2; i++)
            {
                var before = PageChain();
                Refresh();
                MainThread.Drain();
                stable = before.SequenceEqual(PageChain()) ? stable + 1 : 0;
            }
            Refresh();
            if (show)
            {
                Write(Render());
            }
            lock (output)
            {
                var text = output.ToString();
                output.Clear();
                return text;
            }
        }

        #region Pages

        /// <summary>
        /// The page that holds the screen: the top modal page, else the main page.
        /// </summary>
        Page RootPage
        {
            get
            {
                var main = App?.MainPage;
                var modals = main?.Navigation.ModalStack;
                return modals != null && modals.Count > 0 ? modals.Last() : main;
            }
        }

        /// <summary>
        /// The pages on screen, from the root to the page in front.
        /// </summary>
        List<Page> PageChain()
        {
            var chain = new List<Page>();
            var p = RootPage;
            while (p != null)
            {
                chain.Add(p);
                p = p is NavigationPage n ? n.CurrentPage : p is TabbedPage t ? t.CurrentPage : null;
            }
            return chain;
        }

        public Page CurrentPage => PageChain().LastOrDefault();

        /// <summary>
        /// Enables the pages as a platform would and tells them when they appear or disappear.
        /// </summary>
        void Refresh()
        {
            var chain = PageChain();
            foreach (var page in chain)
            {
                EnablePlatform(page);
            }
            foreach (var gone in visiblePages.Where(p => !chain.Contains(p)).Reverse().ToList())
            {
                gone.SendDisappearing();
            }
            var before = visiblePages;
            visiblePages = chain;
            foreach (var shown in chain.Where(p => !before.Contains(p)))
            {
                shown.SendAppearing();
            }
        }

        async Task<bool> Navigate(NavigationPage nav, Page popped)
        {
            await Task.Yield();
            if (popped == null)
            {
                Refresh();
                return true;
            }
            var stack = nav.Navigation.NavigationStack;
            popped.SendDisappearing();
            if (stack.Count > 1)
            {
                stack[stack.Count - 2].SendAppearing();
            }
            return true;
        }

        void EnablePlatform(Element e)
        {
            if (e is VisualElement ve && !ve.IsPlatformEnabled)
            {
                ve.IsPlatformEnabled = true;
            }
            // As a platform's renderer does, a push or pop finishes a moment later, and the page
            // it reveals or covers appears or disappears before the code that awaits it goes on.
            if (e is NavigationPage nav && navigationPages.Add(nav))
            {
                var controller = (INavigationPageController)nav;
                controller.PushRequested += (s, a) => a.Task = Navigate(nav, null);
                controller.PopRequested += (s, a) => a.Task = Navigate(nav, a.Page);
            }
            // A real renderer moves the scroll view to the requested place before it reports the
            // scroll as finished. This handler reports it finished at once and ignores the
            // requested position, so ScrollX and ScrollY are not changed by a ScrollTo.
            if (e is ScrollView sv && scrollViews.Add(sv))
            {
                ((IScrollViewController)sv).ScrollToRequested += (s, a) => sv.SendScrollFinished();
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// The current page as text: title, tabs, toolbar, then its views in order.
        /// </summary>
        public string Render()
        {
            var sb = new StringBuilder();
            var chain = PageChain();
            var page = chain.LastOrDefault();
            if (page == null)
            {
                return "(no page)";
            }
            var title = chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? page.GetType().Name;
            sb.AppendLine("=== " + title + " (" + page.GetType().FullName + ")");
            var tabs = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
            {
                sb.AppendLine("Tabs: " + string.Join(" ", tabs.Children.Select(c => c == tabs.CurrentPage ? "<" + c.Title + ">" : "[" + c.Title + "]")));
            }
            var toolbar = ToolbarItems().Select(ItemName).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
            if (toolbar.Count > 0)
            {
                sb.AppendLine("Toolbar: " + string.Join(" ", toolbar.Select(n => "[" + n + "]")));
            }
            if (page is ContentPage cp && cp.Content != null)
            {
                RenderView(cp.Content, sb);
            }
            if (pendingQuestion != null)
            {
                sb.AppendLine("(an alert waits for 'answer')");
            }
            return sb.ToString().TrimEnd();
        }

        IEnumerable<ToolbarItem> ToolbarItems()
        {
            return PageChain().SelectMany(p => p.ToolbarItems).Distinct();
        }

        static string ItemName(ToolbarItem t)
        {
            return !string.IsNullOrWhiteSpace(t.Text) ? t.Text : ControlName(t) ?? (t.IconImageSource as FileImageSource)?.File;
        }

        void RenderView(Element e, StringBuilder sb)
        {
            if (e is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            switch (e)
            {
                case ListView lv:
                    RenderList(lv, sb);
                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        sb.AppendLine(text.Trim());
                    }
                    return;
                case Button button:
                    sb.AppendLine("[" + NameOf(button) + "]" + (Changeable(button) ? "" : " (disabled)"));
                    return;
                case InputView input:
                    sb.AppendLine(NameOf(input) + ": " + InputText(input) + (Changeable(input) ? "" : " (read only)"));
                    return;
                case CheckBox box:
                    sb.AppendLine("[" + (box.IsChecked ? "x" : " ") + "] " + NameOf(box));
                    return;
                case Switch sw:
                    sb.AppendLine("[" + (sw.IsToggled ? "x" : " ") + "] " + NameOf(sw));
                    return;
                case Picker picker:
                    sb.AppendLine(NameOf(picker) + ": " + picker.SelectedItem);
                    return;
                case DatePicker date:
                    // A date field's time picker beside it shows on the same line.
                    var time = TimeBeside(date);
                    sb.AppendLine(NameOf(date) + ": " + (time == null ? date.Date.ToString("d") : (date.Date + time.Time).ToString("g")) + (Changeable(date) ? "" : " (read only)"));
                    return;
                case Image image when image.GestureRecognizers.Count > 0:
                    sb.AppendLine("(tap " + NameOf(image) + ")");
                    return;
                case WebView web:
                    sb.AppendLine("(web page) " + ((web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url));
                    return;
            }
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && ControlName(v) is string tappable && !Descendants(e).OfType<InputView>().Any())
            {
                sb.Append("(tap ").Append(tappable).AppendLine(")");
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
            {
                RenderView(child, sb);
            }
        }

        void RenderList(ListView lv, StringBuilder sb)
        {
            int n = 0;
            foreach (var item in Rows(lv))
            {
                n++;
                var cell = CellFor(lv, item);
                var texts = new List<string>();
                if (cell is TextCell tc)
                {
                    texts.Add(tc.Text);
                    texts.Add(tc.Detail);
                }
                else if (cell is ViewCell vc)
                {
                    var inner = new StringBuilder();
                    RenderView(vc.View, inner);
                    texts.AddRange(inner.ToString().Split('\n').Select(s => s.Trim()));
                }
                else
                {
                    texts.Add(item?.ToString());
                }
                sb.AppendLine("  " + n + ". " + string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t))));
            }
            if (n == 0)
            {
                sb.AppendLine("  (no rows)");
            }
        }

        static IEnumerable<object> Rows(ListView lv)
        {
            var source = lv.ItemsSource;
            if (source == null)
            {
                return Enumerable.Empty<object>();
            }
            var items = source.Cast<object>();
            return lv.IsGroupingEnabled ? items.SelectMany(g => (g as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()) : items;
        }

        Cell CellFor(ListView lv, object item)
        {
            var known = rowCells.GetValue(lv, l =>
            {
                // A new items source rebinds every row.
                var cells = new Dictionary<object, Cell>();
                l.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == ListView.ItemsSourceProperty.PropertyName)
                    {
                        cells.Clear();
                    }
                };
                return cells;
            });
            if (item != null && known.TryGetValue(item, out var kept))
            {
                return kept;
            }
            var template = lv.ItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, lv);
            }
            if (template == null)
            {
                return null;
            }
            var cell = template.CreateContent() as Cell;
            if (cell != null)
            {
                cell.Parent = lv;
                cell.BindingContext = item;
                if (item != null)
                {
                    known[item] = cell;
                }
            }
            return cell;
        }

        static string InputText(InputView input)
        {
            var text = (input as Entry)?.Text ?? (input as Editor)?.Text ?? (input as SearchBar)?.Text;
            if (input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(text))
            {
                return new string('*', text.Length);
            }
            return text ?? "";
        }

        /// <summary>
        /// What the user calls a view: its control name, else its x:Name, text or placeholder.
        /// </summary>
        string NameOf(Element e)
        {
            return Names(e).FirstOrDefault() ?? e.GetType().Name;
        }

        IEnumerable<string> Names(Element e)
        {
            var names = new List<string>();
            if (e is Button b && !string.IsNullOrWhiteSpace(b.Text))
            {
                names.Add(b.Text);
            }
            if (e is Image)
            {
                // A picture has no name of its own: it is called by its place among the page's pictures.
                names.Add("image " + (Views().OfType<Image>().ToList().IndexOf((Image)e) + 1));
            }
            var placeholder = (e as Entry)?.Placeholder ?? (e as Editor)?.Placeholder ?? (e as SearchBar)?.Placeholder;
            if (!string.IsNullOrWhiteSpace(placeholder))
            {
                names.Add(placeholder);
            }
            if (!string.IsNullOrWhiteSpace(e.AutomationId))
            {
                names.Add(e.AutomationId);
            }
            // An icon button is called by its icon, for example barcode_white.
            var icon = (e as Button)?.ImageSource as FileImageSource;
            var source = e.GetType().GetProperty("Source")?.GetValue(e) as string ?? icon?.File;
            if (!string.IsNullOrWhiteSpace(source))
            {
                names.Add(source);
            }
            for (var p = e; p != null && !(p is Page) && !(p is Cell); p = p.Parent)
            {
                var cn = ControlName(p);
                if (cn != null)
                {
                    names.Add(cn);
                }
                var xname = XName(p);
                if (xname != null)
                {
                    names.Add(xname);
                }
                if (p != e && (p is EvriDor.UI.ITMADataControl || cn != null))
                {
                    break;
                }
            }
            // Last, a field with no other name by the business-object field it shows.
            var field = (e as EvriDor.UI.ITMADataControl ?? e.Parent as EvriDor.UI.ITMADataControl ?? e.Parent?.Parent?.Parent as EvriDor.UI.ITMADataControl)?.FieldName;
            if (!string.IsNullOrWhiteSpace(field))
            {
                names.Add(field);
            }
            for (var p = e; p != null && !(p is Page); p = p.Parent)
            {
                if (rowNumbers.TryGetValue(p, out var row))
                {
                    names.AddRange(names.Select(n => row + "." + n).ToList());
                    break;
                }
            }
            if (e is InputView)
            {
                // An input is also called by its type and its place among the page's inputs of that type.
                names.Add(e.GetType().Name + " " + (Views().Where(v => v.GetType() == e.GetType()).ToList().IndexOf(e) + 1));
            }
            return names.Distinct();
        }

        static string ControlName(object o)
        {
            var value = o.GetType().GetProperty("ControlName")?.GetValue(o) as string;
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        string XName(Element e)
        {
            foreach (var page in PageChain())
            {
                foreach (var f in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && ReferenceEquals(f.GetValue(page), e))
                    {
                        return f.Name;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Commands

        IEnumerable<Element> Descendants(Element e)
        {
            if (e is VisualElement ve && !ve.IsVisible)
            {
                yield break;
            }
            yield return e;
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
            {
                foreach (var d in Descendants(child))
                {
                    yield return d;
                }
            }
            if (e is ListView lv)
            {
                int n = 0;
                foreach (var item in Rows(lv).ToList())
                {
                    n++;
                    if (CellFor(lv, item) is ViewCell vc && vc.View != null)
                    {
                        rowNumbers.AddOrUpdate(vc.View, n);
                        foreach (var d in Descendants(vc.View))
                        {
                            yield return d;
                        }
                    }
                }
            }
        }

        IEnumerable<Element> Views()
        {
            var page = CurrentPage as ContentPage;
            return page?.Content == null ? Enumerable.Empty<Element>() : Descendants(page.Content);
        }

        /// <summary>
        /// The view called name: an exact (case-blind) match first, else the first name that
        /// starts with it.
        /// </summary>
        Element Find(string name, Func<Element, bool> wanted)
        {
            var all = Views().Where(wanted).ToList();
            return all.FirstOrDefault(e => Names(e).Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                ?? all.FirstOrDefault(e => Names(e).Any(n => n.StartsWith(name, StringComparison.OrdinalIgnoreCase)));
        }

        static void SetFocus(VisualElement v, bool focused)
        {
            v.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        /// <summary>
        /// Whether the user can change the view: a phone lets no one touch a view that it or a
        /// parent disables, nor type into a read-only input.
        /// </summary>
        static bool Changeable(Element e)
        {
            for (var p = e; p != null; p = p.Parent)
            {
                if (p is VisualElement ve && !ve.IsEnabled || p is InputView iv && iv.IsReadOnly)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The time picker shown beside a date field's date picker, if it has one.
        /// </summary>
        static TimePicker TimeBeside(DatePicker date)
        {
            return (date.Parent as Layout<View>)?.Children.OfType<TimePicker>().FirstOrDefault(t => t.IsVisible);
        }

        void TypeInto(string arg)
        {
            var input = FindInput(arg, out string text);
            if (input == null)
            {
                Write("no field called " + arg);
                return;
            }
            if (!Changeable(input))
            {
                Write(NameOf(input) + " is read only");
                return;
            }
            if (input is EvriDor.UI.MIVATIXDatePicker)
            {
                Write(NameOf(input) + " shows No Date Set: tap its calendar button first");
                return;
            }
            DateTime picked = default;
            if (input is DatePicker && !DateTime.TryParse(text, out picked))
            {
                Write("not a date: " + text);
                return;
            }
            // On a device, typing changes Text one key at a time and Completed fires only when the
            // user presses return. Here the whole text is set in one step, so TextChanged fires
            // once, and Completed follows every 'type' command. Focus is gained just before the
            // change and lost right after it.
            SetFocus(input, true);
            switch (input)
            {
                case DatePicker date:
                    // As the user picks in the date (and time) dialog.
                    date.Date = picked.Date;
                    var time = TimeBeside(date);
                    if (time != null && text.Contains(":"))
                    {
                        time.Time = picked.TimeOfDay;
                    }
                    break;
                case Entry entry:
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    search.Text = text;
                    // The search runs on every 'type' into a search bar, as if the search key were
                    // pressed straight away, whereas on a device it waits for that key.
                    search.OnSearchButtonPressed();
                    break;
            }
            SetFocus(input, false);
        }

        /// <summary>
        /// Splits "FIELD TEXT" at the longest field name that names an input or date field on the
        /// page (the date field itself when it shows no date).
        /// </summary>
        VisualElement FindInput(string arg, out string text)
        {
            var words = arg.Split(' ');
            for (int i = words.Length; i >= 1; i--)
            {
                var name = string.Join(" ", words.Take(i));
                var match = Find(name, e => e is InputView || e is EvriDor.UI.MIVATIXDatePicker || Descendants(e).OfType<InputView>().Any());
                if (match != null)
                {
                    text = string.Join(" ", words.Skip(i));
                    return match as InputView ?? Descendants(match).FirstOrDefault(d => d is InputView || d is DatePicker) as VisualElement ?? (VisualElement)match;
                }
            }
            text = null;
            return null;
        }

        void Tap(string name)
        {
            var tabs = PageChain().OfType<TabbedPage>().LastOrDefault();
            var tab = tabs?.Children.FirstOrDefault(c => string.Equals(c.Title, name, StringComparison.OrdinalIgnoreCase));
            if (tab != null)
            {
                tabs.CurrentPage = tab;
                return;
            }
            // The name shown wins over a control name that another item shows as its text.
            var tool = ToolbarItems().FirstOrDefault(t => string.Equals(ItemName(t), name, StringComparison.OrdinalIgnoreCase))
                ?? ToolbarItems().FirstOrDefault(t => string.Equals(ControlName(t), name, StringComparison.OrdinalIgnoreCase));
            if (tool != null)
            {
                ((IMenuItemController)tool).Activate();
                return;
            }
            var target = Find(name, e => e is Button || e is CheckBox || e is Switch || e is InputView || SingleTaps(e).Any()
                || Descendants(e).Skip(1).Any(d => d is Button || d is CheckBox || d is Switch || d is InputView));
            if (target != null && !(target is Button || target is CheckBox || target is Switch || SingleTaps(target).Any()))
            {
                // A tap on a text field that nothing else answers focuses it, as the device does.
                var input = target as InputView ?? Descendants(target).OfType<InputView>().FirstOrDefault();
                if (input != null && (target is InputView || target is EvriDor.UI.ITMAFocusableControl) && !Descendants(target).Any(d => SingleTaps(d).Any()))
                {
                    SetFocus(input, true);
                    return;
                }
                target = Descendants(target).FirstOrDefault(d => d is Button || d is CheckBox || d is Switch || SingleTaps(d).Any());
            }
            if (target is View && !(target is Button) && !SingleTaps(target).Any())
            {
                // A view that only a double tap focuses: a single tap goes to its own button (a lookup's list button).
                target = Descendants(target).Skip(1).FirstOrDefault(d => d is Button db && db.IsVisible) ?? target;
            }
            if (!Activate(target) && !TapRowNamed(name))
            {
                Write("nothing to tap called " + name);
            }
        }

        /// <summary>
        /// Taps the row of the first list whose first text is name (a menu item, for one).
        /// </summary>
        bool TapRowNamed(string name)
        {
            var list = Views().OfType<ListView>().FirstOrDefault();
            if (list == null)
            {
                return false;
            }
            var rows = new StringBuilder();
            RenderList(list, rows);
            var lines = rows.ToString().Split('\n').Select(l => l.Trim()).ToList();
            for (int i = 0; i < lines.Count; i++)
            {
                var first = lines[i].Substring(lines[i].IndexOf(' ') + 1).Split('|')[0].Trim();
                if (string.Equals(first, name, StringComparison.OrdinalIgnoreCase))
                {
                    TapRow((i + 1).ToString());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Touches a view: a button is clicked, a check box or switch toggled, a tappable view tapped.
        /// </summary>
        bool Activate(Element target)
        {
            if (target is View && !Changeable(target))
            {
                Write(NameOf(target) + " is disabled");
                // A device ignores a touch on a disabled view without any message; here the touch
                // is reported as handled and a line is printed.
                return true;
            }
            switch (target)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    break;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    break;
                case View view:
                    // As a renderer does, an input that the tap asks to focus takes the focus.
                    foreach (var input in Descendants(view).OfType<InputView>())
                    {
                        input.FocusChangeRequested += (s, a) => { SetFocus(input, a.Focus); a.Result = true; };
                    }
                    foreach (var tap in SingleTaps(view).ToList())
                    {
                        tap.SendTapped(view);
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The recognizers a single tap sets off (a double tap is another gesture).
        /// </summary>
        static IEnumerable<TapGestureRecognizer> SingleTaps(Element e)
        {
            return (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1) ?? Enumerable.Empty<TapGestureRecognizer>();
        }

        /// <summary>
        /// Taps row N of the first list; "row N NAME" touches the control NAME inside that row.
        /// </summary>
        void TapRow(string arg)
        {
            var parts = arg.Split(new[] { ' ' }, 2);
            var list = Views().OfType<ListView>().FirstOrDefault();
            if (list == null || !int.TryParse(parts[0], out int n))
            {
                Write("no row " + arg);
                return;
            }
            var rows = Rows(list).ToList();
            if (n < 1 || n > rows.Count)
            {
                Write("no row " + arg);
                return;
            }
            var item = rows[n - 1];
            if (parts.Length > 1)
            {
                var cell = CellFor(list, item);
                var control = !(cell is ViewCell vc) ? null : Descendants(vc.View).FirstOrDefault(d => Names(d).Any(x => string.Equals(x, parts[1].Trim(), StringComparison.OrdinalIgnoreCase)));
                var action = cell?.ContextActions.FirstOrDefault(a => string.Equals(a.Text, parts[1].Trim(), StringComparison.OrdinalIgnoreCase));
                if (action != null)
                {
                    ((IMenuItemController)action).Activate();
                }
                else if (!Activate(control))
                {
                    Write("nothing to tap called " + parts[1] + " in row " + n);
                }
                return;
            }
            if (list.IsGroupingEnabled)
            {
                int group = 0;
                foreach (var g in list.ItemsSource.Cast<object>())
                {
                    var members = ((IEnumerable)g).Cast<object>().ToList();
                    int index = members.IndexOf(item);
                    if (index >= 0)
                    {
                        list.NotifyRowTapped(group, index, CellFor(list, item));
                        return;
                    }
                    group++;
                }
            }
            list.NotifyRowTapped(n - 1, CellFor(list, item));
        }

        void Back()
        {
            var root = RootPage;
            if (root == null)
            {
                return;
            }
            if (!root.SendBackButtonPressed() && root != App.MainPage)
            {
                // When the page does not handle the back button and the main page is on screen,
                // nothing happens here, whereas an Android device leaves the app.
                App.MainPage.Navigation.PopModalAsync();
            }
        }

        void Answer(string text)
        {
            var question = pendingQuestion;
            pendingQuestion = null;
            switch (question)
            {
                case AlertArguments alert:
                    // A real alert can only give back one of its two buttons. Here any answer that
                    // is not the accept text (compared case-blind) counts as cancel, and that
                    // includes a mistyped one.
                    alert.SetResult(string.Equals(text, alert.Accept, StringComparison.OrdinalIgnoreCase));
                    break;
                case ActionSheetArguments sheet:
                    // A real action sheet only returns the text of one of its buttons. This one
                    // returns whatever text was typed, even text that is not a button.
                    sheet.SetResult(text);
                    break;
                case PromptArguments prompt:
                    // A real prompt returns null when it is cancelled. Here it always returns the
                    // typed text, so answering with the cancel button's text gives back that text
                    // as the prompt's result.
                    prompt.SetResult(text);
                    break;
                default:
                    Write("no alert is open");
                    break;
            }
        }

        void Scan(string code)
        {
            if (CurrentPage is ZXingScannerPage scanner)
            {
                // A camera scan decodes the code from an image; here the typed text is passed on
                // as the scan result without any decoding.
                scanner.ReportScan(code);
            }
            else
            {
                Write("the scanner is not open");
            }
        }

        /// <summary>
        /// Signs on the signature pad on screen: one stroke.
        /// </summary>
        void Sign()
        {
            var pad = Views().OfType<SignaturePad.Forms.SignaturePadView>().FirstOrDefault();
            if (pad == null)
            {
                Write("no signature pad on screen");
                return;
            }
            // A finger draws a stroke of its own shape; here every signature is this single fixed
            // stroke of four points, so repeating 'sign' adds the same stroke again.
            pad.Strokes.Add(new List<Point> { new Point(2, 20), new Point(30, 4), new Point(60, 24), new Point(90, 6) });
        }

        void TakePhoto()
        {
            var photo = pendingPhoto;
            pendingPhoto = null;
            if (photo == null)
            {
                Write("the camera is not open");
                return;
            }
            // Every picture is the photo.png file next to the host's program, whatever a camera
            // would show. The file is read only when the picture is taken, so if it is not there
            // the error comes up at this point and the camera's pending result is left unset.
            photo.SetResult(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "photo.png")));
        }

        #endregion
    }
}

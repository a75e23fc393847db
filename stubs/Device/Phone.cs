// The stand-in phone (no Android counterpart): installs BraleDex.Droid, launches the activity
// marked MainLauncher and runs the typed commands. Each command returns what the screen printed
// meanwhile: alerts, notifications, and for `show` the page on screen and its controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Firebase.Iid;
using Firebase.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Carousel = global::CarouselView.FormsPlugin.Abstractions.CarouselViewControl;
using GoogleMap = Xamarin.Forms.GoogleMaps.Map;
using MapPosition = Xamarin.Forms.GoogleMaps.Position;

namespace StandInDevice
{
    public sealed class Phone : IDisposable
    {
        public const string Help = "commands: show, tap N, type N text, pick N index, pull N, back, answer text, push key=value ..., notification ID, photo path, scan text, quit\n";
        readonly StringBuilder _output = new StringBuilder();
        readonly NotificationManager _notifications;
        readonly int _wait;
        Assembly _app;

        /// <summary>
        /// waitMilliseconds: how long a command waits at most for the app to become idle.
        /// </summary>
        public Phone(int waitMilliseconds = 10000)
        {
            _wait = waitMilliseconds;
            _notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            _notifications.Posted += OnPosted;
            Platform.Message += Write;
        }

        public void Dispose()
        {
            _notifications.Posted -= OnPosted;
            Platform.Message -= Write;
        }

        /// <summary>
        /// Installs BraleDex.Droid, launches its main activity, lets Firebase hand the install its
        /// token and shows the first screen.
        /// </summary>
        public string Launch()
        {
            _app = Assembly.Load("BraleDex.Droid");
            var main = _app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application.Context.StartActivity(new Intent(Application.Context, main));
            Platform.WaitIdle(_wait);
            var iid = Service("com.google.firebase.INSTANCE_ID_EVENT");
            Guard(() => ((FirebaseInstanceIdService)Activator.CreateInstance(iid))?.OnTokenRefresh());
            Platform.WaitIdle(_wait);
            Guard(() => Platform.Run(Show));
            return Flush();
        }

        /// <summary>
        /// Runs one command line, waits until the app is idle and returns what was printed.
        /// </summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0] : string.Empty;
            var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            Guard(() =>
            {
                switch (command)
                {
                    case "":
                        break;
                    case "show":
                        Platform.Run(Show);
                        break;
                    case "tap":
                        OnControl(rest, Tap);
                        break;
                    case "type":
                        OnControl(rest, Type);
                        break;
                    case "pick":
                        OnControl(rest, Pick);
                        break;
                    case "pull":
                        OnControl(rest, Pull);
                        break;
                    case "back":
                        Platform.Run(Back);
                        break;
                    case "answer":
                        Platform.Run(() => Write(Platform.Answer(rest)));
                        break;
                    case "push":
                        var service = (FirebaseMessagingService)Activator.CreateInstance(Service("com.google.firebase.MESSAGING_EVENT"));
                        service.OnMessageReceived(new RemoteMessage(Data(rest)));
                        break;
                    case "notification":
                        OpenNotification(rest);
                        break;
                    case "photo":
                        Plugin.Media.MediaImplementation.NextPhoto = rest;
                        break;
                    case "scan":
                        ZXing.Net.Mobile.Forms.ZXingScannerPage.NextScan = rest;
                        PayPal.Forms.PayPalManagerImplementation.NextScan = rest;
                        break;
                    default:
                        Write("unknown command; " + Help.TrimEnd());
                        break;
                }
            });
            Platform.WaitIdle(_wait);
            return Flush();
        }

        void Write(string line)
        {
            lock (_output)
            {
                _output.AppendLine(line);
            }
        }

        string Flush()
        {
            lock (_output)
            {
                var text = _output.ToString();
                _output.Clear();
                return text;
            }
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Write("CRASH: " + ex);
            }
        }

        void OnPosted(int id, Notification n)
        {
            Write("[notification " + id + "] " + n.Title + ": " + n.Text);
        }

        Type Service(string action)
        {
            return _app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }

        /// <summary>
        /// key=value pairs; words without '=' belong to the value before them.
        /// </summary>
        static Dictionary<string, string> Data(string text)
        {
            var data = new Dictionary<string, string>();
            string key = null;
            foreach (var word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = word.IndexOf('=');
                if (eq > 0)
                {
                    key = word.Substring(0, eq);
                    data[key] = word.Substring(eq + 1);
                }
                else if (key != null)
                {
                    data[key] += " " + word;
                }
            }
            return data;
        }

        void OpenNotification(string text)
        {
            if (!int.TryParse(text, out var id) || !_notifications.ActiveNotifications.TryGetValue(id, out var n))
            {
                Write("no notification " + text + "; shown: " + string.Join(", ", _notifications.ActiveNotifications.Keys));
                return;
            }
            if (n.AutoCancel)
            {
                _notifications.Cancel(id);
            }
            n.ContentIntent?.Send();
        }

        void OnControl(string text, Action<Element, string> action)
        {
            var words = text.Split(' ', 2);
            if (!int.TryParse(words[0], out var n))
            {
                Write("give the control's number from show");
                return;
            }
            Platform.Run(() =>
            {
                var controls = Controls();
                if (n < 1 || n > controls.Count)
                {
                    Write("no control " + n);
                    return;
                }
                action(controls[n - 1], words.Length > 1 ? words[1] : string.Empty);
            });
        }

        void Show()
        {
            var page = Platform.Current?.VisiblePage;
            if (page == null)
            {
                Write("(no page)");
                return;
            }
            var controls = Controls();
            // The typefaces renderers gave the listed labels, once for the page.
            var fonts = controls.Select(c => (Native(c) as Android.Widget.TextView)?.Typeface?.Name).Where(f => f != null).Distinct().ToList();
            Write(page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\"")
                + (fonts.Count == 0 ? string.Empty : " {labels in " + string.Join(", ", fonts) + "}"));
            for (var i = 0; i < controls.Count; i++)
            {
                Write("[" + (i + 1) + "] " + Describe(controls[i]));
            }
            if (Platform.OpenDialog != null)
            {
                Write("(an alert is open: answer it)");
            }
        }

        /// <summary>
        /// The visible controls of the page on screen, in order, then its toolbar items. Labels
        /// inside something tappable are part of it, not controls of their own.
        /// </summary>
        static List<Element> Controls()
        {
            var controls = new List<Element>();
            var page = Platform.Current?.VisiblePage;
            if (page != null)
            {
                Walk(page, false, controls);
                for (Element e = page; e != null; e = e.Parent)
                {
                    controls.AddRange((e as Page)?.ToolbarItems ?? new ToolbarItem[0]);
                }
            }
            return controls;
        }

        static void Walk(Element element, bool folded, List<Element> controls)
        {
            foreach (var child in Platform.Children(element))
            {
                if (child is Page || child is VisualElement v && !v.IsVisible)
                {
                    continue;
                }
                var tappable = IsTappable(child);
                if (tappable || child is InputView || child is Picker || child is DatePicker || child is TimePicker || child is Stepper || child is GoogleMap || child is Carousel || child is WebView
                    || child is ListView list && list.IsPullToRefreshEnabled
                    || (!folded && child is Label && !string.IsNullOrEmpty(Text(child))))
                {
                    controls.Add(child);
                }
                // A row's context actions (a long press on Android) follow the row.
                controls.AddRange((child as Cell)?.ContextActions ?? new List<MenuItem>());
                Walk(child, folded || tappable, controls);
            }
        }

        static bool IsTappable(Element e)
        {
            return e is Button || e is ImageButton || e is Cell || e is Switch || e is CheckBox
                || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        static string Text(Element e)
        {
            if (e is Label label)
            {
                return label.FormattedText?.ToString() ?? label.Text;
            }
            return e.GetType().GetProperty("Text", typeof(string))?.GetValue(e) as string;
        }

        static string Describe(Element e)
        {
            string value;
            switch (e)
            {
                case Entry entry when entry.IsPassword && !string.IsNullOrEmpty(entry.Text):
                    value = new string('*', entry.Text.Length);
                    break;
                case InputView input:
                    value = string.IsNullOrEmpty(input.Text) ? "(" + input.Placeholder + ")" : input.Text;
                    break;
                case Picker picker:
                    value = (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")")
                        + "  options: " + string.Join(", ", picker.Items.Select((item, i) => i + " " + item));
                    break;
                case DatePicker date:
                    value = date.Date.ToString(date.Format);
                    break;
                case Stepper stepper:
                    value = stepper.Value + " (" + stepper.Minimum + " to " + stepper.Maximum + ")";
                    break;
                case TimePicker time:
                    value = DateTime.Today.Add(time.Time).ToString(time.Format);
                    break;
                case Switch sw:
                    value = sw.IsToggled ? "on" : "off";
                    break;
                case CheckBox box:
                    value = box.IsChecked ? "checked" : "unchecked";
                    break;
                case GoogleMap map:
                    value = DescribeMap(map);
                    break;
                case Carousel carousel:
                    var cards = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    value = cards == 0 ? "no cards" : "card " + (carousel.Position + 1) + " of " + cards;
                    break;
                case ListView list:
                    value = list.IsRefreshing ? "refreshing" : "pull to refresh";
                    break;
                case TextCell cell:
                    value = cell.Text + (string.IsNullOrEmpty(cell.Detail) ? string.Empty : " / " + cell.Detail);
                    break;
                case WebView web:
                    // The stand-in web view loads nothing: no outside address is called.
                    value = ((web.Source as UrlWebViewSource)?.Url ?? "no address") + " (not loaded)";
                    break;
                default:
                    value = Text(e);
                    if (string.IsNullOrEmpty(value))
                    {
                        value = string.Join(" / ", Platform.Descendants(e).OfType<Label>().Where(l => l.IsVisible)
                            .Select(l => Text(l)).Where(t => !string.IsNullOrWhiteSpace(t)));
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        var images = Platform.Descendants(e).Select(i => ((i as Image)?.Source ?? (i as ImageButton)?.Source) as FileImageSource);
                        value = images.FirstOrDefault(i => i != null)?.File;
                    }
                    else if ((e is Cell || IsTappable(e)) && string.IsNullOrEmpty(Text(e)) && Platform.Descendants(e).OfType<Image>().FirstOrDefault(i => i.IsVisible)?.Source is FileImageSource picture)
                    {
                        // The first picture of a row or a tappable view may tell its state (a marked station, a
                        // chosen time or date).
                        value += " [" + picture.File + "]";
                    }
                    break;
            }
            var enabled = e is VisualElement v ? v.IsEnabled : !(e is Cell c) || c.IsEnabled;
            var name = NameOf(e);
            return (e is Cell ? "row" : e.GetType().Name) + (name == null ? string.Empty : " " + name) + ": " + value
                + (enabled ? string.Empty : " (disabled)") + Rendered(e, value);
        }

        /// <summary>
        /// The native view a renderer made for the element, or null.
        /// </summary>
        static Android.Views.View Native(Element e)
        {
            return (Platform.RendererOf(e)?.View as Android.Views.ViewGroup)?.GetChildAt(0);
        }

        /// <summary>
        /// What the Android renderers set on the native views, in braces: a label's underline and
        /// line limit, a picker's icon, and the circle an image shown as the value is clipped to
        /// when drawn.
        /// </summary>
        static string Rendered(Element e, string value)
        {
            var parts = new List<string>();
            if (Native(e) is Android.Widget.TextView text)
            {
                parts.Add(text.PaintFlags.HasFlag(Android.Graphics.PaintFlags.UnderlineText) ? "underlined" : null);
                parts.Add(text.Ellipsize == null ? null : "at most " + text.MaxLines + " lines…");
                parts.Add(text.Background is Android.Graphics.Drawables.LayerDrawable ? "icon at the end" : null);
            }
            var image = Platform.RendererOf(Platform.Descendants(e).OfType<Image>().FirstOrDefault(i => i.IsVisible
                && (i == e || i.Source is FileImageSource file && value?.Contains(file.File) == true)))?.View;
            if (image?.Width > 0 && image.Height > 0)
            {
                var canvas = new Android.Graphics.Canvas();
                image.Draw(canvas);
                var circle = canvas.Clip?.Circle;
                var ring = canvas.Drawn.LastOrDefault().Paint;
                parts.Add(circle == null ? null : FormattableString.Invariant($"circle r{circle.Value.Radius} at {circle.Value.X},{circle.Value.Y}")
                    + (ring == null ? string.Empty : FormattableString.Invariant($" in a {(ring.Color.Equals(Android.Graphics.Color.White) ? "white " : string.Empty)}{ring.StrokeWidth}px ring")));
            }
            parts.RemoveAll(p => p == null);
            return parts.Count == 0 ? string.Empty : " {" + string.Join(", ", parts) + "}";
        }

        /// <summary>
        /// The x:Name: the StyleId, else the field of the page or view that holds the element.
        /// </summary>
        static string NameOf(Element e)
        {
            if (!string.IsNullOrEmpty(e.StyleId))
            {
                return e.StyleId;
            }
            for (var owner = e.Parent; owner != null; owner = owner.Parent)
            {
                var field = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(f => f.FieldType.IsInstanceOfType(e) && ReferenceEquals(f.GetValue(owner), e));
                if (field != null)
                {
                    return field.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// What the app put on a map: where its camera is, its pins, polygons and lines.
        /// </summary>
        static string DescribeMap(GoogleMap map)
        {
            var camera = map.CameraPosition;
            return (camera == null ? "no camera" : FormattableString.Invariant($"centre {camera.Target.Latitude:0.#####},{camera.Target.Longitude:0.#####} zoom {camera.Zoom:0.#}"))
                + "; pins: " + (map.Pins.Count == 0 ? "none" : string.Join(", ", map.Pins.Select(p => p.Label)))
                + "; polygons: " + map.Polygons.Count + " (holes: " + map.Polygons.Sum(p => p.Holes.Count) + ")"
                + "; lines: " + map.Polylines.Count + " (points: " + map.Polylines.Sum(l => l.Positions.Count) + ")";
        }

        /// <summary>
        /// A point on a map given as "lat,lng".
        /// </summary>
        static bool TryPosition(string text, out MapPosition position)
        {
            var parts = text.Split(',');
            position = default;
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                return false;
            }
            position = new MapPosition(lat, lng);
            return true;
        }

        void Tap(Element e, string at)
        {
            if (e is VisualElement v && !v.IsEnabled || e is Cell c && !c.IsEnabled)
            {
                Write("that control is disabled");
                return;
            }
            switch (e)
            {
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Cell cell:
                    var list = (ListView)cell.Parent;
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                    break;
                case Button _:
                case ImageButton _:
                    var button = (IButtonController)e;
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    break;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    break;
                // Tapping an Entry here raises its Completed event, as the keyboard's done key
                // would; on a real device a tap only focuses the field and raises no Completed.
                case Entry entry:
                    ((IEntryController)entry).SendCompleted();
                    break;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
                case GoogleMap map when TryPosition(at, out var point):
                    map.SendMapClicked(point);
                    break;
                case View view when IsTappable(view):
                    // Only recognizers needing one tap fire here, so a double-tap recognizer never
                    // fires, while two quick taps on a device would fire it.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList())
                    {
                        tap.SendTapped(view);
                    }
                    break;
                default:
                    Write(e is GoogleMap ? "tap a map at lat,lng" : "nothing happens when that is tapped");
                    break;
            }
        }

        void Type(Element e, string text)
        {
            if (e is InputView input)
            {
                // The new text replaces the old in one assignment, so TextChanged is raised once
                // with the final value, not once per keystroke as typing on a device would raise
                // it.
                input.Text = text;
            }
            else if (e is GoogleMap map && TryPosition(text, out var centre))
            {
                // The person pans the map there: the camera moves at its zoom and idles.
                map.MoveCamera(Xamarin.Forms.GoogleMaps.CameraUpdateFactory.NewPositionZoom(centre, map.CameraPosition?.Zoom ?? 16));
            }
            else
            {
                Write(e is GoogleMap ? "type lat,lng on a map" : "that control takes no typing");
            }
        }

        void Pick(Element e, string text)
        {
            switch (e)
            {
                case Picker picker when int.TryParse(text, out var index) && index >= -1 && index < picker.Items.Count:
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date when DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || DateTime.TryParse(text, out day):
                    date.Date = day.Date;
                    break;
                case Carousel carousel when int.TryParse(text, out var card) && card >= 0 && card < (carousel.ItemsSource?.Cast<object>().Count() ?? 0):
                    carousel.Position = card;
                    break;
                case Stepper stepper when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var count):
                    // Pressing + or - until the count is reached: the stepper keeps within its bounds.
                    stepper.Value = count;
                    break;
                case TimePicker time when TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var at):
                    time.Time = at;
                    break;
                default:
                    Write("pick takes an option number for a list or a carousel, a date or a time");
                    break;
            }
        }

        /// <summary>
        /// A list's pull to refresh, as Android's swipe does it: the list shows that it is
        /// refreshing and runs its RefreshCommand.
        /// </summary>
        void Pull(Element e, string _)
        {
            if (e is ListView list)
            {
                ((IListViewController)list).SendRefreshing();
            }
            else
            {
                Write("pull takes a list that refreshes");
            }
        }

        void Back()
        {
            var dialog = Platform.OpenDialog;
            if (dialog is AlertArguments alert)
            {
                Write(Platform.Answer(alert.Cancel));
                return;
            }
            if (dialog is ActionSheetArguments sheet)
            {
                Write(sheet.Cancel != null ? Platform.Answer(sheet.Cancel) : Platform.Dismiss());
                return;
            }
            var top = Platform.Current.Page;
            // As on Android, back first closes an open side menu.
            if (top is FlyoutPage menu && menu.IsPresented && Platform.Current.ModalStack.Count == 0)
            {
                menu.IsPresented = false;
                return;
            }
            if (top.SendBackButtonPressed())
            {
                return;
            }
            if (Platform.Current.ModalStack.Count > 0)
            {
                top.Navigation.PopModalAsync();
            }
            else
            {
                // On Android an unhandled back press with no modal open leaves the app's activity;
                // here the app stays on its page and only this message is printed.
                Write("nothing to go back to");
            }
        }
    }
}

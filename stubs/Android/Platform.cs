// Stand-in for the page handling of Xamarin.Forms.Platform.Android (its Platform class and the
// activity's popup handling), on a device with no screen. It tracks the page on screen (top
// modal page, else MainPage through FlyoutPage, NavigationPage and TabbedPage), sends Appearing
// and Disappearing when it changes, keeps the modal stack, gives each element of a shown page
// its registered renderer as Android does, and keeps the open alerts and action sheets until
// the device answers them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Platform : INavigation
    {
        static readonly object s_popupSubscriber = new object();
        static readonly List<object> s_dialogs = new List<object>();
        static readonly ConditionalWeakTable<Element, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        readonly Application _application;
        readonly List<Page> _modals = new List<Page>();
        List<Page> _shown = new List<Page>();

        static Platform()
        {
            UiThread.AfterEach = () => Current?.Refresh();
            UiThread.Crashed = ex => Say("CRASH: " + ex);
            DiagnosticListener.AllListeners.Subscribe(new Red());
        }

        static int s_requests;
        static long s_lastResponse;
        static int s_waiting = int.MaxValue;

        /// <summary>
        /// Counts the app's HTTP requests in flight, so the phone waits for an answer the app
        /// awaits outside any UI handler (e.g. a view model loading its page's data).
        /// </summary>
        sealed class Red : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref s_requests);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    s_lastResponse = Environment.TickCount64;
                    Interlocked.Decrement(ref s_requests);
                }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        Platform(Application application)
        {
            _application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && Current == this)
                {
                    _modals.Clear();
                    Refresh();
                }
            };
        }

        public static Platform Current { get; private set; }

        /// <summary>
        /// Each alert, action sheet, opened address and crash, as one line.
        /// </summary>
        public static event Action<string> Message;

        public static Uri LastOpenedUri { get; internal set; }

        /// <summary>
        /// The alert or action sheet on top, or null.
        /// </summary>
        public static object OpenDialog
        {
            get { lock (s_dialogs) { return s_dialogs.LastOrDefault(); } }
        }

        /// <summary>
        /// The top page: the last modal page, else MainPage.
        /// </summary>
        public Page Page => _modals.Count > 0 ? _modals[_modals.Count - 1] : _application.MainPage;

        /// <summary>
        /// The page the user sees: the top page followed through its containers.
        /// </summary>
        public Page VisiblePage
        {
            get
            {
                var page = Page;
                while (true)
                {
                    var next = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
                    if (next == null)
                    {
                        return page;
                    }
                    page = next;
                }
            }
        }

        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        internal static void Say(string line)
        {
            Message?.Invoke(line);
        }

        internal static void Load(Application application)
        {
            // A dialog belongs to the activity's window: the earlier launch's close unanswered.
            List<object> open;
            lock (s_dialogs)
            {
                open = s_dialogs.ToList();
                s_dialogs.Clear();
            }
            foreach (var dialog in open)
            {
                (dialog as AlertArguments)?.SetResult(false);
                (dialog as ActionSheetArguments)?.SetResult(null);
            }
            Current = new Platform(application);
            Current.Refresh();
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void Run(Action action)
        {
            UiThread.Invoke(action);
        }

        /// <summary>
        /// Waits until the UI thread has nothing queued, no animation runs and no async handler
        /// is still working (unless it waits for an open alert), or until the time is up. Work on
        /// the thread pool counts too, since an answer is read and parsed there before the app
        /// hands it to the UI thread; the fewest pool threads ever seen at work are those that
        /// wait for good (a test runner's), and they do not count. A look that comes late means
        /// the whole process was held (a collection, a CPU quota), so the quiet time starts again.
        /// </summary>
        public static void WaitIdle(int maxMilliseconds = 10000)
        {
            var start = Environment.TickCount64;
            long last = start, held = 0;
            for (var now = start; now - start < maxMilliseconds; last = now, now = Environment.TickCount64)
            {
                held = now - last > 40 ? now : held;
                ThreadPool.GetMaxThreads(out var pool, out _);
                ThreadPool.GetAvailableThreads(out var free, out _);
                s_waiting = Math.Min(s_waiting, pool - free);
                var busy = pool - free > s_waiting || ThreadPool.PendingWorkItemCount > 0 || UiThread.Busy || AndroidTicker.Running || s_requests > 0 || (UiThread.PendingAsync > 0 && OpenDialog == null);
                if (!busy && now - Math.Max(Math.Max(UiThread.LastActivity, s_lastResponse), held) >= 50)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The element and everything under it, list rows included.
        /// </summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            return new[] { element }.Concat(Children(element).SelectMany(Descendants));
        }

        static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> s_rows = new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

        /// <summary>
        /// A list's rows, one cell an item, kept while the item stays: a recycling list builds a
        /// new cell at each look, and Android keeps the one it shows.
        /// </summary>
        static IEnumerable<Cell> Rows(ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var kept = s_rows.GetOrCreateValue(list);
            var rows = new Dictionary<object, Cell>();
            var index = 0;
            foreach (var item in list.ItemsSource ?? Enumerable.Empty<object>())
            {
                rows[item] = kept.TryGetValue(item, out var cell) ? cell : ((TemplatedItemsList<ItemsView<Cell>, Cell>)templated).CreateContent(index, item);
                index++;
            }
            s_rows.AddOrUpdate(list, rows);
            return rows.Values;
        }

        /// <summary>
        /// The element's children; a list's are its rows (created as the list shows them) after
        /// its header and footer, a cell's is its view.
        /// </summary>
        public static IEnumerable<Element> Children(Element element)
        {
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is ListView list)
            {
                var templated = (IListViewController)list;
                children = children.Concat(new[] { templated.HeaderElement, templated.FooterElement }.Where(h => h != null)).Concat(Rows(list)).Distinct();
            }
            else if (element is ViewCell cell && cell.View != null)
            {
                children = new Element[] { cell.View };
            }
            return children.ToList();
        }

        /// <summary>
        /// Answers the open alert (its accept or cancel text) or action sheet (one of its
        /// buttons); returns what the device shows.
        /// </summary>
        public static string Answer(string text)
        {
            var dialog = OpenDialog;
            if (dialog is AlertArguments alert)
            {
                var accepted = string.Equals(text, alert.Accept, StringComparison.OrdinalIgnoreCase);
                if (!accepted && !string.Equals(text, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                {
                    return "answer one of: " + string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null));
                }
                Close(dialog);
                alert.SetResult(accepted);
                return accepted ? alert.Accept : alert.Cancel;
            }
            if (dialog is ActionSheetArguments sheet)
            {
                var options = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).ToList();
                var choice = options.FirstOrDefault(o => string.Equals(o, text, StringComparison.OrdinalIgnoreCase));
                if (choice == null)
                {
                    return "answer one of: " + string.Join(" / ", options);
                }
                Close(dialog);
                sheet.SetResult(choice);
                return choice;
            }
            return "no alert is open";
        }

        /// <summary>
        /// Dismisses the open action sheet as Android's back key does: it answers null.
        /// </summary>
        public static string Dismiss()
        {
            if (!(OpenDialog is ActionSheetArguments sheet))
            {
                return "no action sheet is open";
            }
            Close(sheet);
            sheet.SetResult(null);
            return "(dismissed)";
        }

        static void Close(object dialog)
        {
            lock (s_dialogs)
            {
                s_dialogs.Remove(dialog);
            }
        }

        internal static void SubscribePopups()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(s_popupSubscriber, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(s_popupSubscriber, "Xamarin.ShowActionSheet");
            MessagingCenter.Subscribe<Page, AlertArguments>(s_popupSubscriber, "Xamarin.SendAlert", (page, args) =>
            {
                if (!Here(page))
                {
                    return;
                }
                lock (s_dialogs) { s_dialogs.Add(args); }
                Say("[alert] " + args.Title + ": " + args.Message + " (" + string.Join(" / ", new[] { args.Accept, args.Cancel }.Where(b => b != null)) + ")");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_popupSubscriber, "Xamarin.ShowActionSheet", (page, args) =>
            {
                if (!Here(page))
                {
                    return;
                }
                lock (s_dialogs) { s_dialogs.Add(args); }
                var options = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null);
                Say("[choose] " + args.Title + ": " + string.Join(" / ", options));
            });
        }

        /// <summary>
        /// As Android's popup manager does, a popup shows only when its page belongs to the app on
        /// screen: a page of an earlier launch, or one no longer in the app, shows none.
        /// </summary>
        static bool Here(Element page)
        {
            while (page.Parent != null)
            {
                page = page.Parent;
            }
            return page == Current?._application;
        }

        /// <summary>
        /// Sends Disappearing to the pages that left the screen and Appearing to those that came,
        /// then renders the pages on screen; repeats while a page's handler changes the screen.
        /// </summary>
        void Refresh()
        {
            for (var round = 0; round < 10; round++)
            {
                var now = new List<Page>();
                Collect(Page, now);
                var before = _shown;
                if (now.SequenceEqual(before))
                {
                    break;
                }
                _shown = now;
                foreach (var page in before.AsEnumerable().Reverse().Where(p => !now.Contains(p)))
                {
                    page.SendDisappearing();
                }
                foreach (var page in now.Where(p => !before.Contains(p) && _shown.Contains(p)))
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
            foreach (var page in _shown.ToList())
            {
                Render(page);
            }
            // A page not laid out yet (the top page, or one pushed since) fills its container, else
            // the screen, as its renderer lays it out; its views then take their sizes.
            var unsized = _shown.Where(p => p.Width <= 0).ToList();
            foreach (var page in unsized.Where(p => p.Width <= 0))
            {
                page.Layout(new Rectangle(Point.Zero, page.Parent is Page parent && parent.Width > 0 ? parent.Bounds.Size : Device.Info.ScaledScreenSize));
            }
            if (unsized.Count > 0)
            {
                _shown.ForEach(Render);
            }
        }

        static IEnumerable<Element> Content(Element element)
        {
            return Children(element).Where(c => !(c is Page)).SelectMany(c => new[] { c }.Concat(Content(c)));
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, pages);
                Collect(flyout.Detail, pages);
            }
            else
            {
                Collect((page as IPageContainer<Page>)?.CurrentPage, pages);
            }
        }

        /// <summary>
        /// Gives each element without one its registered renderer, raises OnElementChanged and
        /// lays the native view out, as Android does when it shows the element.
        /// </summary>
        static void Render(Page page)
        {
            foreach (var element in Content(page).OfType<VisualElement>())
            {
                element.IsPlatformEnabled = true;
                int width = (int)(Math.Max(0, element.Width) * Device.Info.ScalingFactor), height = (int)(Math.Max(0, element.Height) * Device.Info.ScalingFactor);
                if (s_renderers.TryGetValue(element, out var shown))
                {
                    // A view whose element changed size is laid out again, in pixels.
                    if (shown != null && (shown.View.Width != width || shown.View.Height != height))
                    {
                        shown.View.Layout(0, 0, width, height);
                    }
                    continue;
                }
                var type = Registrar.Registered.GetHandlerType(element.GetType());
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    s_renderers.Add(element, null);
                    continue;
                }
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
                s_renderers.Add(element, renderer);
                renderer.SetElement(element);
                renderer.View.Layout(0, 0, width, height);
            }
        }

        /// <summary>
        /// The renderer the element got when it showed, or null.
        /// </summary>
        public static IVisualElementRenderer RendererOf(Element element)
        {
            return element != null && s_renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        public Task PushModalAsync(Page modal)
        {
            return PushModalAsync(modal, true);
        }

        public Task PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            Refresh();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Refresh();
            return Task.FromResult(modal);
        }

        public Task PushAsync(Page page) => throw Global();
        public Task PushAsync(Page page, bool animated) => throw Global();
        public Task<Page> PopAsync() => throw Global();
        public Task<Page> PopAsync(bool animated) => throw Global();
        public Task PopToRootAsync() => throw Global();
        public Task PopToRootAsync(bool animated) => throw Global();
        public void InsertPageBefore(Page page, Page before) => throw Global();
        public void RemovePage(Page page) => throw Global();

        static Exception Global()
        {
            return new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }
    }
}

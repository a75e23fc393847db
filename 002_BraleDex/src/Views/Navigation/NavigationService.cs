/*
 * Wraps an INavigation so that only page pushes are redirected. Both PushAsync overloads hand the
 * page and the animation flag to the launchInDetail callback given at construction. Pops, modal
 * calls, stack queries and page removal all pass through unchanged to the wrapped navigation. The
 * static BeginInvokeOnMainThreadAsync stands apart and turns a UI-thread call into an awaitable
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraleDex.Views.Navigation
{
    /// <summary>
    /// INavigation handed to the side menu: PushAsync shows the page as the new detail through
    /// launchInDetail, every other call goes to the wrapped navigation.
    /// </summary>
    public class NavigationService : INavigation
    {
        readonly INavigation _navigation;
        readonly Action<Page, bool> _launchInDetail;

        public NavigationService(INavigation navigation, Action<Page, bool> launchInDetail)
        {
            _navigation = navigation;
            _launchInDetail = launchInDetail;
        }

        /// <summary>
        /// Runs the action on the UI thread; the task completes once it has run.
        /// </summary>
        public static Task BeginInvokeOnMainThreadAsync(Action action)
        {
            // Device.BeginInvokeOnMainThread returns nothing, so the TaskCompletionSource gives
            // callers something to await; if action throws, SetResult is never reached and the
            // task never completes.
            var tcs = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                action();
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        public IReadOnlyList<Page> ModalStack => _navigation.ModalStack;

        public IReadOnlyList<Page> NavigationStack => _navigation.NavigationStack;

        public void InsertPageBefore(Page page, Page before) => _navigation.InsertPageBefore(page, before);

        public Task<Page> PopAsync() => _navigation.PopAsync();

        public Task<Page> PopAsync(bool animated) => _navigation.PopAsync(animated);

        public Task<Page> PopModalAsync() => _navigation.PopModalAsync();

        public Task<Page> PopModalAsync(bool animated) => _navigation.PopModalAsync(animated);

        public Task PopToRootAsync() => _navigation.PopToRootAsync();

        public Task PopToRootAsync(bool animated) => _navigation.PopToRootAsync(animated);

        /// <summary>
        /// The one-argument overload always asks for an animated push.
        /// </summary>
        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            // The task returned is already complete, so awaiting PushAsync does not wait for the
            // detail page to appear. The wrapped navigation's NavigationStack also never grows
            // from these pushes.
            _launchInDetail(page, animated);
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page) => _navigation.PushModalAsync(page);

        public Task PushModalAsync(Page page, bool animated) => _navigation.PushModalAsync(page, animated);

        public void RemovePage(Page page) => _navigation.RemovePage(page);
    }
}

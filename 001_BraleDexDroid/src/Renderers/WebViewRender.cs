/*
 * Registered for every WebView. For WebViewer elements only, it sets EvaluateJavascript to a
 * delegate that runs script in the native WebView on the main thread. The delegate waits on a pool
 * thread for the callback and returns its string.
 */
using BraleDex.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BraleDex.Views.Common;
using System.Threading;
using System.Threading.Tasks;
using Android.Webkit;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRender))]
namespace BraleDex.Droid.Renderers
{
    public class WebViewRender : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            var hybridWebView = e.NewElement as WebViewer;
            if (hybridWebView != null)
            {
                hybridWebView.EvaluateJavascript = async (js) =>
                {
                    // The event links the native callback to the awaiting code. It is set on
                    // success and also when there is no control, so the wait always ends once the
                    // posted action runs.
                    using var reset = new ManualResetEvent(false);
                    var response = string.Empty;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // With no native control there is no script to run: the result is empty.
                        if (Control == null)
                        {
                            reset.Set();
                            return;
                        }
                        Control.EvaluateJavascript(js, new JavascriptCallback(r =>
                        {
                            // The response is assigned before Set, so the code after the wait
                            // reads the final value.
                            response = r;
                            reset.Set();
                        }));
                    });

                    // The wait runs on a pool thread so the caller's thread is not blocked.
                    await Task.Run(() =>
                    {
                        reset.WaitOne();
                    });

                    // The string is the WebView's JSON-encoded result, so a script returning text
                    // gives it in quotes, and one returning nothing gives "null".
                    return response;
                };
            }
        }
    }

    /// <summary>
    /// Adapts the Java IValueCallback that WebView.EvaluateJavascript expects to a plain .NET
    /// Action&lt;string&gt;.
    /// </summary>
    class JavascriptCallback : Java.Lang.Object, IValueCallback
    {
        Action<string> _callback;

        public JavascriptCallback(Action<string> callback)
            => _callback = callback;

        public void OnReceiveValue(Java.Lang.Object value)
            => _callback?.Invoke(Convert.ToString(value));
    }
}

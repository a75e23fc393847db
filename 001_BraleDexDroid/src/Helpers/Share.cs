/*
 * Android side of IShare: the constructor keeps the application-wide Context, and Show awaits an
 * already completed task, then returns without using title, message or image.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using BraleDex.Helpers;
using static Android.Provider.MediaStore;
using Uri = Android.Net.Uri;

namespace BraleDex.Droid.Helpers
{
    class Share : IShare
    {
        readonly Context _context;

        public Share()
        {
            _context = global::Android.App.Application.Context;
        }

        public async Task Show(string title, string message, byte[] image)
        {
            await Task.FromResult(true);
        }
    }
}

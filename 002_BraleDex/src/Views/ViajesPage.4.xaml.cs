using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using BraleDex.Client.Models;
using BraleDex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;

namespace BraleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViajesPage : ContentPage
	{

		public ViajesPage()
		{
			InitializeComponent();

			Task.Run(() =>
			{
				// The trip fetch is queued onto the UI thread and not awaited, so the background
				// task continues immediately.
				Device.BeginInvokeOnMainThread(async () =>
				{
					await GetViajes("active");
				});
				// GPS tracking runs on the pool thread, concurrently with the trip fetch.
				GpsBackground();
			});

			MyMap = mapControlActive;
		}
    }
}

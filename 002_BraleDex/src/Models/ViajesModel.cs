/*
 * Fetches the list of Viaje with a parameterless GET on ViajeApi, the same controller ViajeModel
 * posts new trips to.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.GoogleMaps;
using BraleDex.Hubs;

namespace BraleDex.Models
{
	public class ViajesModel
	{
		private const string ApiControllerName = "ViajeApi";
		public async Task<RootObject<List<Viaje>>> GetListAsync()
		{
			ModelBase<List<Viaje>> model = new ModelBase<List<Viaje>>(ApiControllerName);
			var parameters = new Dictionary<string, object>();

			return await model.GetAsync(parameters);
		}


	}
}

/*
 * Fetches the ZonaCobertura list from ZonaCoberturaApi through ModelBase, sending an empty
 * parameter dictionary.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
	public class ZonaCoberturaModel
	{
		private const string ApiControllerName = "ZonaCoberturaApi";
		public async Task<RootObject<List<ZonaCobertura>>> GetListAsync()
		{
			ModelBase<List<ZonaCobertura>> model = new ModelBase<List<ZonaCobertura>>(ApiControllerName);
			var param = new Dictionary<string, object>
			{

			};
			return await model.GetAsync(param);
		}


	}
}

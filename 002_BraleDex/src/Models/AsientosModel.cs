/*
 * Fetches seat data for a route day between a start and a destination point by putting the three
 * ids into a dictionary and passing it to a generic ModelBase tied to the AsientosApi controller
 * name.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class AsientosModel
    {
        const string ApiControllerName = "AsientosApi";

        public async Task<RootObject<Asientos>> GetAsync(long idRutaDia, long idRutaPuntoDiaInicio, long idRutaPuntoDiaDestino)
        {
            // A new ModelBase is built on each call, so no state carries over between requests.
            ModelBase<Asientos> modelBase = new ModelBase<Asientos>(ApiControllerName, 256000);

            // The keys repeat the method's own parameter names.
            var parameters = new Dictionary<string, object>
            {
                { "idRutaDia", idRutaDia },
                { "idRutaPuntoDiaInicio", idRutaPuntoDiaInicio },
                { "idRutaPuntoDiaDestino", idRutaPuntoDiaDestino }
            };

            return await modelBase.GetAsync(parameters);
        }

    }
}

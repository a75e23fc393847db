/*
 * Requests the schedule between two stations of a route from the HorariosApi controller through
 * ModelBase. The route, origin and destination ids go as query-string values. HTTP and network
 * failures come back as a RootObject with Error set rather than as exceptions.
 */
using Newtonsoft.Json;
using BraleDex.Entities;
using BraleDex.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Resources;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class HorariosModel
    {
        private const string ApiControllerName = "HorariosApi";

        public async Task<RootObject<HorariosRutaApp>> GetAsync(long idRuta, long idEstacionInicio, long idEstacionDestino)
        {
            var model = new ModelBase<HorariosRutaApp>(ApiControllerName);

            var parameters = new Dictionary<string, object>
            {
                {"idRuta", idRuta },
                {"idEstacionInicio", idEstacionInicio },
                {"idEstacionDestino", idEstacionDestino },
            };

            var res = await model.GetAsync(parameters);

            return res;
        }
    }
}

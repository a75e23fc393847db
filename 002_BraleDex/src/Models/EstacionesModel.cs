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
    /// <summary>
    /// Station lookups for a single metro line.
    /// </summary>
    public class EstacionesModel
    {
        private const string ApiControllerName = "EstacionesApi";

        /// <summary>
        /// Obtiene un listado de las estaciones de un línea metro en particular
        /// </summary>
        /// <param name="idRuta">Identificador de la línea a seleccionar</param>
        /// <returns>Respuesta que contiene un listado enumerable de estaciones</returns>
        public async Task<RootObject<List<Estacion>>> GetListAsync(long idRuta)
        {
            var model = new ModelBase<List<Estacion>>(ApiControllerName);

            // The line id is sent as the query parameter idRuta; the server filters stations by
            // it.
            var parameters = new Dictionary<string, object>
            {
                { "idRuta", idRuta }
            };

            var res = await model.GetAsync(parameters);
            return res;
        }
    }
}

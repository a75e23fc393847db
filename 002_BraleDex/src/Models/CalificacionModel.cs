/*
 * Reads pending ratings and submits a rating through the shared ModelBase wrapper for the
 * CalificacionClienteApi controller. GetAsync sends no query values. PostAsync sends a JSON null
 * body and carries the route id, score and comments as escaped query-string values.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
   public class CalificacionModel
    {
        private const string ApiControllerName = "CalificacionClienteApi";

        public async Task<RootObject<CalificacionPendiente>> GetAsync()
        {
            var model = new ModelBase<CalificacionPendiente>(ApiControllerName);
            var parameters = new Dictionary<string, object>();
            var res = await model.GetAsync(parameters);

            return res;
        }

        public async Task<RootObject<int>> PostAsync(long idRutaCliente, int calificacion, string comentarios)
        {
            var model = new ModelBase<int>(ApiControllerName);
            var parameters = new Dictionary<string, object>{
                {"idRutaCliente", idRutaCliente},
                {"calificacion", calificacion},
                {"comentarios", comentarios}
            };
            var res = await model.PostAsync(null, parameters);

            return res;
        }
    }
}

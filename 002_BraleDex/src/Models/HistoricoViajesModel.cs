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
    /// <summary>
    /// Trip history for a user, plus removal of a single trip record.
    /// </summary>
    public class HistoricoViajesModel
    {
        private const string ApiControllerName = "RutaClienteApi";

        /// <summary>
        /// Obtiene un listado del historial de viajes del usuario
        /// </summary>
        /// <param name="id">Identificador del usuario</param>
        /// <returns>Respuesta que contiene un listado enumerable con viajes efectuados</returns>
        public async Task<RootObject<HistoricoViaje>> GetAsync(long id)
        {
            var model = new ModelBase<HistoricoViaje>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                { "id", id }
            };
            var res = await model.GetAsync(parameters);
            return res;
        }

        /// <summary>
        /// Elimina un historial de viajes efectuados
        /// </summary>
        /// <param name="idRutaCliente">Identificador de la ruta efectuada</param>
        /// <returns>Respuesta que contiene un resultado de completado</returns>
        public async Task<RootObject<int>> DeleteAsync(long idRutaCliente)
        {
            var model = new ModelBase<int>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                { "idRutaCliente", idRutaCliente }
            };
            var res = await model.DeleteAsync(parameters);
            return res;
        }
    }
}

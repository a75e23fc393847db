/*
 * Client for ServicioCorporativoApi, with one ModelBase per call typed to the expected result.
 * GetListAsync sends no parameters and returns the list of ServicioCorporativo.
 * GetTransportesAsync passes an id and returns TransporteServicio entries. PostAsync sends
 * transport, service, latitude, longitude and address as parameters with a null body and returns a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BraleDex.Entities;

namespace BraleDex.Models
{
    public class ServicioCorporativoModel
    {
        private const string ApiControllerName = "ServicioCorporativoApi";
        public async Task<RootObject<List<ServicioCorporativo>>> GetListAsync()
        {
            ModelBase<List<ServicioCorporativo>> model = new ModelBase<List<ServicioCorporativo>>(ApiControllerName);
            var parameters = new Dictionary<string, object>();

            return await model.GetAsync(parameters);
        }

        /// <summary>
        /// The same controller answers both gets; only the id parameter and the result type differ.
        /// </summary>
        public async Task<RootObject<List<TransporteServicio>>> GetTransportesAsync(long id)
        {
            ModelBase<List<TransporteServicio>> model = new ModelBase<List<TransporteServicio>>(ApiControllerName);
            var param = new Dictionary<string, object>
            {
                { "id",id }
            };
            return await model.GetAsync(param);
        }

        public async Task<RootObject<bool>> PostAsync(long idTransporte, long idServicio, double latitud, double longitud,string direccion)
        {
            ModelBase<bool> model = new ModelBase<bool>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                {"idTransporte", idTransporte},
                {"idServicio", idServicio },
                {"latitud", latitud},
                {"longitud", longitud},
                { "direccion", direccion}
            };
            return await model.PostAsync(null,parameters);
        }
    }
}

/*
 * Calls the RegistroVisitantesApi controller through ModelBase. GetAsync asks for a list of
 * LectorCatalogo by id and tipo. PostAsync sends a read code with a sede and a session and returns
 * a Registro.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class QrLectorModel
    {
        private const string ApiControllerName = "RegistroVisitantesApi";
        public async Task<RootObject<List<LectorCatalogo>>> GetAsync(long id, int tipo)
        {
            ModelBase<List<LectorCatalogo>> model = new ModelBase<List<LectorCatalogo>>(ApiControllerName);
            var param = new Dictionary<string, object>
            {
                {"id", id },
                {"tipo", tipo }
            };
            return await model.GetAsync(param);
        }
        public async Task<RootObject<Registro>> PostAsync(string codigo,long idSede,long idSesion)
        {
            ModelBase<Registro> model = new ModelBase<Registro>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                { "codigo", codigo},
                { "idSede", idSede},
                { "idSesion",idSesion },
                { "idEstacion", Settings.IdEstacion }
                
            };
            // No body object is sent; all values, including the station id taken from Settings, go
            // in the parameter dictionary.
            return await model.PostAsync(null,parameters);
        }
    }
}

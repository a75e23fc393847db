/*
 * Posts a RutaCard to RutaBusquedaApi through ModelBase and gets back a list of RutaCard.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class RutaBusquedaModel
    {
        private const string ApiControllerName = "RutaBusquedaApi";
        public async Task<RootObject<List<RutaCard>>> PostAsync(RutaCard ruta)
        {
            ModelBase<List<RutaCard>> model = new ModelBase<List<RutaCard>>(ApiControllerName);
            return await model.PostAsync(ruta);
        }
    }
}

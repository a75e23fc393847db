/*
 * Fetches the current Codigo from the AccesoApi controller with a parameterless GET through
 * ModelBase, so the request URL carries no query string.
 */
using BraleDex.Entities;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class CodigoAccesoModel
    {
        private const string ApiControllerName = "AccesoApi";

        public async Task<RootObject<Codigo>> GetAsync()
        {
            var model = new ModelBase<Codigo>(ApiControllerName);
            var param = new Dictionary<string, object>();
            var res = await model.GetAsync(param);

            return res;
        }
    }
}

/*
 * Internal client for RecoverPasswordApi: it posts the given email address as the correo parameter
 * with no body and returns the API's Boolean result wrapped in a RootObject.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BraleDex.Entities;

namespace BraleDex.Models
{
    class RecoverPasswordModel
    {
        private const string ApiControllerName = "RecoverPasswordApi";
        public async Task<RootObject<Boolean>> PostAsync(string correo)
        {
            ModelBase<Boolean> model = new ModelBase<Boolean>(ApiControllerName);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("correo", correo);
            return await model.PostAsync(null, parameters);
        }
    }
}

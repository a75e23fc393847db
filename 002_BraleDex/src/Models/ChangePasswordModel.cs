/*
 * Sends a new password to the ChangePasswordApi controller through ModelBase, as an escaped
 * query-string value beside a JSON null body, and returns the server's boolean result wrapped in
 * RootObject.
 */
using BraleDex.Entities;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    class ChangePasswordModel
    {
        private const string ApiControllerName = "ChangePasswordApi";

        public async Task<RootObject<bool>> PostAsync(string password)
        {
            var model = new ModelBase<bool>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                {"password", password}
            };
            var res = await model.PostAsync(null, parameters);

            return res;
        }
    }
}

/*
 * Lists, adds, removes and updates the user's payment methods through ModelBase, each call
 * building a fresh wrapper. The list uses GET with no query values. The add, delete and update
 * calls carry each argument as a query-string value, and the posts and the put send a JSON null
 * body. The two-argument post targets the PaypalApi controller instead of MetodosPagoApi and sends
 * a method id along with the code.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class MetodosPagoModel
    {
        private const string ApiControllerName = "MetodosPagoApi";

        public async Task<RootObject<List<MetodoPago>>> GetListAsync()
        {
            var model = new ModelBase<List<MetodoPago>>(ApiControllerName);
            var parameters = new Dictionary<string, object>();
            var res = await model.GetAsync(parameters);

            return res;
        }

        /// <summary>
        /// Returns the server's integer result, or an error result with the GuardadoError text when
        /// the status is not successful.
        /// </summary>
        public async Task<RootObject<int>> PostAsync(string code)
        {
            var model = new ModelBase<int>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                {"code", code }
            };
            var res = await model.PostAsync(null, parameters);

            return res;
        }

        public async Task<RootObject<int>> PostAsync(long idMetodoPago, string code)
        {
            var model = new ModelBase<int>("PaypalApi");
            var parameters = new Dictionary<string, object>
            {
                {"idMetodoPago", idMetodoPago },
                {"code", code }
            };
            var res = await model.PostAsync(null, parameters);

            return res;
        }

        /// <summary>
        /// ModelBase.DeleteAsync treats a success response with an empty body as an error, unlike
        /// the post and put calls.
        /// </summary>
        public async Task<RootObject<bool>> DeleteAsync(long idMetodoPago)
        {
            var model = new ModelBase<bool>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                {"idMetodoPago", idMetodoPago }
            };
            var res = await model.DeleteAsync(parameters);

            return res;
        }

        /// <summary>
        /// principal reaches the query string as True or False, because ModelBase converts values
        /// with Convert.ToString.
        /// </summary>
        public async Task<RootObject<bool>> PutAsync(long idMetodoPago, bool principal)
        {
            var model = new ModelBase<bool>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                {"idMetodoPago", idMetodoPago },
                {"principal", principal }
            };
            var res = await model.PutAsync(null, parameters);

            return res;
        }
    }
}

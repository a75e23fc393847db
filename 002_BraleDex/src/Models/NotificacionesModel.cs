/*
 * Reads notifications from the NotificacionesApi controller through ModelBase, either as a paged
 * list or as a single notification by id. Paging is passed as page and pageSize query values,
 * which default to page 0 with 10 items when callers omit them.
 */
using BraleDex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class NotificacionesModel
    {
        private const string ApiControllerName = "NotificacionesApi";

        public async Task<RootObject<List<Notificaciones>>> GetListAsync(int page = 0, int pageSize = 10)
        {
            var model = new ModelBase<List<Notificaciones>>(ApiControllerName);
            var parameters = new Dictionary<string, object>
            {
                { "page", page},
                { "pageSize", pageSize},
            };

            var res = await model.GetAsync(parameters);
            return res;
        }

        /// <summary>
        /// The id goes as the idNotificacion query value, and the reply deserializes into a single
        /// Notificacion rather than a list.
        /// </summary>
        public async Task<RootObject<Notificacion>> GetAsync(long idNotificacion)
        {
            var model = new ModelBase<Notificacion>(ApiControllerName);
            var param = new Dictionary<string, object>
            {
                { "idNotificacion", idNotificacion }
            };
            var res = await model.GetAsync(param);
            return res;
        }
    }
}

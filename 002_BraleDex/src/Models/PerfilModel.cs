/*
 * Client for the ProfileApi controller through ModelBase. PostAsync sends a ProfileUser and
 * returns a long result, and GetAsync, with no parameters, returns a ProfileUser, which
 * TarjetaModel reads for card-holder names.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BraleDex.Entities;
using BraleDex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraleDex.Models
{
    public class PerfilModel
    {
        private const string ApiControllerName = "ProfileApi";
        public async Task<RootObject<long>> PostAsync(ProfileUser user)
        {
            ModelBase<long> model = new ModelBase<long>(ApiControllerName);

            return await model.PostAsync(user);
        }

        public async Task<RootObject<ProfileUser>> GetAsync()
        {
            ModelBase<ProfileUser> model = new ModelBase<ProfileUser>(ApiControllerName);
            var parameters = new Dictionary<string, object>();

            return await model.GetAsync(parameters);
        }
    }
}

/*
 * Registers a payment card in three steps. It reads the profile to fill the card holder's names,
 * asks OpenpayTokenModel for a token for the card, then posts the token and card metadata to
 * TarjetaApi. A failure in either of the first two steps stops the flow and returns an error
 * RootObject without calling TarjetaApi.
 */
using BraleDex.Entities;
using BraleDex.Hubs;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraleDex.Models
{
	public class TarjetaModel
	{
		private const string ApiControllerName = "TarjetaApi";

		public async Task<RootObject<int>> PostAsync(Tarjeta tarjeta,string deviceSessionId)
		{
			PerfilModel modelUsuario = new PerfilModel();

			var respuestaUsuario = await modelUsuario.GetAsync();
			if(respuestaUsuario == null || respuestaUsuario.Error)
			{
				return new RootObject<int>
				{
					Error=true,
					ErrorDescription="No se pudo obtener la información del perfil. Inténtelo más tarde."
				};
			}
			OpenpayTokenModel modelToken = new OpenpayTokenModel();
			tarjeta.FirstName = respuestaUsuario.Result.Nombres;
			// Trim drops the space when the second surname is empty: ApellidoPaterno "A" with an
			// empty ApellidoMaterno gives "A", not "A ".
			tarjeta.LastName = $"{respuestaUsuario.Result.ApellidoPaterno} {respuestaUsuario.Result.ApellidoMaterno}".Trim();
			var respuestaToken = await modelToken.GetToken(tarjeta);

			if(respuestaToken == null || respuestaToken.Error)
			{
				// The tokenizer's description is appended when present; for a null response it
				// adds nothing.
				return new RootObject<int>
				{
					Error = true,
					ErrorDescription = $"Hubo un problema al registrar la tarjeta. {respuestaToken?.description}"
				};
			}

			ModelBase<int> model = new ModelBase<int>(ApiControllerName);

			// The token id and device session id stand for the card: its number and security code
			// went only to the tokenizer. Member names become the JSON field names.
			return await model.PostAsync(new
			{
				tarjeta.IdTarjeta,
				tarjeta.ExpiresMonth,
				tarjeta.ExpireYear,
				tarjeta.PaymentType,
				Token = respuestaToken.id,
				TokenUsuario = deviceSessionId
			});

		}


	}
}

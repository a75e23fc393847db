/*
 * Books a trip on ViajeApi. The route day, start and end points, seats, payment method, amount,
 * fare, comments and special-needs ids go out as one anonymous object through ModelBase, which
 * returns an int.
 */
using BraleDex.Entities;
using BraleDex.Hubs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraleDex.Models
{
    public class ViajeModel
    {
        private const string ApiControllerName = "ViajeApi";

        public async Task<RootObject<int>> PostAsync(long idRutaDia, long idRutaDiaPuntoInicio, long idRutaDiaPuntoFin, int asientos, long idFormaPago, decimal monto,long idTarifa,string comentarios, List<int> necesidadesEspeciales)
        {
            ModelBase<int> model = new ModelBase<int>(ApiControllerName);

            // Members copied straight from parameters keep the parameter's camel-case name, so
            // renaming a parameter renames that field.
            var data = new
            {
                idRutaDia,
                idRutaDiaPuntoInicio,
                idRutaDiaPuntoFin,
                Asientos = asientos,
                idFormaPago,
                Monto = monto,
                IdTarifa = idTarifa,
                Comentarios = comentarios,
                necesidadesEspeciales
            };
            return await model.PostAsync(data);
        }
    }
}

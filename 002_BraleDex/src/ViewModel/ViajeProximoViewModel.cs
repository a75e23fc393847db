/*
 * Provides an upcoming trip's stations as a JSON string, together with a numeric progress value.
 * The constructor sets empty defaults and starts Buscar without awaiting it. Timer moves Progreso
 * forward by one step each time it is called.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using BraleDex.Entities;

namespace BraleDex.ViewModel
{
    public class ViajeProximoViewModel : VellaroViewModelBase
    {

        private string _estacions;
        private double _progreso;

        public string Estaciones
        {
            get
            {
                return this._estacions;
            }
            set
            {
                this._estacions = value;
                RaisePropertyChanged("Estaciones");
            }
        }

        public ViajeProximoViewModel()
        {
            this.Estaciones = "";
            this.Progreso = 0;
            // Buscar begins by awaiting a two-second delay, so the constructor returns at once and
            // the stations arrive later.
            this.Buscar();
        }


        public double Progreso
        {
            get
            {
                return this._progreso;
            }
            set
            {
                this._progreso = value;
                RaisePropertyChanged("Progreso");
            }
        }


        public async Task Buscar()
        {
            await Task.Delay(2000);
            this.IsLoading = true;
            List<Estacion> estaciones = new List<Estacion>();
            // Builds four sample stations, Estacion 0 to Estacion 3. Sube is true only for index 0
            // and Baja only for index 2.
            for (int i = 0; i < 4; i++)
            {
                estaciones.Add(new Estacion()
                {
                    Nombre = $"Estacion {i}",
                    Sube = i == 0,
                    Baja = i == 2,
                    Direccion = "Av. Ejemplo 100, Col. Muestra, 00000 Pueblo Ejemplo"
                });
            }
            // Estaciones holds the serialized list as text, not the Estacion objects themselves.
            this.Estaciones = JsonConvert.SerializeObject(estaciones);
            RaisePropertyChanged("Estaciones");
            this.Progreso = 0.5;
            RaisePropertyChanged("Progreso");
            this.IsLoading = false;
        }

        /// <summary>
        /// Each call waits two seconds, then adds 0.5 to Progreso, or resets it to 0 once it has
        /// reached 15. For example, 14.5 becomes 15, and the next call sets it to 0. Any repetition
        /// is up to the caller.
        /// </summary>
        public async Task Timer()
        {
            await Task.Delay(2000);
            if (this.Progreso >= 15)
            {
                this.Progreso = 0;
            }
            else
            {
                this.Progreso += 0.5;
            }
        }
    }
}

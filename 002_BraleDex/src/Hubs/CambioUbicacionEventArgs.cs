/*
 * Event data carrying one UbicacionTransporte, the payload UbicacionesHub passes to
 * OnCambioUbicacion subscribers; it cannot be changed after construction.
 */
using System;
using BraleDex.Entities;

namespace BraleDex.Hubs
{
    public class CambioUbicacionEventArgs : EventArgs
    {
        UbicacionTransporte ubicacion;
        public CambioUbicacionEventArgs(UbicacionTransporte ubicacion)
        {
            this.ubicacion = ubicacion;
        }
        public UbicacionTransporte Ubicacion { get { return ubicacion; } }
    }
}

/*
 * Event data that carries the IBinder a bound service returns on connection.
 */
using System;

using Android.OS;

namespace BraleDex.Droid.Services
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
    }
}

// Stand-in for the app's servers: the data read from datos.json and the state kept in memory
// (accounts, sessions, payment methods, bookings, notifications, visitor entries).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraleDex.Server
{
    public class Datos
    {
        public int DiasHorario { get; set; }
        public double MinutosToken { get; set; }
        public int DiasConsentimientoPaypal { get; set; }
        public double RadioBusquedaKm { get; set; }
        public List<EstacionDato> Estaciones { get; set; }
        public List<Tarifa> Tarifas { get; set; }
        public List<Ruta> Rutas { get; set; }
        public List<Necesidad> NecesidadesEspeciales { get; set; }
        public List<Zona> Zonas { get; set; }
        public List<Lugar> Lugares { get; set; }
        public List<Servicio> Servicios { get; set; }
        public List<Evento> Eventos { get; set; }
        public List<Aviso> Notificaciones { get; set; }
    }

    public class EstacionDato
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }

    public class Tarifa
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public decimal Monto { get; set; }
    }

    public class Parada
    {
        public long IdEstacion { get; set; }
        public int Minutos { get; set; }
    }

    public class Salida
    {
        public TimeSpan Hora { get; set; }
        public int Asientos { get; set; }
    }

    public class Ruta
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public long IdTarifa { get; set; }
        public string Unidad { get; set; }
        public string Conductor { get; set; }
        public List<Parada> Paradas { get; set; }
        public string Path { get; set; }
        public List<Salida> Salidas { get; set; }
    }

    public class Necesidad
    {
        public int IdCaracteristica { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public int? Orden { get; set; }
        public decimal Precio { get; set; }
    }

    public class Zona
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public bool Origen { get; set; }
        public bool Destino { get; set; }
        public List<List<double[]>> Anillos { get; set; }
    }

    public class Lugar
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Direccion { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }

    public class Servicio
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// The hiring company's mail domain: accounts with an address there see the service.
        /// </summary>
        public string Dominio { get; set; }
        public double InicioHoras { get; set; }
        public double DuracionHoras { get; set; }
        public decimal Monto { get; set; }
        public List<Transporte> Transportes { get; set; }
        [JsonIgnore] public DateTime FechaInicio { get; set; }
        [JsonIgnore] public DateTime FechaFin { get; set; }
    }

    public class Transporte
    {
        public long IdTransporte { get; set; }
        public long IdServicioCorporativo { get; set; }
        public string Nombre { get; set; }
        public string Tag { get; set; }
        public string NombreConductor { get; set; }
        public string TelefonoConductor { get; set; }
        public double? Latitud { get; set; }
        public double? Longitud { get; set; }
        public double DestinoLatitud { get; set; }
        public double DestinoLongitud { get; set; }
        public string DestinoDireccion { get; set; }
    }

    public class Catalogo
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string NombreEn { get; set; }
    }

    public class Sede : Catalogo
    {
        public List<Catalogo> Sesiones { get; set; }
    }

    public class Evento : Catalogo
    {
        public List<string> Codigos { get; set; }
        public List<Sede> Sedes { get; set; }
    }

    public class Aviso
    {
        public long Id { get; set; }
        public long? IdCuenta { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
        public double HorasAtras { get; set; }
        public DateTime Fecha { get; set; }
    }

    /// <summary>
    /// A user account; the password is kept only as a hash.
    /// </summary>
    public class Cuenta
    {
        public long Id;
        public string Correo, Hash, Nombres, ApellidoPaterno, ApellidoMaterno, TelefonoMovil, Direccion, FotoId;
        public DateTime? FechaNacimiento;
        public bool Confirmado;
        public byte[] Foto;
        public List<Metodo> Metodos = new List<Metodo>();
    }

    /// <summary>
    /// A payment method: a tokenized card (IdTipo 64) or a PayPal consent (IdTipo 65).
    /// </summary>
    public class Metodo
    {
        public long Id;
        public int IdTipo;
        public string Ultimos, Marca, Vence, Token, CodigoPaypal;
        public bool Principal;
        public DateTime ConsentimientoVence;
        public string Texto => IdTipo == Estado.TipoTarjeta ? $"{Marca} **** {Ultimos}" : "PayPal";
    }

    /// <summary>
    /// One departure of a route on one date; its id is what the app calls IdRutaDia.
    /// </summary>
    public class RutaDia
    {
        public long Id;
        public Ruta Ruta;
        public DateTime Fecha;
        public Salida Salida;
    }

    /// <summary>
    /// A booked trip (what the app calls RutaCliente).
    /// </summary>
    public class Reserva
    {
        public long Id, IdCuenta, IdInicio, IdFin, IdMetodo;
        public RutaDia Dia;
        public int Asientos;
        public decimal MontoTarifa, Monto;
        public string MetodoTexto, Comentarios, Necesidades, ComentarioCalificacion;
        public DateTime Salida, Llegada;
        public bool Cancelado, Salio;
        public int? Calificacion;
        public bool Terminado => !Cancelado && (Salio || Salida <= DateTime.Now);
    }

    public class Cargo
    {
        public long IdMetodo, IdReserva;
        public decimal Monto;
        public DateTime Fecha;
    }

    /// <summary>
    /// The payment processor (billing) behind a booking's charge: it declines every charge. Only
    /// the tests' own code, which sees this assembly's internals, can make it approve them.
    /// </summary>
    public static class Procesador
    {
        internal static bool Aprueba;
    }

    public class Sesion
    {
        public Cuenta Cuenta;
        public DateTime Vence;
    }

    /// <summary>
    /// All the state; Program.cs lets one request at a time touch it.
    /// </summary>
    public class Estado
    {
        public const int TipoTarjeta = 64, TipoPaypal = 65;
        public Datos D;
        public List<Cuenta> Cuentas = new List<Cuenta>();
        public Dictionary<string, Sesion> Sesiones = new Dictionary<string, Sesion>();
        public Dictionary<string, RutaDia> Dias = new Dictionary<string, RutaDia>();
        public List<Reserva> Reservas = new List<Reserva>();
        public List<Cargo> Cargos = new List<Cargo>();
        public List<Aviso> Avisos;
        public Dictionary<string, (string Numero, string Marca, string Vence, bool Usado)> TokensOpenpay = new();
        public List<object> Registros = new List<object>();
        public long Siguiente = 1;
        public string CorreoArchivo;

        public Estado(string archivoDatos, string correoArchivo)
        {
            D = JsonSerializer.Deserialize<Datos>(File.ReadAllText(archivoDatos), Json.Lectura);
            CorreoArchivo = correoArchivo;
            var ahora = DateTime.Now;
            foreach (var s in D.Servicios)
            {
                s.FechaInicio = ahora.AddHours(s.InicioHoras);
                s.FechaFin = s.FechaInicio.AddHours(s.DuracionHoras);
                s.Transportes.ForEach(t => t.IdServicioCorporativo = s.Id);
            }
            Avisos = D.Notificaciones;
            foreach (var a in Avisos)
            {
                a.Id = Siguiente++;
                a.Fecha = ahora.AddHours(-a.HorasAtras);
            }
        }

        public long NuevoId() => Siguiente++;

        public EstacionDato Estacion(long id) => D.Estaciones.FirstOrDefault(e => e.Id == id);

        public Tarifa TarifaDe(Ruta r) => D.Tarifas.First(t => t.Id == r.IdTarifa);

        /// <summary>
        /// The departure of route r on date fecha at salida, created with a new id on first use.
        /// </summary>
        public RutaDia Dia(Ruta r, DateTime fecha, Salida salida)
        {
            var clave = $"{r.Id}|{fecha:yyyyMMdd}|{salida.Hora}";
            if (!Dias.TryGetValue(clave, out var dia))
                Dias[clave] = dia = new RutaDia { Id = NuevoId(), Ruta = r, Fecha = fecha.Date, Salida = salida };
            return dia;
        }

        public int Disponibles(RutaDia dia) =>
            dia.Salida.Asientos - Reservas.Where(x => x.Dia == dia && !x.Cancelado).Sum(x => x.Asientos);

        public static string HashDe(string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));

        public static string NuevaPassword() =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(6)).Replace('+', 'x').Replace('/', 'y') + RandomNumberGenerator.GetInt32(10);

        /// <summary>
        /// "Sends" an e-mail: prints it and appends it to the mail file.
        /// </summary>
        public void Correo(string para, string asunto, string cuerpo)
        {
            var texto = $"--- {DateTime.Now:yyyy-MM-dd HH:mm:ss}\nPara: {para}\nAsunto: {asunto}\n\n{cuerpo}\n\n";
            Console.Write(texto);
            File.AppendAllText(CorreoArchivo, texto);
        }

        public static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// Even-odd test of a point against a ring of [lat, lng] pairs.
        /// </summary>
        public static bool Dentro(List<double[]> anillo, double lat, double lng)
        {
            var dentro = false;
            for (int i = 0, j = anillo.Count - 1; i < anillo.Count; j = i++)
            {
                double[] a = anillo[i], b = anillo[j];
                if ((a[1] > lng) != (b[1] > lng) && lat < (b[0] - a[0]) * (lng - a[1]) / (b[1] - a[1]) + a[0])
                    dentro = !dentro;
            }
            return dentro;
        }

        /// <summary>
        /// Luhn check of a card number made of digits only.
        /// </summary>
        public static bool Luhn(string numero)
        {
            if (string.IsNullOrEmpty(numero) || numero.Length < 12 || !numero.All(char.IsDigit))
                return false;
            int suma = 0;
            for (int i = 0; i < numero.Length; i++)
            {
                int d = numero[numero.Length - 1 - i] - '0';
                if (i % 2 == 1 && (d *= 2) > 9)
                    d -= 9;
                suma += d;
            }
            return suma % 10 == 0;
        }

        public static string Marca(string numero) =>
            numero.StartsWith("4") ? "Visa" : numero.StartsWith("34") || numero.StartsWith("37") ? "American Express"
            : numero.StartsWith("5") || numero.StartsWith("2") ? "MasterCard" : "Tarjeta";
    }

    /// <summary>
    /// Request bodies as the app sends them (SignUpUser, ProfileUser, RutaCard, the booking, the card).
    /// </summary>
    public class PerfilEntrada
    {
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public string Correo { get; set; }
        public string TelefonoMovil { get; set; }
        public string Direccion { get; set; }
        public byte[] Foto { get; set; }
    }

    public class PuntoEntrada
    {
        public double Latitud { get; set; }
        public double Longitud { get; set; }
    }

    public class BusquedaEntrada
    {
        public PuntoEntrada Origen { get; set; }
        public PuntoEntrada Destino { get; set; }
    }

    public class ReservaEntrada
    {
        public long IdRutaDia { get; set; }
        public long IdRutaDiaPuntoInicio { get; set; }
        public long IdRutaDiaPuntoFin { get; set; }
        public int Asientos { get; set; }
        public long IdFormaPago { get; set; }
        public decimal Monto { get; set; }
        public long IdTarifa { get; set; }
        public string Comentarios { get; set; }
        public List<int> NecesidadesEspeciales { get; set; }
    }

    public class TarjetaEntrada
    {
        public string CardNumber { get; set; }
        public string Csc { get; set; }
        public string Token { get; set; }
    }

    public class TarjetaOpenpay
    {
        public string holder_name { get; set; }
        public string card_number { get; set; }
        public string expiration_year { get; set; }
        public string expiration_month { get; set; }
        public string cvv2 { get; set; }
    }

    /// <summary>
    /// JSON as the app reads it: PascalCase names as declared, local dates without an offset.
    /// </summary>
    public static class Json
    {
        public static JsonSerializerOptions Como(JsonSerializerOptions o)
        {
            o.PropertyNamingPolicy = null;
            o.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            o.Converters.Add(new FechaLocal());
            return o;
        }

        public static readonly JsonSerializerOptions Lectura = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new FechaLocal() }
        };

        class FechaLocal : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) =>
                DateTime.Parse(r.GetString(), CultureInfo.InvariantCulture);

            public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) =>
                w.WriteStringValue(v.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}

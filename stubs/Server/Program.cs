// Stand-in for the app's servers, on this machine only: the REST API under /api/ (Settings.ApiUri),
// the password-grant token endpoint /token, Openpay's card tokens /openpay/v1/{merchant}/tokens, the
// Google Places calls of the app's PlacesBar under /api/places/, and /stub/ calls that stand in for
// the operators and drivers. State is in memory (Estado.cs), seeded from datos.json. Business errors
// are HTTP 200 with Error=true. A booking's charge is declined: only the tests approve it (Procesador).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using BraleDex.Server;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => Json.Como(o.SerializerOptions));
var app = builder.Build();

var correo = Environment.GetEnvironmentVariable("MAIL_FILE") ?? Path.Combine(AppContext.BaseDirectory, "correo.txt");
var st = new Estado(Path.Combine(AppContext.BaseDirectory, "datos.json"), correo);
var minutosToken = double.TryParse(Environment.GetEnvironmentVariable("TOKEN_MINUTES"), NumberStyles.Float, CultureInfo.InvariantCulture, out var mt) ? mt : st.D.MinutosToken;
Console.WriteLine($"Correo saliente: {correo}");

// One request at a time touches the state.
var unoAUno = new SemaphoreSlim(1);
app.Use(async (c, next) =>
{
    await next();
    Console.WriteLine($"{c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});
var todo = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
{
    await unoAUno.WaitAsync();
    try { return await next(ctx); }
    finally { unoAUno.Release(); }
});
// The app's API: a valid, unexpired bearer token on every call, otherwise 401.
var api = todo.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
{
    var s = SesionDe(ctx.HttpContext);
    if (s == null)
        return Results.Unauthorized();
    ctx.HttpContext.Items["cuenta"] = s.Cuenta;
    return await next(ctx);
});

Sesion SesionDe(HttpContext c)
{
    var h = c.Request.Headers.Authorization.ToString();
    var token = h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : "";
    if (!st.Sesiones.TryGetValue(token, out var s))
        return null;
    if (s.Vence > DateTime.Now)
        return s;
    st.Sesiones.Remove(token);
    return null;
}
Cuenta Yo(HttpContext c) => (Cuenta)c.Items["cuenta"];
CultureInfo Cultura(HttpContext c) => CultureInfo.GetCultureInfo(c.Request.Headers.AcceptLanguage.ToString().StartsWith("en") ? "en-US" : "es-MX");
IResult Ok(object r, int paginas = 0) => Results.Json(new { Error = false, ErrorDescription = (string)null, ErrorDescriptionEn = (string)null, Result = r, TotalPages = paginas });
// Without Result, the app keeps its default (0, false, null); lists get [] because callers iterate them.
IResult Err(string es, string en, bool lista = false) => Results.Json(lista
    ? new { Error = true, ErrorDescription = es, ErrorDescriptionEn = en, Result = new object[0] }
    : (object)new { Error = true, ErrorDescription = es, ErrorDescriptionEn = en });
double? Numero(string s) => double.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;
string Aleatorio(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
async Task<T> Cuerpo<T>(HttpRequest r) { try { return await r.ReadFromJsonAsync<T>(Json.Lectura); } catch (JsonException) { return default; } }

// The stops of route r from station ini to station fin, or null when they are not on it in that order.
(int i, int j)? Tramo(Ruta r, long ini, long fin)
{
    int i = r.Paradas.FindIndex(p => p.IdEstacion == ini), j = r.Paradas.FindIndex(p => p.IdEstacion == fin);
    return i >= 0 && j > i ? (i, j) : null;
}
double KmTramo(Ruta r, int i, int j)
{
    double km = 0;
    for (var k = i; k < j; k++)
    {
        EstacionDato a = st.Estacion(r.Paradas[k].IdEstacion), b = st.Estacion(r.Paradas[k + 1].IdEstacion);
        km += Estado.Km(a.Latitud, a.Longitud, b.Latitud, b.Longitud);
    }
    return Math.Round(km, 2);
}
bool EnZona(double lat, double lng, bool origen) =>
    st.D.Zonas.Any(z => (origen ? z.Origen : z.Destino) && z.Anillos.Any(a => Estado.Dentro(a, lat, lng)));
object MetodoDto(Metodo m) => m == null ? null : new
{
    IdMetodoPago = m.Id, m.IdTipo, IsPaypal = m.IdTipo == Estado.TipoPaypal,
    CardNumber = m.IdTipo == Estado.TipoTarjeta ? "**** **** **** " + m.Ultimos : null,
    ExpireText = m.Vence, CardType = m.Marca, m.Principal, TextoPrincipal = m.Principal ? "Principal" : "", Texto = m.Texto
};
string Estatus(Reserva r) => r.Cancelado ? "Cancelado" : r.Terminado ? "Finalizado" : "Reservado";
string FotoUri(HttpContext c, Cuenta u) => u.FotoId == null ? null : $"{c.Request.Scheme}://{c.Request.Host}/api/fotos/{u.FotoId}";

// ---- Accounts: token, sign up, password, profile, log out ----
todo.MapPost("/token", async (HttpRequest r) =>
{
    if (!r.HasFormContentType)
        return Results.Json(new { error = "invalid_request" }, statusCode: 400);
    var f = await r.ReadFormAsync();
    if (f["grant_type"] != "password")
        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    var u = st.Cuentas.FirstOrDefault(x => string.Equals(x.Correo, f["username"].ToString().Trim(), StringComparison.OrdinalIgnoreCase));
    if (u == null || u.Hash != Estado.HashDe(f["password"]))
        return Results.Json(new { error = "invalid_grant", error_description = "El usuario o la contraseña son incorrectos." }, statusCode: 400);
    // Logging in with the mailed password proves the address, so the first login confirms the account.
    u.Confirmado = true;
    var token = Aleatorio(32);
    var vence = DateTime.Now.AddMinutes(minutosToken);
    st.Sesiones[token] = new Sesion { Cuenta = u, Vence = vence };
    return Results.Json(new Dictionary<string, object>
    {
        ["access_token"] = token, ["AccessToken"] = token, ["token_type"] = "bearer", ["expires_in"] = (long)(minutosToken * 60),
        ["userName"] = u.Correo, [".issued"] = DateTime.Now, [".expires"] = vence, ["Expires"] = vence, ["TipoPersona"] = 1, ["IdEmpresa"] = 0
    });
});

todo.MapPost("/api/SingnUpApi", async (HttpRequest r) =>
{
    var p = await Cuerpo<PerfilEntrada>(r);
    var mail = p?.Correo?.Trim();
    if (string.IsNullOrEmpty(mail) || !mail.Contains('@'))
        return Err("El correo no es válido.", "The e-mail is not valid.");
    if (st.Cuentas.Any(x => string.Equals(x.Correo, mail, StringComparison.OrdinalIgnoreCase)))
        return Err("Ya existe una cuenta con ese correo.", "An account with that e-mail already exists.");
    var password = Estado.NuevaPassword();
    var u = new Cuenta
    {
        Id = st.NuevoId(), Correo = mail, Hash = Estado.HashDe(password), Nombres = p.Nombres, ApellidoPaterno = p.ApellidoPaterno,
        ApellidoMaterno = p.ApellidoMaterno, FechaNacimiento = p.FechaNacimiento, TelefonoMovil = p.TelefonoMovil, Direccion = p.Direccion,
        Foto = p.Foto?.Length > 0 ? p.Foto : null, FotoId = p.Foto?.Length > 0 ? Aleatorio(8) : null
    };
    st.Cuentas.Add(u);
    st.Correo(mail, "Confirma tu registro en BraleDex",
        $"Hola {p.Nombres}:\nTu cuenta fue creada. Para confirmarla, inicia sesión en la aplicación con tu correo y esta contraseña:\n\n    {password}\n\nDespués puedes cambiarla en el menú \"Cambiar contraseña\".");
    return Ok(u.Id);
});

todo.MapPost("/api/RecoverPasswordApi", (string correo) =>
{
    var u = st.Cuentas.FirstOrDefault(x => string.Equals(x.Correo, correo?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (u == null)
        return Err("No existe una cuenta con ese correo.", "There is no account with that e-mail.");
    var password = Estado.NuevaPassword();
    u.Hash = Estado.HashDe(password);
    st.Correo(u.Correo, "Tu nueva contraseña de BraleDex", $"Hola {u.Nombres}:\nTu nueva contraseña es:\n\n    {password}\n\nInicia sesión con ella; después puedes cambiarla en el menú \"Cambiar contraseña\".");
    return Ok(true);
});

api.MapPost("/ChangePasswordApi", (HttpContext c, string password) =>
{
    if (string.IsNullOrEmpty(password))
        return Err("Debe ingresar la contraseña.", "You must enter the password.");
    Yo(c).Hash = Estado.HashDe(password);
    return Ok(true);
});

api.MapPost("/LogOutApi", (HttpContext c) =>
{
    st.Sesiones.Remove(c.Request.Headers.Authorization.ToString().Substring(7).Trim());
    return Ok(true);
});

api.MapGet("/ProfileApi", (HttpContext c) =>
{
    var u = Yo(c);
    return Ok(new
    {
        u.Nombres, u.ApellidoPaterno, u.ApellidoMaterno, u.FechaNacimiento, u.Correo, u.TelefonoMovil, u.Direccion, FotoUri = FotoUri(c, u),
        NombreCompleto = string.Join(" ", new[] { u.Nombres, u.ApellidoPaterno, u.ApellidoMaterno }.Where(x => !string.IsNullOrWhiteSpace(x)))
    });
});

api.MapPost("/ProfileApi", async (HttpContext c) =>
{
    var p = await Cuerpo<PerfilEntrada>(c.Request);
    if (string.IsNullOrWhiteSpace(p?.Nombres))
        return Err("El nombre es obligatorio.", "The name is necessary.");
    var u = Yo(c);
    (u.Nombres, u.ApellidoPaterno, u.ApellidoMaterno, u.FechaNacimiento, u.TelefonoMovil, u.Direccion) =
        (p.Nombres, p.ApellidoPaterno, p.ApellidoMaterno, p.FechaNacimiento, p.TelefonoMovil, p.Direccion);
    if (p.Foto?.Length > 0)
        (u.Foto, u.FotoId) = (p.Foto, Aleatorio(8));
    return Ok(u.Id);
});

// The stored photo, at the URL given as FotoUri (image loaders send no token).
todo.MapGet("/api/fotos/{id}", (string id) =>
{
    var u = st.Cuentas.FirstOrDefault(x => x.FotoId == id);
    return u == null ? Results.NotFound() : Results.File(u.Foto, u.Foto[0] == 0x89 ? "image/png" : "image/jpeg");
});

// ---- Routes, stations, schedules, seats ----
api.MapGet("/ZonaCoberturaApi", () => Ok(st.D.Zonas.Select(z => new
{
    z.Id, z.Nombre, z.Origen, z.Destino,
    Coordinates = z.Anillos.Select(a => a.Select(p => new { Latitude = p[0], Longitude = p[1] }))
})));

api.MapPost("/RutaBusquedaApi", async (HttpContext c) =>
{
    var b = await Cuerpo<BusquedaEntrada>(c.Request);
    if (b?.Origen == null || b.Destino == null)
        return Err("Debe indicar el origen y el destino.", "You must give the origin and the destination.", true);
    if (!EnZona(b.Origen.Latitud, b.Origen.Longitud, true))
        return Err("El origen está fuera de la zona de cobertura.", "The origin is outside the coverage zone.", true);
    if (!EnZona(b.Destino.Latitud, b.Destino.Longitud, false))
        return Err("El destino está fuera de la zona de cobertura.", "The destination is outside the coverage zone.", true);
    var rutas = new List<object>();
    foreach (var r in st.D.Rutas)
    {
        // The boarding and alighting stops (in route order) nearest to the two points, both within the radius.
        var est = r.Paradas.Select(p => st.Estacion(p.IdEstacion)).ToList();
        var dO = est.Select(e => Estado.Km(b.Origen.Latitud, b.Origen.Longitud, e.Latitud, e.Longitud)).ToList();
        var dD = est.Select(e => Estado.Km(b.Destino.Latitud, b.Destino.Longitud, e.Latitud, e.Longitud)).ToList();
        (int i, int j)? mejor = null;
        for (var i = 0; i < est.Count; i++)
            for (var j = i + 1; j < est.Count; j++)
                if (dO[i] <= st.D.RadioBusquedaKm && dD[j] <= st.D.RadioBusquedaKm && (mejor == null || dO[i] + dD[j] < dO[mejor.Value.i] + dD[mejor.Value.j]))
                    mejor = (i, j);
        if (mejor is not var (a, z))
            continue;
        object Punto(EstacionDato e) => new { IdRutaPunto = e.Id, e.Nombre, e.Direccion, e.Latitud, e.Longitud };
        rutas.Add(new
        {
            IdRuta = r.Id, r.Nombre, Origen = Punto(est[a]), Destino = Punto(est[z]), Paradas = est.Skip(a).Take(z - a + 1).Select(Punto),
            r.Path, TiempoMinutos = r.Paradas[z].Minutos - r.Paradas[a].Minutos, Precio = st.TarifaDe(r).Monto
        });
    }
    return Ok(rutas);
});

api.MapGet("/EstacionesApi", (long idRuta) =>
{
    var r = st.D.Rutas.FirstOrDefault(x => x.Id == idRuta);
    if (r == null)
        return Err("La ruta no existe.", "The route does not exist.", true);
    return Ok(r.Paradas.Select((p, i) =>
    {
        var e = st.Estacion(p.IdEstacion);
        return new
        {
            e.Id, e.Nombre, e.Descripcion, e.Direccion, e.Latitud, e.Longitud, IdRuta = r.Id, Orden = i + 1,
            Distancia = KmTramo(r, 0, i), Activo = true, Sube = true, Baja = true, Foto = (string)null
        };
    }));
});

api.MapGet("/HorariosApi", (long idRuta, long idEstacionInicio, long idEstacionDestino) =>
{
    var r = st.D.Rutas.FirstOrDefault(x => x.Id == idRuta);
    var t = r == null ? null : Tramo(r, idEstacionInicio, idEstacionDestino);
    if (t == null)
        return Err("Las estaciones no corresponden a la ruta.", "The stations do not belong to the route.");
    var (i, j) = t.Value;
    EstacionDato a = st.Estacion(idEstacionInicio), b = st.Estacion(idEstacionDestino);
    // Today and the next days; a departure that has already left the boarding station is not offered.
    var dias = Enumerable.Range(0, st.D.DiasHorario).Select(d => DateTime.Today.AddDays(d)).Select(f => new
    {
        Fecha = f,
        Horarios = r.Salidas.Where(s => f + s.Hora + TimeSpan.FromMinutes(r.Paradas[i].Minutos) > DateTime.Now).Select(s =>
        {
            var dia = st.Dia(r, f, s);
            return new
            {
                IdRutaDia = dia.Id, IdEstacionDiaInicio = a.Id, IdEstacionDiaDestino = b.Id, HoraInicio = s.Hora + TimeSpan.FromMinutes(r.Paradas[i].Minutos),
                HoraLlega = s.Hora + TimeSpan.FromMinutes(r.Paradas[j].Minutos), AsientosDisponibles = st.Disponibles(dia)
            };
        }).ToList()
    });
    return Ok(new { NombreEstacionInicio = a.Nombre, DireccionInicio = a.Direccion, NombreEstacionDestino = b.Nombre, DireccionDestino = b.Direccion, InfoHorarios = dias.ToList() });
});

api.MapGet("/AsientosApi", (HttpContext c, long idRutaDia, long idRutaPuntoDiaInicio, long idRutaPuntoDiaDestino) =>
{
    var dia = st.Dias.Values.FirstOrDefault(x => x.Id == idRutaDia);
    var t = dia == null ? null : Tramo(dia.Ruta, idRutaPuntoDiaInicio, idRutaPuntoDiaDestino);
    if (t == null)
        return Err("El horario no existe.", "The departure does not exist.");
    var (i, j) = t.Value;
    EstacionDato a = st.Estacion(idRutaPuntoDiaInicio), b = st.Estacion(idRutaPuntoDiaDestino);
    var u = Yo(c);
    var tarifa = st.TarifaDe(dia.Ruta);
    return Ok(new
    {
        NombreEstacionInicio = a.Nombre, DireccionInicio = a.Direccion, NombreEstacionDestino = b.Nombre, DireccionDestino = b.Direccion, dia.Fecha,
        HoraInicio = dia.Salida.Hora + TimeSpan.FromMinutes(dia.Ruta.Paradas[i].Minutos), HoraLlegada = dia.Salida.Hora + TimeSpan.FromMinutes(dia.Ruta.Paradas[j].Minutos),
        AsientosDisponibles = st.Disponibles(dia), IdTarifa = tarifa.Id, MontoTarifa = tarifa.Monto,
        // The app reads Metodo without a null check: an account with no method gets an empty one.
        Metodo = MetodoDto(u.Metodos.FirstOrDefault(m => m.Principal) ?? u.Metodos.FirstOrDefault()) ?? new { IdMetodoPago = (long?)null },
        NecesidadesEspeciales = st.D.NecesidadesEspeciales.Select(n => new { n.IdCaracteristica, n.Nombre, n.Descripcion, n.Orden, n.Precio, Caracteristicas = new object[0] })
    });
});

// ---- Trips: book, list, detail, cancel, rate ----
api.MapPost("/ViajeApi", async (HttpContext c) =>
{
    var e = await Cuerpo<ReservaEntrada>(c.Request);
    var u = Yo(c);
    var dia = st.Dias.Values.FirstOrDefault(x => x.Id == e?.IdRutaDia);
    var t = dia == null ? null : Tramo(dia.Ruta, e.IdRutaDiaPuntoInicio, e.IdRutaDiaPuntoFin);
    if (t == null)
        return Err("El horario no existe.", "The departure does not exist.");
    var salida = dia.Fecha + dia.Salida.Hora + TimeSpan.FromMinutes(dia.Ruta.Paradas[t.Value.i].Minutos);
    if (salida <= DateTime.Now)
        return Err("El horario seleccionado ya salió.", "The selected departure has already left.");
    if (e.Asientos < 1)
        return Err("Debe reservar al menos un asiento.", "You must book at least one seat.");
    if (e.Asientos > st.Disponibles(dia))
        return Err("No hay suficientes asientos disponibles.", "There are not enough seats available.");
    var m = u.Metodos.FirstOrDefault(x => x.Id == e.IdFormaPago);
    if (m == null)
        return Err("Seleccione un método de pago válido.", "Select a valid payment method.");
    var tarifa = st.TarifaDe(dia.Ruta);
    if (e.IdTarifa != tarifa.Id || Math.Round(e.Monto, 2) != e.Asientos * tarifa.Monto)
        return Err("El monto no corresponde a la tarifa vigente.", "The amount does not match the current fare.");
    var necesidades = st.D.NecesidadesEspeciales.Where(n => e.NecesidadesEspeciales?.Contains(n.IdCaracteristica) == true).ToList();
    if (necesidades.Count != (e.NecesidadesEspeciales?.Distinct().Count() ?? 0))
        return Err("Necesidad especial no válida.", "Invalid special need.");
    // The app compares this exact text to ask PayPal for a new consent.
    if (m.IdTipo == Estado.TipoPaypal && m.ConsentimientoVence <= DateTime.Now)
        return Err("ReingresarCredenciales", "ReingresarCredenciales");
    if (!Procesador.Aprueba)
        return Err("El cargo fue rechazado.", "The charge was declined.");
    var v = new Reserva
    {
        Id = st.NuevoId(), IdCuenta = u.Id, Dia = dia, IdInicio = e.IdRutaDiaPuntoInicio, IdFin = e.IdRutaDiaPuntoFin, Asientos = e.Asientos,
        MontoTarifa = tarifa.Monto, Monto = e.Asientos * tarifa.Monto + necesidades.Sum(n => n.Precio), IdMetodo = m.Id, MetodoTexto = m.Texto,
        Comentarios = e.Comentarios, Necesidades = string.Join(", ", necesidades.Select(n => n.Nombre)), Salida = salida,
        Llegada = dia.Fecha + dia.Salida.Hora + TimeSpan.FromMinutes(dia.Ruta.Paradas[t.Value.j].Minutos)
    };
    st.Reservas.Add(v);
    // The processor approved the charge to the chosen method; it is recorded.
    st.Cargos.Add(new Cargo { IdMetodo = m.Id, IdReserva = v.Id, Monto = v.Monto, Fecha = DateTime.Now });
    return Ok(v.Id);
});

api.MapGet("/ViajeApi", (HttpContext c) =>
{
    var cultura = Cultura(c);
    object Punto(long id, DateTime hora) => new { st.Estacion(id).Nombre, st.Estacion(id).Direccion, Hora = hora.TimeOfDay, HoraString = hora.ToString("hh:mm tt", cultura) };
    return Ok(st.Reservas.Where(r => r.IdCuenta == Yo(c).Id).Select(r => new
    {
        IdRutaCliente = r.Id, Terminado = r.Terminado || r.Cancelado, Estatus = Estatus(r), r.Dia.Fecha, FechaString = r.Salida.ToString("D", cultura),
        Costo = r.Monto, Origen = Punto(r.IdInicio, r.Salida), Destino = Punto(r.IdFin, r.Llegada)
    }));
});

api.MapGet("/RutaClienteApi", (HttpContext c, long id) =>
{
    var r = st.Reservas.FirstOrDefault(x => x.Id == id && x.IdCuenta == Yo(c).Id);
    if (r == null)
        return Err("El viaje no existe.", "The trip does not exist.");
    EstacionDato a = st.Estacion(r.IdInicio), b = st.Estacion(r.IdFin);
    var t = Tramo(r.Dia.Ruta, r.IdInicio, r.IdFin).Value;
    return Ok(new
    {
        Id = r.Id, IdCliente = r.IdCuenta, EstacionInicio = a.Nombre, EstacionFin = b.Nombre, r.Dia.Fecha, HoraInicio = r.Salida.TimeOfDay, HoraFin = r.Llegada.TimeOfDay,
        r.Asientos, MontoTotal = r.Monto, r.MontoTarifa, MontoFinal = (decimal?)null, MetodoPago = r.MetodoTexto, DistanciaRecorrida = KmTramo(r.Dia.Ruta, t.i, t.j),
        Estatus = Estatus(r), Cancelable = !r.Cancelado && !r.Terminado, LatitudInicio = a.Latitud, LongitudInicio = a.Longitud, LatitudFin = b.Latitud,
        LongitudFin = b.Longitud, DireccionInicio = a.Direccion, DireccionFin = b.Direccion, r.Comentarios, TagVehiculo = r.Dia.Ruta.Unidad,
        NecesidadesEspeciales = r.Necesidades, Conductor = r.Dia.Ruta.Conductor, FotoConductor = (string)null
    });
});

api.MapDelete("/RutaClienteApi", (HttpContext c, long idRutaCliente) =>
{
    var r = st.Reservas.FirstOrDefault(x => x.Id == idRutaCliente && x.IdCuenta == Yo(c).Id);
    if (r == null)
        return Err("El viaje no existe.", "The trip does not exist.");
    if (r.Cancelado || r.Terminado)
        return Err("El viaje ya no se puede cancelar.", "The trip can no longer be cancelled.");
    // Cancelling frees the seats and refunds the charge.
    r.Cancelado = true;
    st.Cargos.Add(new Cargo { IdMetodo = r.IdMetodo, IdReserva = r.Id, Monto = -r.Monto, Fecha = DateTime.Now });
    return Ok(r.Id);
});

api.MapGet("/CalificacionClienteApi", (HttpContext c) =>
{
    var r = st.Reservas.Where(x => x.IdCuenta == Yo(c).Id && x.Terminado && x.Calificacion == null).OrderBy(x => x.Salida).FirstOrDefault();
    if (r == null)
        return Ok(null);
    EstacionDato a = st.Estacion(r.IdInicio), b = st.Estacion(r.IdFin);
    return Ok(new
    {
        IdRutaCliente = r.Id, NombreOrigen = a.Nombre, DireccionOrigen = a.Direccion, NombreDestino = b.Nombre, DireccionDestino = b.Direccion,
        FechaInicio = r.Salida, FechaFin = r.Llegada
    });
});

api.MapPost("/CalificacionClienteApi", (HttpContext c, long idRutaCliente, int calificacion, string comentarios) =>
{
    var r = st.Reservas.FirstOrDefault(x => x.Id == idRutaCliente && x.IdCuenta == Yo(c).Id);
    if (r == null || !r.Terminado || r.Calificacion != null)
        return Err("El viaje no está pendiente de calificar.", "The trip is not waiting for a rating.");
    if (calificacion < 0 || calificacion > 10)
        return Err("La calificación debe estar entre 0 y 10.", "The rating must be between 0 and 10.");
    (r.Calificacion, r.ComentarioCalificacion) = (calificacion, comentarios);
    return Ok(r.Id);
});

// ---- Payment methods ----
api.MapGet("/MetodosPagoApi", (HttpContext c) => Ok(Yo(c).Metodos.Select(MetodoDto)));

api.MapPost("/MetodosPagoApi", (HttpContext c, string code) =>
{
    var u = Yo(c);
    if (string.IsNullOrWhiteSpace(code))
        return Err("No se recibió la autorización de PayPal.", "The PayPal authorization was not received.");
    if (u.Metodos.Any(m => m.IdTipo == Estado.TipoPaypal))
        return Err("Solo puedes tener una cuenta PayPal.", "You can only have one PayPal account.");
    var nuevo = new Metodo { Id = st.NuevoId(), IdTipo = Estado.TipoPaypal, CodigoPaypal = code, ConsentimientoVence = DateTime.Now.AddDays(st.D.DiasConsentimientoPaypal), Principal = u.Metodos.Count == 0 };
    u.Metodos.Add(nuevo);
    return Ok(nuevo.Id);
});

api.MapDelete("/MetodosPagoApi", (HttpContext c, long idMetodoPago) =>
{
    var u = Yo(c);
    var m = u.Metodos.FirstOrDefault(x => x.Id == idMetodoPago);
    if (m == null)
        return Err("El método de pago no existe.", "The payment method does not exist.");
    u.Metodos.Remove(m);
    if (m.Principal && u.Metodos.Count > 0)
        u.Metodos[0].Principal = true;
    return Ok(true);
});

api.MapPut("/MetodosPagoApi", (HttpContext c, long idMetodoPago, bool principal) =>
{
    var u = Yo(c);
    var m = u.Metodos.FirstOrDefault(x => x.Id == idMetodoPago);
    if (m == null)
        return Err("El método de pago no existe.", "The payment method does not exist.");
    if (principal)
        u.Metodos.ForEach(x => x.Principal = false);
    m.Principal = principal;
    return Ok(true);
});

api.MapPost("/PaypalApi", (HttpContext c, long idMetodoPago, string code) =>
{
    var m = Yo(c).Metodos.FirstOrDefault(x => x.Id == idMetodoPago && x.IdTipo == Estado.TipoPaypal);
    if (m == null || string.IsNullOrWhiteSpace(code))
        return Err("No se pudo actualizar la cuenta PayPal.", "The PayPal account could not be updated.");
    (m.CodigoPaypal, m.ConsentimientoVence) = (code, DateTime.Now.AddDays(st.D.DiasConsentimientoPaypal));
    return Ok(m.Id);
});

api.MapPost("/TarjetaApi", async (HttpContext c) =>
{
    var e = await Cuerpo<TarjetaEntrada>(c.Request);
    var u = Yo(c);
    // A tokenized card's number and security code never reach this server.
    if (e?.CardNumber != null || e?.Csc != null)
        return Err("Los datos de la tarjeta solo viajan al tokenizador.", "Card data only goes to the tokenizer.");
    if (e?.Token == null || !st.TokensOpenpay.TryGetValue(e.Token, out var tk) || tk.Usado)
        return Err("El token de la tarjeta no es válido.", "The card token is not valid.");
    if (u.Metodos.Count(m => m.IdTipo == Estado.TipoTarjeta) >= 3)
        return Err("Solo puedes registrar tres tarjetas.", "You can only register three cards.");
    st.TokensOpenpay[e.Token] = (tk.Numero, tk.Marca, tk.Vence, true);
    var nuevo = new Metodo { Id = st.NuevoId(), IdTipo = Estado.TipoTarjeta, Ultimos = tk.Numero[^4..], Marca = tk.Marca, Vence = tk.Vence, Token = e.Token, Principal = u.Metodos.Count == 0 };
    u.Metodos.Add(nuevo);
    return Ok(nuevo.Id);
});

// Openpay's card tokenization: Basic auth with the public key; errors come back with a description.
todo.MapPost("/openpay/v1/{merchantId}/tokens", async (HttpRequest r, string merchantId) =>
{
    var h = r.Headers.Authorization.ToString();
    string clave = null;
    // Only the user part of the Basic credentials is checked, and only for being non-empty;
    // merchantId is never compared with it. Openpay rejects a key that does not belong to the
    // merchant in the path, with error 1002 and HTTP 401.
    try { clave = h.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6))).Split(':')[0] : null; } catch (FormatException) { }
    if (string.IsNullOrEmpty(clave))
        return Results.Json(new { category = "request", description = "The api key or merchant id are invalid", http_code = 401, error_code = 1002 }, statusCode: 401);
    var t = await Cuerpo<TarjetaOpenpay>(r);
    // Rejections leave with HTTP status 200, and only the body carries http_code 422. Openpay
    // sends the error's code as the HTTP status of the response.
    IResult Rechazo(string texto, int codigo) => Results.Json(new { category = "request", description = texto, http_code = 422, error_code = codigo, request_id = Aleatorio(8) });
    var numero = t?.card_number?.Replace(" ", "");
    if (!Estado.Luhn(numero))
        return Rechazo("El número de tarjeta no es válido.", 3001);
    if (!int.TryParse(t.expiration_month, out var mes) || !int.TryParse(t.expiration_year, out var anio) || mes < 1 || mes > 12
        || new DateTime(2000 + anio, mes, 1).AddMonths(1) <= DateTime.Today)
        return Rechazo("La tarjeta está vencida o su fecha no es válida.", 3002);
    if (t.cvv2 == null || t.cvv2.Length < 3 || t.cvv2.Length > 4 || !t.cvv2.All(char.IsDigit))
        return Rechazo("El código de seguridad no es válido.", 2006);
    var id = "k" + Aleatorio(10);
    st.TokensOpenpay[id] = (numero, Estado.Marca(numero), $"{mes:00}/{anio:00}", false);
    return Results.Json(new
    {
        id, creation_date = DateTime.Now,
        card = new { card_number = numero[..6] + new string('X', numero.Length - 10) + numero[^4..], t.holder_name, t.expiration_year, t.expiration_month, brand = Estado.Marca(numero).ToLowerInvariant() }
    });
});

// ---- Notifications ----
api.MapGet("/NotificacionesApi", (HttpContext c, int? page, int? pageSize, long? idNotificacion) =>
{
    var cultura = Cultura(c);
    var mias = st.Avisos.Where(a => a.IdCuenta == null || a.IdCuenta == Yo(c).Id).OrderByDescending(a => a.Fecha).ToList();
    object Dto(Aviso a) => new { a.Id, a.Titulo, a.Descripcion, a.Fecha, FechaString = a.Fecha.ToString("g", cultura), a.Imagen };
    if (idNotificacion != null)
    {
        var a = mias.FirstOrDefault(x => x.Id == idNotificacion);
        return a == null ? Err("La notificación no existe.", "The notification does not exist.") : Ok(Dto(a));
    }
    int tam = pageSize > 0 ? pageSize.Value : 10, pagina = Math.Max(page ?? 0, 0);
    return Ok(mias.Skip(pagina * tam).Take(tam).Select(Dto).ToList(), (mias.Count + tam - 1) / tam);
});

// Stands in for the operators: adds a notification for one user.
todo.MapPost("/stub/notificacion", (string correo, string titulo, string descripcion, string imagen) =>
{
    var u = st.Cuentas.FirstOrDefault(x => string.Equals(x.Correo, correo, StringComparison.OrdinalIgnoreCase));
    if (u == null)
        return Results.NotFound(new { error = "cuenta desconocida" });
    var a = new Aviso { Id = st.NuevoId(), IdCuenta = u.Id, Titulo = titulo, Descripcion = descripcion, Imagen = imagen, Fecha = DateTime.Now };
    st.Avisos.Add(a);
    return Results.Json(new { a.Id });
});

// Stands in for the operators: marks a user's PayPal consent as expired.
todo.MapPost("/stub/paypal/expirar", (string correo) =>
{
    var m = st.Cuentas.FirstOrDefault(x => string.Equals(x.Correo, correo, StringComparison.OrdinalIgnoreCase))?.Metodos.FirstOrDefault(x => x.IdTipo == Estado.TipoPaypal);
    if (m == null)
        return Results.NotFound(new { error = "sin cuenta PayPal" });
    m.ConsentimientoVence = DateTime.Now;
    return Results.Json(new { IdMetodoPago = m.Id });
});

// Stands in for time passing: the account's booked trips have left, so they count as finished.
todo.MapPost("/stub/viajes/salieron", (string correo) =>
{
    var viajes = st.Reservas.Where(r => !r.Cancelado && string.Equals(st.Cuentas.FirstOrDefault(x => x.Id == r.IdCuenta)?.Correo, correo, StringComparison.OrdinalIgnoreCase)).ToList();
    viajes.ForEach(r => r.Salio = true);
    return Results.Json(new { Viajes = viajes.Count });
});

// ---- Corporate services: those of the company whose mail domain the account's address has ----
IEnumerable<Servicio> DeSuEmpresa(HttpContext c) => st.D.Servicios.Where(s => Yo(c).Correo.EndsWith("@" + s.Dominio, StringComparison.OrdinalIgnoreCase));
api.MapGet("/ServicioCorporativoApi", (HttpContext c, long? id) =>
{
    var cultura = Cultura(c);
    if (id == null)
        return Ok(DeSuEmpresa(c).Select(s => new
        {
            s.Id, s.Nombre, s.FechaInicio, s.FechaFin, InicioString = s.FechaInicio.ToString("g", cultura), FinString = s.FechaFin.ToString("g", cultura), s.Monto
        }));
    var servicio = DeSuEmpresa(c).FirstOrDefault(s => s.Id == id);
    return servicio == null ? Err("El servicio no existe.", "The service does not exist.", true) : Ok(servicio.Transportes);
});

api.MapPost("/ServicioCorporativoApi", (HttpContext c, long idTransporte, long idServicio, string latitud, string longitud, string direccion) =>
{
    var s = DeSuEmpresa(c).FirstOrDefault(x => x.Id == idServicio);
    var t = s?.Transportes.FirstOrDefault(x => x.IdTransporte == idTransporte);
    if (t == null)
        return Err("El vehículo no pertenece al servicio.", "The vehicle does not belong to the service.");
    if (DateTime.Now < s.FechaInicio || DateTime.Now > s.FechaFin)
        return Err("El servicio no está en curso.", "The service is not running.");
    double? lat = Numero(latitud), lng = Numero(longitud);
    if (lat == null || lng == null || string.IsNullOrWhiteSpace(direccion))
        return Err("El destino no es válido.", "The destination is not valid.");
    (t.DestinoLatitud, t.DestinoLongitud, t.DestinoDireccion) = (lat.Value, lng.Value, direccion);
    return Ok(true);
});

// ---- Visitor registration (QR reader) and access code ----
api.MapGet("/RegistroVisitantesApi", (long id, int tipo) =>
{
    object Item(Catalogo x) => new { x.Id, x.Nombre, x.NombreEn };
    var sedes = st.D.Eventos.SelectMany(e => e.Sedes);
    IEnumerable<Catalogo> lista = tipo switch
    {
        1 => st.D.Eventos,
        2 => st.D.Eventos.FirstOrDefault(e => e.Id == id)?.Sedes,
        3 => sedes.FirstOrDefault(s => s.Id == id)?.Sesiones,
        _ => null
    };
    return lista == null ? Err("El catálogo solicitado no existe.", "The requested catalogue does not exist.", true) : Ok(lista.Select(Item));
});

api.MapPost("/RegistroVisitantesApi", (string codigo, long idSede, long idSesion, long idEstacion) =>
{
    var evento = st.D.Eventos.FirstOrDefault(e => e.Sedes.Any(s => s.Id == idSede));
    if (evento == null)
        return Err("La sede no existe.", "The venue does not exist.");
    var sede = evento.Sedes.First(s => s.Id == idSede);
    if (idSesion != 0 && !sede.Sesiones.Any(s => s.Id == idSesion))
        return Err("La sesión no pertenece a la sede.", "The session does not belong to the venue.");
    codigo = codigo?.Trim();
    if (!evento.Codigos.Contains(codigo, StringComparer.OrdinalIgnoreCase))
        return Err("Código no válido.", "Invalid code.");
    var registro = new { Id = st.NuevoId(), Codigo = codigo, IdEvento = evento.Id, IdSede = idSede, IdSesion = idSesion, IdEstacion = idEstacion, Fecha = DateTime.Now };
    st.Registros.Add(registro);
    return Ok(registro);
});

api.MapGet("/AccesoApi", () => Ok(new { Hash = Aleatorio(16), FechaExpira = DateTime.Now.AddMinutes(2) }));

// ---- Google Places as the PlacesBar asks for it, and a reverse geocoder ----
string Simple(string s) => new string((s ?? "").Normalize(NormalizationForm.FormD).Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();
// None of the three places endpoints reads a key parameter, so every request gets an answer.
// Google Places answers REQUEST_DENIED when the key is missing or invalid.
todo.MapGet("/api/places/autocomplete", (string input) =>
{
    var palabras = Simple(input).Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var lista = st.D.Lugares.Where(l => palabras.All(p => Simple(l.Nombre + " " + l.Direccion).Contains(p)))
        .Select(l => new { description = $"{l.Nombre}, {l.Direccion}", place_id = $"lugar-{l.Id}", reference = $"lugar-{l.Id}" }).ToList();
    return Results.Json(new { predictions = lista, status = lista.Count > 0 ? "OK" : "ZERO_RESULTS" });
});

todo.MapGet("/api/places/details", (string placeid) =>
{
    var l = st.D.Lugares.FirstOrDefault(x => $"lugar-{x.Id}" == placeid);
    return l == null ? Results.Json(new { status = "NOT_FOUND" })
        : Results.Json(new { result = new { place_id = placeid, name = l.Nombre, formatted_address = l.Direccion, geometry = new { location = new { lat = l.Latitud, lng = l.Longitud } } }, status = "OK" });
});

todo.MapGet("/api/places/geocode", (string latlng) =>
{
    // "lat,lng"; with a decimal comma the four parts pair up.
    var p = (latlng ?? "").Split(',');
    double? lat = p.Length == 4 ? Numero(p[0] + "." + p[1]) : p.Length == 2 ? Numero(p[0]) : null;
    double? lng = p.Length == 4 ? Numero(p[2] + "." + p[3]) : p.Length == 2 ? Numero(p[1]) : null;
    if (lat == null || lng == null)
        return Results.Json(new { results = new object[0], status = "INVALID_REQUEST" });
    // The answer is always the single stored place nearest to the point, however far away it is.
    // Google's reverse geocoding can answer with several results, or with ZERO_RESULTS where it
    // has no address for the point.
    var l = st.D.Lugares.OrderBy(x => Estado.Km(lat.Value, lng.Value, x.Latitud, x.Longitud)).First();
    return Results.Json(new { results = new[] { new { formatted_address = $"{l.Nombre}, {l.Direccion}", place_id = $"lugar-{l.Id}" } }, status = "OK" });
});

// ---- The drivers' position reports ----
// Stands in for a driver's phone: reports a vehicle position, shown when its service is reopened.
todo.MapPost("/stub/ubicacion", (long idTransporte, string latitud, string longitud) =>
{
    var t = st.D.Servicios.SelectMany(s => s.Transportes).FirstOrDefault(x => x.IdTransporte == idTransporte);
    double? lat = Numero(latitud), lng = Numero(longitud);
    if (t == null || lat == null || lng == null)
        return Results.NotFound(new { error = "vehículo o posición no válidos" });
    (t.Latitud, t.Longitud) = (lat, lng);
    return Results.Json(new { t.IdTransporte, Latitud = lat, Longitud = lng });
});

app.Run();

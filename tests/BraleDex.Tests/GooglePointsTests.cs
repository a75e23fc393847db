using System;
using System.Linq;
using BraleDex.Entities;
using BraleDex.Helpers;
using Xunit;

namespace BraleDex.Tests
{
    /// <summary>
    /// The route path that RutasMapaPage draws is the server's encoded polyline, decoded here.
    /// </summary>
    public class GooglePointsTests
    {
        [Fact]
        public void DecodificaLaPolilineaDeReferencia()
        {
            var puntos = GooglePoints.Decode("_p~iF~ps|U_ulLnnqC_mqNvxq`@").ToList();

            Assert.Equal(new[] { 38.5, 40.7, 43.252 }, puntos.Select(p => p.Latitude));
            Assert.Equal(new[] { -120.2, -120.95, -126.453 }, puntos.Select(p => p.Longitude));
        }

        [Fact]
        public void CodificarYDecodificarDevuelveLosMismosPuntos()
        {
            var ruta = new[]
            {
                new Coordinate { Latitude = 19.43261, Longitude = -99.13334 },
                new Coordinate { Latitude = 19.42705, Longitude = -99.16765 },
            };

            var puntos = GooglePoints.Decode(GooglePoints.Encode(ruta)).ToList();

            Assert.Equal(ruta.Select(p => p.Latitude), puntos.Select(p => p.Latitude));
            Assert.Equal(ruta.Select(p => p.Longitude), puntos.Select(p => p.Longitude));
        }

        [Fact]
        public void UnaLatitudSinLongitudSeDescartaYUnaRutaVaciaFalla()
        {
            Assert.Empty(GooglePoints.Decode("_p~iF"));
            Assert.Throws<ArgumentNullException>(() => GooglePoints.Decode("").ToList());
        }
    }
}

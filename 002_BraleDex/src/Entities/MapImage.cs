namespace BraleDex.Entities
{
    /// <summary>
    /// Builds a static map image URL centered on a point with a marker there.
    /// </summary>
    public class MapImage
    {
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public int Zoom { get; }
        public int SizeHeight { get; }
        public int SizeWidth { get; }

        /// <summary>
        /// Zoom and size are fixed here and have no setters; the center can still change.
        /// </summary>
        public MapImage(double latitud, double longitud)
        {
            this.Latitud = latitud;
            this.Longitud = longitud;
            this.Zoom = 15;
            this.SizeHeight = 200;
            this.SizeWidth = 600;
        }

        /// <summary>
        /// Rebuilt on each call, so later changes to Latitud or Longitud show up. Width comes
        /// before height, giving "600x200". Coordinates take a decimal point in any culture.
        /// </summary>
        public string GetUri()
        {
            var uri = string
                .Format(System.Globalization.CultureInfo.InvariantCulture, "https://maps.googleapis.com/maps/api/staticmap?center={0},{1}&zoom={2}&size={3}x{4}&maptype=roadmap&markers={5},{6}&language=es&region=MX"
                , Latitud
                , Longitud
                , Zoom
                , SizeWidth
                , SizeHeight
                , Latitud
                , Longitud);

            return uri;
        }
    }
}

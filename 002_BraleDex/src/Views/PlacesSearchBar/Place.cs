namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Details of a place: where it is.
    /// </summary>
    public class Place
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}

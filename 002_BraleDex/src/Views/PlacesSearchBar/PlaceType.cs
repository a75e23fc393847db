namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Kind of place the search is limited to; All asks for every kind.
    /// </summary>
    public enum PlaceType
    {
        All
    }
}

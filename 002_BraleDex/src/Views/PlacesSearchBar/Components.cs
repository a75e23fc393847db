namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Filter sent as the components parameter of the search, for example "country:mx".
    /// </summary>
    public class Components
    {
        public string Value { get; }

        public Components(string value)
        {
            Value = value;
        }
    }
}

namespace BraleDex.Views.PlacesSearchBar
{
    /// <summary>
    /// Language the places service answers in.
    /// </summary>
    public enum GoogleAPILanguage
    {
        Spanish,
        French,
        English
    }
}

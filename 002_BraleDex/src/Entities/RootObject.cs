namespace BraleDex.Entities
{
    /// <summary>
    /// The envelope of every API answer: business errors come with Error set and a message in
    /// each language.
    /// </summary>
    public class RootObject<T>
    {
        public bool Error { get; set; }

        public string ErrorDescription { get; set; }

        public string ErrorDescriptionEn { get; set; }

        public T Result { get; set; }

        public int TotalPages { get; set; }
    }
}

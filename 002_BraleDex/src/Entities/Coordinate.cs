/*
 * A latitude and longitude pair stored as doubles, with no range checks.
 */
namespace BraleDex.Entities
{
    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

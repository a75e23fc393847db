/*
 * Converts between coordinate lists and the encoded polyline text format. Each latitude and
 * longitude is scaled by 100000, rounded to an integer, stored as the difference from the previous
 * point, and written as 5-bit groups offset by 63, with 0x20 marking that more groups follow.
 * Decode reverses this by summing the differences back into running totals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BraleDex.Entities;

namespace BraleDex.Helpers
{
    /// <summary>
    /// https://developers.google.com/maps/documentation/utilities/polylinealgorithm
    /// </summary>
    public static class GooglePoints
    {
        /// <summary>
        /// An iterator: nothing runs, not even the empty-string check, until the result is first
        /// enumerated.
        /// </summary>
        public static IEnumerable<Coordinate> Decode(string encodedPoints)
        {
            if (string.IsNullOrEmpty(encodedPoints))
                throw new ArgumentNullException("encodedPoints");

            char[] polylineChars = encodedPoints.ToCharArray();
            int index = 0;

            int currentLat = 0;
            int currentLng = 0;
            int next5bits;
            int sum;
            int shifter;

            while (index < polylineChars.Length)
            {
                // calculate next latitude
                sum = 0;
                shifter = 0;
                do
                {
                    next5bits = (int)polylineChars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylineChars.Length);

                // Text that ends right after a latitude yields no point for it.
                if (index >= polylineChars.Length)
                    break;

                // Bit 0 holds the sign: sum 2 gives +1, and sum 1 gives ~0 = -1.
                currentLat += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);
                
                //calculate next longitude
                sum = 0;
                shifter = 0;
                do
                {
                    next5bits = (int)polylineChars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylineChars.Length);

                if (index >= polylineChars.Length && next5bits >= 32)
                    break;

                currentLng += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);
                yield return new Coordinate
                {
                    Latitude = Convert.ToDouble(currentLat) / 100000.0,
                    Longitude = Convert.ToDouble(currentLng) / 100000.0
                };
            }
        }

        public static string Encode(IEnumerable<Coordinate> points)
        {    
            var str = new StringBuilder();

            Action<int> encode = v =>
            {
                // Doubling, then inverting negatives, keeps the sign in bit 0, so small values of
                // either sign stay short: 1 becomes 2 and is written as 'A', while -1 becomes 1
                // and is written as '@'.
                var vv = v << 1;
                if (v < 0)
                    vv = ~vv;

                while (vv >= 0x20)
                {
                    str.Append((char)((0x20 | (vv & 0x1f)) + 63));
                    vv >>= 5;
                }

                str.Append((char)(vv + 63));
            };

            int lastLat = 0;
            int lastLng = 0;

            foreach (var point in points)
            {
                // A first point (0.00001, -0.00001) gives differences 1 and -1 from the starting
                // zeros, encoded as "A@".
                var lat = (int)Math.Round(point.Latitude * 1E5);
                var lng = (int)Math.Round(point.Longitude * 1E5);
                encode(lat - lastLat);
                encode(lng - lastLng);

                lastLat = lat;
                lastLng = lng;
            }

            return str.ToString();
        }
    }
}

/*
 * Stores one position fix: longitude, latitude, GPS time and an integer level.
 */
using System;

namespace Entity.NewEntity
{
    public class Location
    {
        public double lng { get; set; }
        public double lat { get; set; }
        public DateTime GpsTime { get; set; }
        public int level { get; set; }
    }
}

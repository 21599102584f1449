/*
 * Holds one latitude and longitude pair, stamped with the local clock time at which the object was
 * created.
 */
using System;

namespace IPress
{
	public class LocationData
	{
		public LocationData(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
			Time = DateTime.Now;
		}

		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		public DateTime Time { get; private set; }
	}
}

/*
 * Plain data holder for a battery's title, voltage, capacity, and its fully charged and depleted
 * voltages.
 */
namespace IPress.Models
{
	public class Battery
	{
		public Battery()
		{
		}

		public string Title { get; set; }

		public double Voltage { get; set; }

		public double Capacity { get; set; }

		public double VoltageFullyCharged { get; set; }

		public double VoltageDepleted { get; set; }
	}
}

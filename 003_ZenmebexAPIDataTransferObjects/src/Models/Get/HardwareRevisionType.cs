namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BatteryTypeDto
    {
		public int? BatteryTypeNumber { get; set; }
		public string BatteryTypeName { get; set; }
		public string BatteryTypeNote { get; set; }
    }
}

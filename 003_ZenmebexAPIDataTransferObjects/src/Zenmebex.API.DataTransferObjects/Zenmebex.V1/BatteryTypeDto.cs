/*
 * Optional battery type number with a note, declared partial so other files can add members.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public partial class BatteryTypeDto
    {
		public int? BatteryTypeNumber { get; set; }
		public string BatteryTypeNote { get; set; }
    }
}

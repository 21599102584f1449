/*
 * Identifies a tool by its serial number and article number.
 */
namespace IPress.Models
{
	public class ToolModel
	{
		public ToolModel()
		{
		}

		public string SerialNumber { get; set; }

		public string ArticleNumber { get; set; }
	}
}

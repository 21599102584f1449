/*
 * Tool category name with a customer article number and a customer article name.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseToolCategoryDto
    {
		public string ToolCategoryName { get; set; }
		public string CustomerArticleNumber { get; set; }
		public string CustomerArticleName { get; set; }
	}
}

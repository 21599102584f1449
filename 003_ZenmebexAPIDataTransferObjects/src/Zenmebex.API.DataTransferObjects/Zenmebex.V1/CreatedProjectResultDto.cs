/*
 * Project id, name, non-nullable creation date and comment, returned as a creation result.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
	public class CreatedProjectResultDto
	{
		public int ProjectId { get; set; }
		public string ProjectName { get; set; }
		public DateTime CreationDate { get; set; }
		public string Comment { get; set; }
	}
}

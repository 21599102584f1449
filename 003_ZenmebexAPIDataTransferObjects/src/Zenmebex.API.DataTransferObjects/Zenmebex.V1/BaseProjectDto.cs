/*
 * Project record with id, name, comment, user name and state. The creation and closing dates are
 * nullable, so either may be unset.
 */
using System;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
	public class BaseProjectDto
    {
		public int ProjectId { get; set; }
		public string ProjectName { get; set; }
		public DateTime? CreationDate { get; set; }
		public DateTime? ClosingDate { get; set; }
		public string Comment { get; set; }
		public string UserName { get; set; }
		public ProjectState ProjectState { get; set; }
    }
}

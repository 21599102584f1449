/*
 * An order number with its ProcessType and the processing info entries recorded under it.
 */
using System.Collections.Generic;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseOrderDto
    {
		public int OrderNumber { get; set; }
		public ProcessType ProcessType { get; set; }
		public ICollection<BaseProcessInfoDto> ProcessingInfos { get; set; }
	}
}

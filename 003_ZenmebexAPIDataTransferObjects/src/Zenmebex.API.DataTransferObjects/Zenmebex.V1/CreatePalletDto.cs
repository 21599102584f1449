/*
 * Request body for a new pallet, listing the serial numbers of its tools.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreatePalletDto
    {
        public CreatePalletDto()
        {
            // Starts empty rather than null, so callers can add serials directly.
            ToolSerialNumberList = new List<string>();
        }

        public List<string> ToolSerialNumberList { get; set; }
    }
}

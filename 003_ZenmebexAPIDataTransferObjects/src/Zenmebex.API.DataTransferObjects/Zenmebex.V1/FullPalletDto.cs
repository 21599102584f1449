/*
 * A pallet with its identifier, its date and info records for the tools it holds.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullPalletDto
    {
        public int PalletId { get; set; }
        public DateTime Date { get; set; }
        public List<ToolInfoDto> Tools { get; set; }
    }
}

/*
 * Summary row for a pallet: its identifier, date and number of tools, without the tool list.
 */
using System;
using System.Net.Http;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class OverviewPalletDto
    {        
        public int PalletID { get; set; }
    
        public DateTime PalletDate { get; set; }
    
        public int ToolCount { get; set; }
    }
}

/*
 * Minimal pallet record: identifier and date.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class PalletDto
    {        
        public int PalletId { get; set; }
    
        public DateTime Date { get; set; }
    }
}

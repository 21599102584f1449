using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdatePalletDto
    {
        /// <summary>
        ///     The updated date of the pallet transport
        /// </summary>
        public DateTime Date { get; set; }
    }
}

/*
 * Oil recipe values plus its identifier and the names of linked tool categories.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullOilRecipeDto : OilRecipeDto
    {
        public int OilRecipeID { get; set; }
        public IEnumerable<string> LinkedToolCategories { get; set; }
    }
}

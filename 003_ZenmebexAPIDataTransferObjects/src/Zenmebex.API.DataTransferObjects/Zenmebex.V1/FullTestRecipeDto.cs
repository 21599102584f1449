/*
 * Test recipe values plus its identifier and the names of linked tool categories.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullTestRecipeDto : TestRecipeDto
    {
        public int TestRecipeID { get; set; }
        public IEnumerable<string> LinkedToolCategories { get; set; }
    }
}

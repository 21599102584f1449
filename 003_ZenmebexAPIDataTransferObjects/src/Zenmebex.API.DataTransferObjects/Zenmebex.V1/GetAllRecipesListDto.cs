/*
 * Response holding a list of full test recipes and a list of full oil recipes.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class GetAllRecipesListDto
    {
        public IEnumerable<FullTestRecipeDto> TestRecipes { get; set; }
        public IEnumerable<FullOilRecipeDto> OilRecipes { get; set; }
    }
}

/*
 * Parameter set summary: its name, note and revision numbers.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ParameterDto
    {
        public ParameterDto()
        {
            // A HashSet default keeps the collection non-null and drops duplicate numbers until a
            // setter replaces it.
            RevisionNumbers = new HashSet<int>();
        }

        public string ParameterName { get; set; }
        public string Note { get; set; }
        public ICollection<int> RevisionNumbers { get; set; }
    }
}

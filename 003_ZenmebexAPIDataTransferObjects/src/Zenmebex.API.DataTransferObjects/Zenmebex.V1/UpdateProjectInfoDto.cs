/*
 * Editable project fields: a name, a comment and a closing date that may be null.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateProjectInfoDto
    {
        public string ProjectName { get; set; }
        public string Comment { get; set; }
        public DateTime? ClosingDate { get; set; }
    }
}

/*
 * Request body for a new project; name and creation date must be present.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateProjectDto
    {
        [Required]
        public string ProjectName { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Nullable so [Required] can reject an omitted date.
        /// </summary>
        [Required]
        public DateTime? CreationDate { get; set; }
    }
}

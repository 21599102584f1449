/*
 * Input to close a project step. Each field is nullable, so [Required] rejects the request when
 * that field is missing.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CloseProjectStepDto
    {
        [Required]
        public DateTime? EndDate { get; set; }

        [Required]
        public int? EndToolCounter { get; set; }

        [Required]
        public DateTime? LastServiceDate { get; set; }
    }
}

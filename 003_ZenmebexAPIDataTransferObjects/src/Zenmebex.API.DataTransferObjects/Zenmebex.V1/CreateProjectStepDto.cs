/*
 * Request body opening a project step; the start date and the tool counter reading at the start
 * are required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateProjectStepDto
    {
        [Required]
        public DateTime? StartDate { get; set; }
        public string UserName { get; set; }
        public string ToolSerialNumber { get; set; }
        [Required]
        public int? StartToolCounter { get; set; }
    }
}

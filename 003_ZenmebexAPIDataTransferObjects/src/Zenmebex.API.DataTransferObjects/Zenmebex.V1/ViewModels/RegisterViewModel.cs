/*
 * Registration input whose rules exist only as data annotations, checked when a caller such as
 * model binding evaluates them.
 */
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.ViewModels
{
    public class RegisterViewModel
    {
        /// <summary>
        /// Only presence is required; no attribute here checks the address format.
        /// </summary>
        [Required] public string Email { get; set; }

        /// <summary>
        /// Required rejects null and, by default, empty or whitespace text; length must be 8 to 100
        /// characters.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 8)]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Required] public string FirstName { get; set; }

        [Required] public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string Phone { get; set; }

        public string Language { get; set; }

        [Required] public string CompanyName { get; set; }

        [Required] public string ClientId { get; set; }

        public bool RegisterNewsletter { get; set; }
    }
}

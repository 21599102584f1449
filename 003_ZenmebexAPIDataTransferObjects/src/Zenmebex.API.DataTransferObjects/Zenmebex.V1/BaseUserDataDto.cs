/*
 * User account data: guid, customer id, user and display names, email, active flag and language,
 * plus lockout state with a failed access count and an optional lockout end time.
 */
using System;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseUserDataDto
    {
		public Guid UserGuid { get; set; }
		public int CustomerID { get; set; }
		public string UserName { get; set; }
		public string DisplayName { get; set; }
		public string Email { get; set; }
		public bool IsActive { get; set; }
		public string Language { get; set; }

		public int AccessFailedCount { get; set; }
		public bool LockoutEnabled { get; set; }
		public DateTime? LockoutEnd { get; set; }
	}
}

/*
 * Customer record: id, name, active flag, postal, phone and fax contact fields, contact person,
 * remark, conditions confirmation, create and edit timestamps, and a service centre flag.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseCustomerDto
    {
		public int CustomerID { get; set; }
		public string Name { get; set; }
		public bool IsActive { get; set; }
		public string Street { get; set; }
		public string ZipCode { get; set; }
		public string City { get; set; }
		public string Phone { get; set; }
		public string Fax { get; set; }

		public string ContactPerson { get; set; }
		public string Remark { get; set; }
		public bool ConditionsConfirmed { get; set; }
		public DateTime CreateDate { get; set; }
		public DateTime LastEdited { get; set; }
		public bool IsServiceCenter { get; set; }
    }
}

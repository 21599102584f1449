/*
 * LinkDto holds an href, a relation and an HTTP method, set only through its constructor.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects
{
	public class LinkDto
	{
		public string Href { get; private set; }
		public string Rel { get; private set; }
		public string Method { get; private set; }
		public LinkDto(string href, string rel, string method)
		{
			Href = href;
			Rel = rel;
			Method = method;
		}
	}

	public abstract class LinkedResourceBaseDto
	{
		/// <summary>
		/// LinkedResourceBaseDto starts with an empty list, so subclasses can add links without a
		/// null check.
		/// </summary>
		public List<LinkDto> Links { get; set; } = new List<LinkDto>();
	}
}

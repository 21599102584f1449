/*
 * Orders dotted version strings by comparing their parts as numbers from left to right, so "1.10"
 * sorts after "1.9".
 */
using System.Collections.Generic;
using System.Linq;

namespace IPress.Helpers
{
	public class VersionStringComparer : IComparer<string>
	{
		public VersionStringComparer()
		{ }
		#region IComparer

		public int Compare(string x, string y)
		{
			if (x == y)
			{
				return 0;
			}

			var versionA = x.Split(new[] { '.' });
			var versionB = y.Split(new[] { '.' });
			// Runs over the longer part list; a part that is missing or not a number counts as 0,
			// so "1.2" and "1.2.0" compare equal.
			for (int i = 0, maxLen = new[] { versionA.Length, versionB.Length }.Max(); i < maxLen; ++i)
			{
				if (!int.TryParse(versionA.ElementAtOrDefault(i), out int partA))
				{
					partA = 0;
				}

				if (!int.TryParse(versionB.ElementAtOrDefault(i), out int partB))
				{
					partB = 0;
				}

				if (partA > partB)
				{
					return 1;
				}

				if (partB > partA)
				{
					return -1;
				}
			}

			return 0;
		}

		#endregion
	}
}

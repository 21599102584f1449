/*
 * Web request outcomes; Ok and Success are both 0, and Failed is 1.
 */
namespace IPress.Models
{
	public enum HttpResult
	{
		Success,
		Ok = Success,
		Failed,
		Unauthorized,
		LoginRequested
	}
}

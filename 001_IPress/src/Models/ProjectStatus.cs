/*
 * Project states; Undefined is 0, the value of an unset field.
 */
namespace IPress.Models
{
	public enum ProjectStatus
	{
		Undefined = 0,
		New,
		Active,
		Paused,
		Closed
	}
}

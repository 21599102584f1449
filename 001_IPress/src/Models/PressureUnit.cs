/*
 * The units a pressure setting can hold: bar or psi.
 */
namespace IPress.Models
{
	public enum PressureUnit
	{
		Bar,
		Psi
	}
}

/*
 * The kind of dialog: an information message or an error.
 */
namespace IPress
{
	public enum DialogType
	{
		Information,
		Error
	}
}

/*
 * Empty class with no properties, so a request bound to it carries no values.
 */
namespace Zenmebex.API.DataTransferObjects
{
    public class CreateParameterDto
    {
    }
}

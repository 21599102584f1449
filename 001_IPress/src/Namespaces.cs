// Namespaces named in usings; nothing from them is used.
namespace IPress.BaseFunction
{
}

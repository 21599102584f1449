/*
 * Checks a permission by name and asks for it asynchronously.
 */
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    public interface IPermissionManager
    {
        bool HasPermission(string permission);
        Task<bool> RequestPermissionAsync(string permission);
    }
}

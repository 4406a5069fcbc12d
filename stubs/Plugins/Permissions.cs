// Stand-in for the Plugin.Permissions package (not served by any registry here).
// A desktop host has no runtime permissions to ask for, so every permission counts as granted.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// The permissions the app asks for.
    /// </summary>
    public enum Permission
    {
        Camera,
        Location,
        Storage
    }

    /// <summary>
    /// The answer to a permission check.
    /// </summary>
    public enum PermissionStatus
    {
        Granted
    }

    /// <summary>
    /// Checks and requests permissions.
    /// </summary>
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    /// <summary>
    /// Entry point of the permissions plug-in.
    /// </summary>
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new PermissionsImplementation();
    }

    /// <summary>
    /// Grants every permission.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                result[p] = PermissionStatus.Granted;
            }
            return Task.FromResult(result);
        }
    }
}

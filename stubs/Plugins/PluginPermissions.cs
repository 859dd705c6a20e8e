// Stand-in for the Plugin.Permissions package (asking the phone's user for runtime permissions), which the
// package registry does not serve. Every permission is granted except those listed in
// PermissionSettings.Denied, which the headless host and the tests may set.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Contacts,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    /// <summary>The stand-in user's answers to permission requests.</summary>
    public static class PermissionSettings
    {
        /// <summary>Permissions the user refuses; all others are granted.</summary>
        public static ISet<Permission> Denied { get; } = new HashSet<Permission>();
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();

        sealed class PermissionsImplementation : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(StatusOf(permission));
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                    results[permission] = StatusOf(permission);
                return Task.FromResult(results);
            }

            static PermissionStatus StatusOf(Permission permission)
            {
                return PermissionSettings.Denied.Contains(permission) ? PermissionStatus.Denied : PermissionStatus.Granted;
            }
        }
    }
}

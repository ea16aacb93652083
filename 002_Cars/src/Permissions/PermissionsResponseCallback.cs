/*
 * Callback that carries a granted flag and an IntPtr for the permissions request instance.
 */
using System;

namespace Permissions
{
    public delegate void PermissionsResponseCallback(bool granted, IntPtr permissionsRequestInstance);
}

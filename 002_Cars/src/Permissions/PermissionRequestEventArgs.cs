/*
 * Carries the AuthorizationStatus of a permission response; the bridge sets it to Authorized or
 * Denied.
 */
using System;

namespace Permissions
{
	[Serializable]
	public sealed class PermissionRequestEventArgs : EventArgs
	{
	    public PermissionRequestEventArgs()
        {
        }

        public AuthorizationStatus AuthorizationStatus { get; set; }
    }
}

using System;

namespace Permissions
{
    [Serializable]
    public enum AuthorizationStatus
    {
        /// <summary>
        /// NotDetermined is 0, so an unset status reads as not known.
        /// </summary>
        NotDetermined, // Not known.
        Denied,        // Denied.  User must change it outside of the app.
        Authorized     // Authorized
    }
}

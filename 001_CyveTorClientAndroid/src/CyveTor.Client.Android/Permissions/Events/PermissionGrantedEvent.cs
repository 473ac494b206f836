/*
 * Immutable message that carries the name of a permission the app has been granted.
 */
namespace CyveTor.Client.Android.Permissions.Events
{
    public class PermissionGrantedEvent
    {
        private readonly string permission;

        public string Permission => permission;

        public PermissionGrantedEvent(string permission)
        {
            this.permission = permission;
        }
    }
}

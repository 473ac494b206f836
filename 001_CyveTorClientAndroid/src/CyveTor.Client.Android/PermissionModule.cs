using Autofac;
using CyveTor.Client.Android.Permissions;

/// <summary>
/// Registers PermissionManager with Autofac as one shared instance per container.
/// </summary>
internal class PermissionModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<PermissionManager>().SingleInstance();
    }
}

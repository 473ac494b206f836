/*
 * An Autofac module that declares no registrations, so loading it adds nothing to the container.
 */
using Autofac;

internal class ServicesModule : Module
{
}

namespace Oblatix.CyveTor.Shared
{
    using System.IO;
    using System.Linq;

    public static class ResourceHelper
    {
        /// <summary>
        /// The text of an embedded resource, found by its full name in the loaded assemblies.
        /// </summary>
        public static string GetStringResource(string name)
        {
            var assembly = System.AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .FirstOrDefault(a => a.GetManifestResourceNames().Contains(name))
                ?? throw new FileNotFoundException("No embedded resource " + name);
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    using System;
    using System.Linq;

    public static class ChangeLogSchemas
    {
        public static readonly ChangeLogSchema Tag = Create("CyveTor/Tags");
        public static readonly ChangeLogSchema PhoneCalls = Create("CyveTor/PhoneCalls");
        public static readonly ChangeLogSchema Locations = Create("CyveTor/Locations");
        public static readonly ChangeLogSchema Application = Create("CyveTor/Applications");
        public static readonly ChangeLogSchema ComputerUsage = Create("CyveTor/ComputerUsage");
        public static readonly ChangeLogSchema Document = Create("CyveTor/Documents");

        private static readonly ChangeLogSchema[] All = { Tag, PhoneCalls, Locations, Application, ComputerUsage, Document };

        /// <summary>
        /// The schema of a type name: one of the known ones, else a schema of that name.
        /// </summary>
        public static ChangeLogSchema FromName(string name) => All.FirstOrDefault(s => s.Type.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? Create(name);

        private static ChangeLogSchema Create(string name) => new ChangeLogSchema(new SchemaType(name));
    }
}

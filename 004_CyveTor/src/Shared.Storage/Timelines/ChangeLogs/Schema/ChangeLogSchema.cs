namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    using System;
    using System.Linq;

    public class SchemaType
    {
        public SchemaType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// The kind of a timeline's change log; two schemas of the same type name are the same schema.
    /// </summary>
    public class ChangeLogSchema : IEquatable<ChangeLogSchema>
    {
        public ChangeLogSchema(SchemaType type)
        {
            Type = type;
        }

        public SchemaType Type { get; }

        public bool Equals(ChangeLogSchema other) => other != null && string.Equals(Type.Name, other.Type.Name, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as ChangeLogSchema);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Type.Name);

        public override string ToString() => Type.Name;
    }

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

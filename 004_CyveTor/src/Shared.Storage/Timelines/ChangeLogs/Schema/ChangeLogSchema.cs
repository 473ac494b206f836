namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    using System;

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
}

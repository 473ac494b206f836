namespace Shared.Storage.Timelines.ChangeLogs
{
    using System;

    /// <summary>
    /// One change of a timeline: the values an entity has from then on.
    /// </summary>
    public class Change
    {
        private Change(RandomSequence changeId, EntityTypes entityType, int entityId, EntityValues newValues)
        {
            ChangeId = changeId;
            EntityType = entityType;
            EntityId = entityId;
            NewValues = newValues;
        }

        public RandomSequence ChangeId { get; }

        public EntityTypes EntityType { get; }

        public int EntityId { get; }

        public EntityValues NewValues { get; }

        public bool IsDeletion => NewValues.GetValueOrDefault(EntityPropertyNames.Deleted, false);

        public static Change CreateNew(RandomSequence changeId, EntityTypes entityType, int entityId, EntityValues values) => new Change(changeId, entityType, entityId, values);

        public Change CreateUpdate(Func<RandomSequence> createChangeId, EntityValues newValues) => new Change(createChangeId(), EntityType, EntityId, newValues);
    }
}

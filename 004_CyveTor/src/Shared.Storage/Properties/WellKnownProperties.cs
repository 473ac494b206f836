namespace Shared.Storage.Properties
{
    public static class WellKnownProperties
    {
        /// <summary>A group whose values the user set himself, beyond what the grouping gave it.</summary>
        public const string Grouper_HasUserProperties = "Grouper_HasUserProperties";
    }
}

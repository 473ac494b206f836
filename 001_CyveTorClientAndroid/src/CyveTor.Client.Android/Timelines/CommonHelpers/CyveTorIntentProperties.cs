namespace CyveTor.Client.Android.Timelines.CommonHelpers
{
    /// <summary>
    /// Names of the extras of the intents the app receives.
    /// </summary>
    public static class CyveTorIntentProperties
    {
        public const string TagCombination = "TagCombination";
        public const string NotesField = "Notes";
    }
}

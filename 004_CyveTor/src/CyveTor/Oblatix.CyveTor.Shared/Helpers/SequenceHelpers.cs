namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class SequenceHelpers
    {
        public static string Left(this string value, int length) => value == null || value.Length <= length ? value : value.Substring(0, length);
    }
}

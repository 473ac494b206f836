using Xunit;

namespace CyveTor.Tests
{
    /// <summary>
    /// Tests that use the Android stand-in's one device run one after another.
    /// </summary>
    [CollectionDefinition(nameof(AndroidDevice), DisableParallelization = true)]
    public class AndroidDevice
    {
    }
}

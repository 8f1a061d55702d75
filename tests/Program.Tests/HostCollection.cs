using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time because they share static state.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class HostCollection
    {
        /// <summary>Tests that set the static iikoFront context or the static logger.</summary>
        public const string Name = "iikoFront";
    }
}

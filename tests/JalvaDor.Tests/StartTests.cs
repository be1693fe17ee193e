using JalvaDor.Contracts;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Core;
using Xunit;

// The tests point the process-wide settings folder (XDG_CONFIG_HOME) at temporary folders: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvaDor.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadPackagesComposesTheProductAssembliesBesideTheCore()
        {
            using (var chassis = new ChassisService { CommandLineArguments = new[] { "/install" } })
            {
                chassis.LoadPackages();

                var composition = chassis.ComponentCompositionService;
                Assert.NotNull(composition);
                Assert.Same(chassis, composition.Resolve<IChassisService>());
                Assert.Same(composition, composition.Resolve<IComponentCompositionService>());
            }
        }
    }
}

/*
 * Tests the Prism and Unity module setup that BootstrapperFixture builds once for this class. The
 * fixture's TestBootstrapper loads the configured test modules, which record their initialization
 * and register platforms, while its LoadModuleCompleted handler reports each module to
 * PlatformViewModel. The tests then take the region manager, container and event aggregator from
 * the global ServiceLocator that the run set up, so each test needs the fixture to have run first.
 */
using System;
using System.Linq;
using System.Threading;
using JSON.GTA.Infrastructure.ViewModels;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Xunit;

namespace JSON.GTA.Modules.Tests
{
    /// <summary>
    /// Runs the bootstrapper once; the tests share its container and locator.
    /// </summary>
    public class BootstrapperFixture
    {
        /// <summary>
        /// xUnit builds this once for ModuleFrameworkTests through IClassFixture and hands the same
        /// instance to every test, so Run fills the container and sets ServiceLocator.Current only
        /// once.
        /// </summary>
        public BootstrapperFixture()
        {
            Bootstrapper = new TestBootstrapper();
            Bootstrapper.Run();
        }

        public TestBootstrapper Bootstrapper { get; private set; }
    }

    /// <summary>
    /// The view under test; KeepAlive false asks Prism to drop it from the region once it is
    /// deactivated.
    /// </summary>
    public class TestMenu : IRegionMemberLifetime
    {
        public string CurrentShop { get; set; }

        public bool KeepAlive
        {
            get { return false; }
        }
    }

    public class ModuleFrameworkTests : IClassFixture<BootstrapperFixture>
    {
        private readonly BootstrapperFixture fixture;

        public ModuleFrameworkTests(BootstrapperFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ModulesOfTheConfigurationAreInitializedInOrderAndTheirPlatformsListed()
        {
            // Initialized is static and never cleared, so this expects exactly these two
            // initializations in the process, in the configuration's order.
            Assert.Equal(new[] { "WishTestModule", "TaoBaoTestModule" }, TestModuleBase.Initialized);
            Assert.Equal(new[] { "WishTestModule", "TaoBaoTestModule" }, fixture.Bootstrapper.Completed);
            // listed in Order (TaoBao 3, Wish 7), not in load order
            Assert.Equal(new[] { "TaoBao", "Wish" }, PlatformViewModel.EnsureInstance().Platforms.Select(p => p.Name));
        }

        [Fact]
        public void NavigationShowsTheViewRegisteredUnderTheName()
        {
            var container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            // The bootstrapper maps no region adapters and creates no shell, so no region exists
            // until one is added by hand; SingleActiveRegion keeps one view active at a time.
            regionManager.Regions.Add(new SingleActiveRegion { Name = "MenuRegion" });
            // Navigation resolves the view as object under the URI's text. The singleton lifetime
            // reuses one TestMenu, and the injected CurrentShop proves the view came from this
            // registration.
            container.RegisterType<object, TestMenu>("42", new ContainerControlledLifetimeManager(), new InjectionProperty("CurrentShop", "shop 42"));

            NavigationResult result = null;
            regionManager.RequestNavigate("MenuRegion", new Uri("42", UriKind.Relative), r => result = r);
            // result is read right away, so the callback must have run inside RequestNavigate.
            Assert.True(result.Result);
            var menu = Assert.IsType<TestMenu>(Assert.Single(regionManager.Regions["MenuRegion"].ActiveViews));
            Assert.Equal("shop 42", menu.CurrentShop);

            // a name nothing is registered under fails, and the shown view stays
            regionManager.RequestNavigate("MenuRegion", new Uri("43", UriKind.Relative), r => result = r);
            Assert.False(result.Result);
            Assert.NotNull(result.Error);
            Assert.Same(menu, Assert.Single(regionManager.Regions["MenuRegion"].ActiveViews));
        }

        [Fact]
        public void PublishedEventReachesItsSubscriber()
        {
            var navigationCompleted = ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<NavigationCompletedEvent>();
            string publisher = null;
            // UIThread delivery may be posted rather than run inline, so the test waits up to 5000
            // ms instead of asserting at once.
            var received = new ManualResetEventSlim();
            // UIThread: posted to the context the aggregator was made on (here the test runner's)
            navigationCompleted.Subscribe(p => { publisher = p; received.Set(); }, ThreadOption.UIThread);
            navigationCompleted.Publish("TaoBao");
            Assert.True(received.Wait(5000));
            Assert.Equal("TaoBao", publisher);
        }
    }
}

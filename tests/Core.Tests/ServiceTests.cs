/*
 * Tests ServiceManager: per-request, singleton, alias and instance registrations, constructor
 * injection, the Activated event, replacement on re-registration, keyed lookup, property
 * injection, setup through an IServiceLocatorConfig, and the single-assignment rule of
 * ServiceLocator.Instance. Each test but the last builds its own manager; the last reads the
 * process-wide container that TestServices installs.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class ServiceTests
    {
        public interface IGreeter
        {
        }

        public class Greeter : IGreeter
        {
        }

        public class OtherGreeter : IGreeter
        {
        }

        public interface IWelcome
        {
        }

        /// <summary>
        /// Takes its greeter through the constructor, giving the container a parameter to resolve.
        /// </summary>
        public class Welcome : IWelcome
        {
            public readonly IGreeter Greeter;

            public Welcome(IGreeter greeter)
            {
                Greeter = greeter;
            }
        }

        /// <summary>
        /// Property-injection target: one interface property left empty, one interface property
        /// already set, and one property of a concrete class.
        /// </summary>
        public class Target
        {
            public IGreeter Greeter { get; set; }
            public IWelcome Welcome { get; set; }
            public Greeter Concrete { get; set; }
        }

        private class Config : IServiceLocatorConfig
        {
            public void ConfigureServiceLocator(ServiceManager serviceManager)
            {
                // A null key makes this the default, unkeyed registration.
                serviceManager.RegisterSingleton<IGreeter, Greeter>(null);
            }
        }

        [Fact]
        public void LifetimesOfPerRequestSingletonAndAlias()
        {
            var services = new ServiceManager();
            // Greeter is per-request and IWelcome a singleton; IGreeter aliases Greeter and
            // Welcome aliases IWelcome, and the assertions show an alias takes its target's
            // lifetime, so IGreeter gives a new object each time while Welcome gives the IWelcome
            // singleton.
            services.RegisterPerRequest<Greeter, Greeter>(null);
            services.RegisterSingleton<IWelcome, Welcome>(null);
            services.RegisterAlias<IGreeter, Greeter>(null);
            services.RegisterAlias<Welcome, IWelcome>(null);

            Assert.NotSame(services.GetService<Greeter>(), services.GetService<Greeter>());
            Assert.Same(services.GetService<IWelcome>(), services.GetService<IWelcome>());
            Assert.NotSame(services.GetService<IGreeter>(), services.GetService<IGreeter>());
            Assert.Same(services.GetService<IWelcome>(), services.GetService<Welcome>());
        }

        [Fact]
        public void ConstructorParametersAreResolvedThroughTheContainer()
        {
            var services = new ServiceManager();
            var greeter = new Greeter();
            // Welcome's constructor asks for an IGreeter, so building it pulls in this registered
            // instance.
            services.RegisterInstance<IGreeter>(null, greeter);
            services.RegisterPerRequest<IWelcome, Welcome>(null);

            Assert.Same(greeter, ((Welcome)services.GetService<IWelcome>()).Greeter);
        }

        [Fact]
        public void ActivatedRunsForBuiltInstancesOnly()
        {
            var services = new ServiceManager();
            var activated = new List<object>();
            // Registered instances are not built by the manager, so only the per-request Greeter
            // reaches Activated and fetching IWelcome adds nothing.
            services.Activated += activated.Add;
            services.RegisterInstance<IWelcome>(null, new Welcome(null));
            services.RegisterPerRequest<IGreeter, Greeter>(null);

            services.GetService<IWelcome>();
            var greeter = services.GetService<IGreeter>();

            Assert.Equal(new object[] { greeter }, activated);
        }

        [Fact]
        public void RegisteringTwiceReplacesTheEarlierRegistration()
        {
            var services = new ServiceManager();
            services.RegisterPerRequest<IGreeter, Greeter>(null);
            // The later registration for the same interface replaces the earlier one.
            services.RegisterPerRequest<IGreeter, OtherGreeter>(null);

            Assert.IsType<OtherGreeter>(services.GetService<IGreeter>());
        }

        [Fact]
        public void KeyedAndUnkeyedLookup()
        {
            var services = new ServiceManager();
            var file = new Greeter();
            var plain = new Greeter();
            // With only a keyed registration, an unkeyed lookup still finds it; once an unkeyed
            // instance exists it wins unkeyed lookups, while the key still reaches the first one.
            services.RegisterInstance<IGreeter>("file", file);

            Assert.Same(file, services.GetService<IGreeter>());
            Assert.True(services.HasService("file"));
            Assert.False(services.HasService<IGreeter>("console"));

            services.RegisterInstance<IGreeter>(null, plain);
            Assert.Same(plain, services.GetService<IGreeter>());
            Assert.Same(file, services.GetService<IGreeter>("file"));
        }

        [Fact]
        public void InjectDependenciesFillsOnlyRegisteredInterfaceProperties()
        {
            var services = new ServiceManager();
            // Greeter is registered too, yet Concrete stays null because only interface properties
            // are filled; IWelcome is not registered, so Welcome keeps the value set here.
            services.RegisterSingleton<IGreeter, Greeter>(null);
            services.RegisterSingleton<Greeter, Greeter>(null);
            var welcome = new Welcome(null);
            var target = new Target { Welcome = welcome };

            services.InjectDependencies(target);

            Assert.Same(services.GetService<IGreeter>(), target.Greeter);
            Assert.Same(welcome, target.Welcome);
            Assert.Null(target.Concrete);
        }

        [Fact]
        public void ConfigRegistersFromTheConstructor()
        {
            // The config's registrations are applied by the constructor itself.
            Assert.True(new ServiceManager(new Config()).HasService<IGreeter>());
        }

        [Fact]
        public void ServiceLocatorRefusesASecondInstance()
        {
            // TestServices.Bus is evaluated first, which runs its static setup and sets
            // ServiceLocator.Instance; a second assignment then throws.
            Assert.Same(TestServices.Bus, ServiceLocator.Instance.GetService<IMessageBus>());
            Assert.Throws<Exception>(() => ServiceLocator.Instance = new ServiceManager());
        }
    }
}

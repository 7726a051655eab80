/*
 * Checks ApplicationUpdater and InitializableService through small fakes: Updatable counts its
 * TimedUpdate calls and returns Keep, Dependency has an IsInitialized set by hand, and Service
 * exposes its dependency list, counts InitializeSelf runs and can register a token for cleanup. A
 * false return drops an updatable. Ready dependencies let Initialize finish at once, while a
 * pending one makes the service wait on the bus for that dependency's InitializedMessage.
 * DeInitialize disposes registered tokens.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class ApplicationTests
    {
        private class Updatable : IUpdatable
        {
            public bool Keep;
            public int Calls;

            public bool TimedUpdate(float dtime)
            {
                Calls++;
                // The first fact measures how the updater treats this value: false is expected to
                // remove the updatable after that call, and true keeps it running.
                return Keep;
            }
        }

        private class Dependency : IInitializable
        {
            public InitPriority Priority { get { return InitPriority.Init; } }
            public bool IsInitialized { get; set; }
            public void InitPhase(InitPriority phase) { }
            public void Initialize() { }
            public void DeInitialize() { }
        }

        private class Service : InitializableService
        {
            public readonly List<IInitializable> DependencyList = new List<IInitializable>();
            public int InitializeCount;

            public Service() : base(null)
            {
            }

            protected override IEnumerable<IInitializable> Dependencies
            {
                get { return DependencyList; }
            }

            public void Track(MessageSubscriptionToken token)
            {
                AddSubscribtionForCleanup(token);
            }

            protected override void InitializeSelf()
            {
                InitializeCount++;
                IsInitializedSelf = true;
            }

            protected override void DeInitializeSelf()
            {
            }
        }

        [Fact]
        public void UpdaterDropsAnUpdatableThatReturnsFalseAndKeepsTheOthers()
        {
            var updater = new ApplicationUpdater();
            var first = new Updatable();
            var second = new Updatable();
            var kept = new Updatable { Keep = true };
            updater.AddUpdatable(first);
            updater.AddUpdatable(second);
            updater.AddUpdatable(kept);

            updater.Update(0.1f);
            // After two passes the counts 1, 1 and 2 show that the two updatables returning false
            // were dropped after the first pass, while the other ran again.
            updater.Update(0.1f);

            Assert.Equal(1, first.Calls);
            Assert.Equal(1, second.Calls);
            Assert.Equal(2, kept.Calls);
        }

        [Fact]
        public void ServiceWithReadyDependencyInitializesAtOnce()
        {
            var service = new Service();
            service.DependencyList.Add(new Dependency { IsInitialized = true });

            service.Initialize();

            Assert.True(service.IsInitialized);
        }

        [Fact]
        public void ServiceWaitsForAPendingDependencyThenStopsListening()
        {
            var bus = TestServices.Bus;
            // Counting relative to the shared bus's current subscriptions keeps the fact
            // independent of anything else subscribed there; a pending dependency is expected to
            // add exactly one.
            int subscriptions = bus.LiveSubscriptions;
            var dependency = new Dependency();
            var service = new Service();
            service.DependencyList.Add(dependency);

            service.Initialize();
            Assert.False(service.IsInitialized);
            Assert.Equal(subscriptions + 1, bus.LiveSubscriptions);

            // A message about a different Dependency instance must leave the service still
            // waiting.
            bus.Publish(new InitializedMessage(this, new Dependency()));
            Assert.False(service.IsInitialized);

            dependency.IsInitialized = true;
            bus.Publish(new InitializedMessage(this, dependency));
            Assert.True(service.IsInitialized);
            // One InitializeSelf run, and a subscription count back at its starting value, show
            // that the service stopped listening once its own dependency reported ready.
            Assert.Equal(1, service.InitializeCount);
            Assert.Equal(subscriptions, bus.LiveSubscriptions);
        }

        [Fact]
        public void DeInitializeDisposesTheTokensGivenForCleanup()
        {
            var bus = new MessageBus();
            int calls = 0;
            var service = new Service();
            service.Track(bus.Subscribe<InitializedMessage>(msg => calls++));
            service.Initialize();

            service.DeInitialize();
            // Published after DeInitialize, this reaches no handler and calls stays 0, because the
            // tracked token was disposed.
            bus.Publish(new InitializedMessage(this, service));

            Assert.False(service.IsInitialized);
            Assert.Equal(0, calls);
        }
    }
}

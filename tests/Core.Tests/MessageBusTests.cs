/*
 * Checks MessageBus delivery. Every subscriber of a type gets a published message, in subscription
 * order, until its token is disposed, and a subscriber to a base type receives derived messages. A
 * handler can dispose its own token during a publish, and a null action is refused. The generic
 * messages' content and cancel action are checked too.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class MessageBusTests
    {
        [Fact]
        public void PublishReachesEverySubscriberUntilItsTokenIsDisposed()
        {
            var bus = new MessageBus();
            var received = new List<string>();
            var first = bus.Subscribe<GenericMessage<string>>(msg => received.Add("first " + msg.Sender + " " + msg.Content));
            bus.Subscribe<GenericMessage<string>>(msg => received.Add("second " + msg.Sender + " " + msg.Content));

            bus.Publish(new GenericMessage<string>("me", "hello"));
            first.Dispose();
            bus.Publish(new GenericMessage<string>("me", "again"));

            // The order shows that subscribers run in the order they subscribed, and that the
            // disposed one misses the second publish.
            Assert.Equal(new[] { "first me hello", "second me hello", "second me again" }, received);
        }

        [Fact]
        public void SubscriberToABaseTypeGetsTheDerivedMessage()
        {
            var bus = new MessageBus();
            var received = new List<IMessage>();
            // The MessageBase subscriber gets the GenericMessage<string>, while the
            // GenericMessage<int> subscriber, a different closed type, does not.
            bus.Subscribe<MessageBase>(received.Add);
            bus.Subscribe<GenericMessage<int>>(msg => received.Add(msg));

            var message = new GenericMessage<string>(this, "text");
            bus.Publish(message);

            Assert.Equal(new IMessage[] { message }, received);
        }

        [Fact]
        public void HandlerMayDisposeItsOwnTokenWhileALaterSubscriberStillGetsTheMessage()
        {
            var bus = new MessageBus();
            int firstCalls = 0, secondCalls = 0;
            MessageSubscriptionToken token = null;
            // token is declared first so that the handler can capture it; Subscribe assigns it
            // before any publish.
            token = bus.Subscribe<GenericMessage<int>>(msg => { firstCalls++; token.Dispose(); });
            bus.Subscribe<GenericMessage<int>>(msg => secondCalls++);

            bus.Publish(new GenericMessage<int>(this, 1));
            bus.Publish(new GenericMessage<int>(this, 2));

            Assert.Equal(1, firstCalls);
            // The later subscriber still saw both messages, including the one during which the
            // first handler disposed its token.
            Assert.Equal(2, secondCalls);
        }

        [Fact]
        public void NullDeliveryActionIsRefused()
        {
            var bus = new MessageBus();
            Assert.Throws<MessengerSubscriptionException>(() => bus.Subscribe<GenericMessage<int>>(null));
        }

        [Fact]
        public void GenericMessagesCarryTheirContentAndTheCancellableOneNeedsACancelAction()
        {
            bool cancelled = false;
            var cancellable = new CancellableGenericMessage<int>(this, 7, () => cancelled = true);
            cancellable.Cancel();

            Assert.Equal("text", new GenericMessage<string>(this, "text").Content);
            Assert.Equal(7, cancellable.Content);
            Assert.True(cancelled);
            // A null cancel action is refused at construction.
            Assert.Throws<ArgumentNullException>(() => new CancellableGenericMessage<int>(this, 7, null));
        }
    }
}

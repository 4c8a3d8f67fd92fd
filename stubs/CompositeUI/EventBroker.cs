// Stand-in for the Composite UI Application Block (CAB) event broker: topics fired by name and
// delivered to the [EventSubscription] handlers of the work items in the publication scope.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; private set; }
    }

    public class EventTopicCollection
    {
        private readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();

        public EventTopic this[string topic]
        {
            get
            {
                EventTopic value;
                if (!_topics.TryGetValue(topic, out value))
                {
                    _topics[topic] = value = new EventTopic();
                }

                return value;
            }
        }
    }

    public class EventTopic
    {
        private readonly List<KeyValuePair<WorkItem, MethodInfo>> _subscribers = new List<KeyValuePair<WorkItem, MethodInfo>>();

        internal void Subscribe(WorkItem subscriber, MethodInfo handler)
        {
            _subscribers.Add(new KeyValuePair<WorkItem, MethodInfo>(subscriber, handler));
        }

        public void Fire(object sender, EventArgs e, WorkItem publisherWorkItem, PublicationScope scope)
        {
            foreach (KeyValuePair<WorkItem, MethodInfo> subscriber in _subscribers.ToArray())
            {
                bool inScope = scope == PublicationScope.Global
                    || (scope == PublicationScope.WorkItem && subscriber.Key == publisherWorkItem)
                    || (scope == PublicationScope.Descendants && subscriber.Key.IsSelfOrDescendantOf(publisherWorkItem));
                if (inScope)
                {
                    // Each handler in scope runs in turn on the firing thread. The first exception
                    // one throws is rethrown at once, so later subscribers are not called, unlike
                    // CAB, which calls them all and then throws an EventTopicException.
                    try
                    {
                        subscriber.Value.Invoke(subscriber.Key, new[] { sender, e });
                    }
                    catch (TargetInvocationException ex)
                    {
                        throw ex.InnerException;
                    }
                }
            }
        }
    }
}

// Stand-in for the Composite UI Application Block (CAB) WorkItem: the host shell's container of state,
// services, child work items and event topics. Only the members the printing module calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Microsoft.Practices.CompositeUI
{
    public class WorkItem
    {
        public WorkItem()
        {
            ID = Guid.NewGuid().ToString();
            Services = new ServiceCollection(this);
            WorkItems = new WorkItemCollection(this);
            State = new State();
        }

        public string ID { get; set; }

        public WorkItem Parent { get; private set; }

        public ServiceCollection Services { get; private set; }

        public WorkItemCollection WorkItems { get; private set; }

        public State State { get; private set; }

        /// <summary>The event broker is shared by the whole work item tree.</summary>
        public EventTopicCollection EventTopics
        {
            get { return Parent == null ? _topics ?? (_topics = new EventTopicCollection()) : Parent.EventTopics; }
        }

        private EventTopicCollection _topics;

        public void Run()
        {
            OnRunStarted();
        }

        protected virtual void OnRunStarted()
        {
        }

        internal void AttachTo(WorkItem parent)
        {
            Parent = parent;
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.CanWrite && property.IsDefined(typeof(ServiceDependencyAttribute), true))
                {
                    property.SetValue(this, parent.Services.Get(property.PropertyType));
                }
            }

            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                {
                    EventTopics[subscription.Topic].Subscribe(this, method);
                }
            }
        }

        internal bool IsSelfOrDescendantOf(WorkItem ancestor)
        {
            for (WorkItem item = this; item != null; item = item.Parent)
            {
                if (item == ancestor)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>Work item state; a missing key reads as null.</summary>
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { object value; return _values.TryGetValue(key, out value) ? value : null; }
            set { _values[key] = value; }
        }
    }

    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public void Add<TService>(TService service)
        {
            _services[typeof(TService)] = service;
        }

        public TService Get<TService>()
        {
            return (TService)Get(typeof(TService));
        }

        public bool Contains<TService>()
        {
            return Get(typeof(TService)) != null;
        }

        /// <summary>Looks in this work item, then up its parents; a work item serves itself as WorkItem.</summary>
        public object Get(Type serviceType)
        {
            for (WorkItem item = _owner; item != null; item = item.Parent)
            {
                object service;
                if (item.Services._services.TryGetValue(serviceType, out service))
                {
                    return service;
                }

                if (serviceType == typeof(WorkItem))
                {
                    return item;
                }
            }

            return null;
        }
    }

    public class WorkItemCollection : List<WorkItem>
    {
        private readonly WorkItem _owner;

        internal WorkItemCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public TWorkItem AddNew<TWorkItem>() where TWorkItem : WorkItem, new()
        {
            var item = new TWorkItem();
            Add(item);
            item.AttachTo(_owner);
            return item;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }
}

// Stand-in for System.Windows.Interactivity: behaviours attached to elements through Interaction.GetBehaviors.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    /// <summary>Attaches each added behaviour to the owner and detaches each removed one.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        readonly DependencyObject owner;
        readonly List<Behavior> attached = new List<Behavior>();

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var b in attached.ToArray())
                if (!Contains(b)) { b.Detach(); attached.Remove(b); }
            if (owner == null)
                return;
            foreach (var b in this)
                if (!attached.Contains(b)) { b.Attach(owner); attached.Add(b); }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection(null);
    }

    public abstract class Behavior : Animatable
    {
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// No checks here, unlike the library, which throws when the behaviour already has another
        /// owner or the element is not of type T.
        /// </summary>
        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }
}

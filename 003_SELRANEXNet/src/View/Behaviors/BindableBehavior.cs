/*
 * Base for behaviors whose own bindable properties need bindings: it remembers the element it is
 * attached to and keeps the behavior's BindingContext equal to that element's. Attaching stores
 * the element, copies a non-null context and subscribes to the element's BindingContextChanged,
 * whose handler forwards to the override that copies it again; detaching unsubscribes.
 */
using System;

using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Set on attach; the override reads it to fetch the element's current context.
        /// </summary>
        private T associatedObject;
        public T AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value))
                {
                    return;
                }

                associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);

            AssociatedObject = bindable;

            // A null context is not copied, and the behavior keeps its own context until the
            // element raises BindingContextChanged.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }
    }
}

/*
 * Connects an event of a view, chosen by name, to a bound command through reflection. Attaching
 * looks up the event and subscribes a handler built over OnEvent, detaching unsubscribes that same
 * handler, and each time the event fires its arguments go through CanExecute and then Execute.
 * EventName has to be set before the behavior is attached, because it is read only at that moment.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELRANEX.Net.View.Behaviors
{
    /// <summary>
    /// Runs Command when the element raises the event named EventName; the command gets the
    /// event's arguments as parameter.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<Xamarin.Forms.View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        /// <summary>
        /// Kept from attach so detach removes the same handler from the same event without a second
        /// reflection lookup.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(Xamarin.Forms.View bindable)
        {
            base.OnAttachedTo(bindable);

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                         ?? throw new ArgumentException($"EventToCommandBehavior: {bindable.GetType().Name} has no event {EventName}");
            // OnEvent takes (object, EventArgs), so the delegate can bind to any event whose
            // handler has that shape or a more specific argument type, e.g.
            // EventHandler<TextChangedEventArgs>.
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)));
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(Xamarin.Forms.View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}

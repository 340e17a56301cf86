/*
 * Runs a bound command when the named event of the element it is attached to fires. The command gets
 * CommandParameter if set, else the event arguments passed through EventArgsConverter, else the event
 * arguments themselves. The behaviour follows the element's binding context, so its bindings resolve
 * against the element's view model.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Infrastructure.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// Each property is bindable, so XAML can bind Command and CommandParameter to the view
        /// model that the behaviour follows.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// Kept so the element's new binding context can be read when it changes; null after
        /// detaching.
        /// </summary>
        VisualElement element;
        EventInfo eventInfo;
        /// <summary>
        /// Held so the exact delegate that was added can be removed again when detaching.
        /// </summary>
        Delegate handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            element = bindable;
            // Copied at attach time as well, so Command resolves even if the element's context
            // never changes afterwards.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            // EventName is read only here; setting it after attaching does not move the hook to
            // another event.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: {bindable.GetType().Name} has no event '{EventName}'.");
            var invoke = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes (object, EventArgs), so this delegate binds to any event whose
            // arguments derive from EventArgs, such as EventHandler or
            // EventHandler<TextChangedEventArgs>; any other signature makes CreateDelegate throw.
            handler = invoke.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            // eventInfo is still null if attaching threw before the event was found.
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = element?.BindingContext;

        void OnEvent(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null) return;
            // CommandParameter wins when it is not null; a parameter bound to null falls through
            // to the converted or raw event arguments.
            var parameter = CommandParameter
                ?? (EventArgsConverter != null ? EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture) : eventArgs);
            // A command whose CanExecute returns false for this parameter is skipped without
            // error.
            if (command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}

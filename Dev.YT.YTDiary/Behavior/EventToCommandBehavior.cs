/*
 * Bridges any view event to an ICommand through reflection. When attached, the behavior copies the
 * view's binding context and follows its later changes. It then looks up the event by EventName,
 * builds a delegate of that event's exact handler type over the private OnEvent, and subscribes
 * it. Detaching removes both subscriptions. EventName must be set before the behavior is attached,
 * because it is read only in OnAttachedTo.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Behavior
{
    /// <summary>
    /// Runs Command with the event's args whenever the view raises the event named EventName.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        EventInfo _eventInfo;
        Delegate _handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // The behavior shares the view's binding context, so Command binds like the view's own properties.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            // A name that the view's type neither declares nor inherits as a public event throws
            // ArgumentException here.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            var run = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // The delegate is bound to this instance; OnEvent takes two objects, so it fits any
            // handler type whose sender and args are reference types.
            _handler = run.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = ((BindableObject)sender).BindingContext;

        void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}

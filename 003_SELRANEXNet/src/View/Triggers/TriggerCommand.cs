/*
 * Trigger action that, when fired, looks up a command property by name on the sender's binding
 * context and executes it. The parameter is either the sender itself or the value of a named
 * sender property. Both lookups walk up the type hierarchy and stop before object, because
 * DeclaredProperties lists only the properties declared on that exact type. A property that cannot
 * be found throws InvalidOperationException, and a null binding context does nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;


namespace SELRANEX.Net.View.Triggers
{
    public class TriggerCommand : TriggerAction<BindableObject>
    {
        /// <summary>
        /// Name of the sender property whose value becomes the command parameter; if null, empty or
        /// whitespace, the sender itself is passed.
        /// </summary>
        public string SenderPropertyName
        {
            get;
            set;
        }
        /// <summary>
        /// Name of the property on the binding context that holds the command to run.
        /// </summary>
        public string BindingContextCommandName
        {
            get;
            set;
        }

        protected override void Invoke(BindableObject sender)
        {
            var bindingContext = sender.BindingContext;
            if (bindingContext != null)
            {
                PropertyInfo commandPropertyInfo = null;
                Type t = bindingContext.GetType();
                // Es gibt keinen Zugriff auf das geerbte BaseObject 
                while (t != typeof(object) && commandPropertyInfo == null)
                {
                    // A match needs both the name and a type that is ICommand or implements it, so
                    // a same-named property of another type is skipped and the search moves on to
                    // the base class.
                    commandPropertyInfo = t.GetTypeInfo().DeclaredProperties.FirstOrDefault(pi =>
                     pi.Name == BindingContextCommandName &&
                     (pi.PropertyType == typeof(ICommand) || pi.PropertyType.GetTypeInfo().ImplementedInterfaces.Any(i => i == typeof(ICommand))));
                    if (commandPropertyInfo == null)
                        t = t.GetTypeInfo().BaseType;
                }

                if (commandPropertyInfo == null)
                    throw new InvalidOperationException("Er bestaat geen " + BindingContextCommandName + " property op de class " + bindingContext.GetType().Name + " die de interface ICommand implementeerd");

                var command = (ICommand)commandPropertyInfo.GetValue(bindingContext);
                object parameter = sender;
                if (!string.IsNullOrWhiteSpace(SenderPropertyName))
                {
                    PropertyInfo propertyInfo = null;
                    Type t2 = sender.GetType();
                    // Es gibt keinen Zugriff auf das geerbte BaseObject 
                    while (t2 != typeof(object) && propertyInfo == null)
                    {
                        // Here only the name must match; the property can be of any type.
                        propertyInfo = t2.GetTypeInfo().DeclaredProperties.FirstOrDefault(pi => pi.Name == SenderPropertyName);
                        if (propertyInfo == null)
                            t2 = t2.GetTypeInfo().BaseType;
                    }

                    if (propertyInfo == null)
                        throw new InvalidOperationException("Er bestaat geen " + SenderPropertyName + " property op de class " + sender.GetType().Name);

                    parameter = propertyInfo.GetValue(sender);
                }

                command.Execute(parameter);
            }
        }
    }
}

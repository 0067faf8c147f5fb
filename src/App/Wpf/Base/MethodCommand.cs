/*
 * Lets a view bind a button to a model method by name, found by reflection when the command is
 * created.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace SailPlayPlugin.App.Wpf.Base
{
    /// <summary>
    /// Вызов метода модели по имени, с параметром команды, если метод его принимает
    /// </summary>
    public class MethodCommand : ICommand
    {
        private readonly object _model;
        private readonly MethodInfo _execute;
        private readonly MethodInfo _canExecute;

        public MethodCommand(object model, string methodName)
        {
            _model = model;
            // A missing method throws here, when the command is built, not on click.
            _execute = model.GetType().GetMethod(methodName) ?? throw new MissingMethodException(model.GetType().Name, methodName);
            // The Can method is optional and must return bool, or the cast in CanExecute fails.
            _canExecute = model.GetType().GetMethod("Can" + methodName);
        }

        /// <summary>
        /// WPF asks CanExecute again whenever CommandManager suggests a requery, not when model
        /// data changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute is null || (bool)Invoke(_canExecute, parameter);

        public void Execute(object parameter) => Invoke(_execute, parameter);

        /// <summary>
        /// The command parameter is passed only to methods that declare a parameter; others get
        /// none.
        /// </summary>
        private object Invoke(MethodInfo method, object parameter)
            => method.Invoke(_model, method.GetParameters().Length == 0 ? null : new[] { parameter });
    }
}

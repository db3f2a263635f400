/*
 * Implements ICommand around a parameterless action and predicate, ignoring the command parameter
 * in both. Subscribers to CanExecuteChanged are hooked to CommandManager.RequerySuggested, so WPF
 * re-queries them on its own triggers, and also kept in a private list so RaiseCanExecuteChanged
 * can notify them on demand.
 */
using System;
using System.Windows.Input;

public sealed class RelayCommand : ICommand
{
    #region Constructors

    private readonly System.Action execute;
    private readonly System.Func<bool> canExecute;
    private System.EventHandler canExecuteChangedInternal;

    public RelayCommand(System.Action execute)
        : this(execute, DefaultCanExecute)
    {
    }

    /// <summary>
    /// Both delegates are required; the one-argument constructor supplies DefaultCanExecute, making
    /// the command always enabled.
    /// </summary>
    public RelayCommand(System.Action execute, System.Func<bool> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException("\u0002");
        }

        if (canExecute == null)
        {
            throw new ArgumentNullException("\u0003");
        }

        this.execute = execute;
        this.canExecute = canExecute;
    }
    #endregion
     // ICommand Members
    public event System.EventHandler CanExecuteChanged
    {
        // Each handler goes to both sources, so a RequerySuggested pass and a manual
        // RaiseCanExecuteChanged each invoke it; remove mirrors this to detach it from both.
        add
        {
            CommandManager.RequerySuggested += value;

            AddCanExecuteHandler(value);
        }

        remove
        {
            CommandManager.RequerySuggested -= value;

            RemoveCanExecuteHandler(value);
        }
    }

    /// <summary>
    /// Adds a handler to the internal CanExecuteChanged list.
    /// </summary>
    /// <param name="value">The event handler to store</param>
    private void AddCanExecuteHandler(System.EventHandler value)
    {
        // Compare-and-retry loop: rebuild the delegate and publish it only if no other thread
        // replaced the field in between, otherwise retry with the newer value.
        System.EventHandler handler = canExecuteChangedInternal;
        System.EventHandler expected;

        do
        {
            expected = handler;
            System.EventHandler newValue = (System.EventHandler)System.Delegate.Combine(expected, value);
            handler = System.Threading.Interlocked.CompareExchange(ref canExecuteChangedInternal, newValue, expected);
        } while (handler != expected);
    }

    /// <summary>
    /// Removes a handler from the internal CanExecuteChanged list.
    /// </summary>
    /// <param name="value">The event handler to removed</param>
    private void RemoveCanExecuteHandler(System.EventHandler value)
    {
        System.EventHandler handler = canExecuteChangedInternal;
        System.EventHandler expected;

        do
        {
            expected = handler;
            System.EventHandler newValue = (System.EventHandler)System.Delegate.Remove(expected, value);
            handler = System.Threading.Interlocked.CompareExchange(ref canExecuteChangedInternal, newValue, expected);
        } while (handler != expected);
    }
	
    public bool CanExecute(object parameter)
    {
        return canExecute != null && canExecute();
    }

    public void Execute(object parameter)
    {
        execute();
    }

    #region Public Methods

    public void RaiseCanExecuteChanged()
    {
        // Reading the field once means the null check and the call see the same delegate even if
        // another thread removes a handler meanwhile.
        System.EventHandler handler = canExecuteChangedInternal;

        if (handler != null)
        {
            handler(this, System.EventArgs.Empty);
        }
    }

    #endregion

    /// <summary>
    /// Determines if a command can be executed.
    /// </summary>
    /// <returns>Always true.</returns>
    private static bool DefaultCanExecute() => true;

}

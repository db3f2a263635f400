using System;
using System.Windows.Input;

/// <summary>
/// All UI ICommand objects are of type DelegateCommand
/// binds UI button click event to the Controller
/// </summary>
public sealed class DelegateCommand : ICommand
{
    /// <summary>
    /// Both delegates stay null when the two-argument constructor rejects its input, and CanExecute
    /// then reports false.
    /// </summary>
    private Action<object> execute;
    private Predicate<object> canExecute;
    private event EventHandler CanExecuteChangedInternal;

    /// <summary>
    /// Constructor of DelegateCommand
    /// </summary>
    /// <param name="executeMethod">Mehtod of the UI Control</param>
    public DelegateCommand(Action<object> executeMethod)
        : this(executeMethod,
            DefaultCanExecute)
    {
    }

    /// <summary>
    /// Constructor of DelegateCommand
    /// </summary>
    /// <param name="executeMethod">Mehtod of the UI Control</param>
    /// <param name="canExecuteMethod">check delegatecommand is cab be execute</param>
    public DelegateCommand(Action<object> executeMethod, Predicate<object> canExecuteMethod)
    {
        // Delegates are stored only as a pair, so a null in either leaves both fields null and
        // only a log entry records it.
        if (executeMethod != null && canExecuteMethod != null)
        {
            this.execute = executeMethod;
            this.canExecute = canExecuteMethod;
            return;
        }
        if (executeMethod == null)
            RegionCatalog.Logger.LogError("DelegateCommand Action execute is null");
        else
            RegionCatalog.Logger.LogError("DelegateCommand Predicate canExecute is null");
    }

    /// <summary>
    /// Constructor of DelegateCommand
    /// </summary>
    /// <param name="executeMethod">Mehtod of the UI Control</param>
    /// <param name="canExecuteMethod">check delegatecommand is cab be execute</param>
    public DelegateCommand(Predicate<object> canExecuteMethod, Action<object> executeMethod)
        : this()
    {
        // This overload stores both delegates without checks, so nulls are accepted here.
        this.canExecute = canExecuteMethod;
        this.execute = executeMethod;
    }

    /// <summary>
    /// Constructor of DelegateCommand
    /// </summary>
    public DelegateCommand()
    {
    }

    /// <summary>
    /// Handlers go to CommandManager.RequerySuggested for WPF's automatic requery and to the
    /// private event so RaiseCanExecuteChanged can notify them directly.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
            this.CanExecuteChangedInternal += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
            this.CanExecuteChangedInternal -= value;
        }
    }

    /// <summary>
    /// To check command in Execute state.
    /// </summary>
    /// <param name="parameter">object of parameter</param>
    /// <returns>return boolean value of Execute command</returns>
    public bool CanExecute(object parameter)
    {
        // A null predicate counts as not executable.
        return this.canExecute != null && this.canExecute(parameter);
    }

    /// <summary>
    /// To Execute  the command 
    /// </summary>
    /// <param name="parameter"></param>
    public void Execute(object parameter)
    {
        // Requires a non-null execute delegate, or this throws NullReferenceException.
        this.execute(parameter);
    }

    /// <summary>
    /// raise canexecutechange event
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        // The local copy keeps a concurrent unsubscribe between the check and the call from
        // nulling the handler.
        EventHandler canExecuteChanged = this.CanExecuteChangedInternal;
        if (canExecuteChanged != null)
        {
            canExecuteChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// After this, CanExecute is always false and Execute does nothing, even if a binding still
    /// invokes it. No change event is raised, so controls update on the next requery.
    /// </summary>
    public void MakeInert()
    {
        this.canExecute = DefaultCanNotExecute;
        this.execute = new Action<object>(delegate { });
    }

    private static bool DefaultCanExecute(object parameter)
    {
        return true;
    }

    private static bool DefaultCanNotExecute(object parameter)
    {
        return false;
    }
}

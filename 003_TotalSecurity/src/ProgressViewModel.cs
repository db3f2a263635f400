/*
 * Runs a simulated task on a BackgroundWorker and exposes its progress for binding. StartCommand
 * calls Go, which starts the worker, and CanGo disables the command while the worker is busy. The
 * worker reports 0 through 100 in 100 ms steps, about ten seconds in all. Each report sets
 * ProgressValue, which raises notifications for both ProgressValue and ProgressText.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

public sealed class ProgressViewModel : INotifyPropertyChanged
{
    private readonly BackgroundWorker _bw;
    private int _progressValue;

    public ProgressViewModel()
    {
        Action execute = null;
        Func<bool> func = null;
        this._bw = new BackgroundWorker {
            WorkerReportsProgress = true
        };
        this._bw.DoWork += new DoWorkEventHandler(this.bw_DoWork);
        this._bw.ProgressChanged += new ProgressChangedEventHandler(this.bw_ProgressChanged);
        if (execute == null)
        {
            execute = new Action(this.Go);
        }
        Action async = execute;
        if (func == null)
        {
            func = new Func<bool>(this.CanGo);
        }
        this.StartCommand = new RelayCommand(async, func);
    }

    private void bw_DoWork(object sender, DoWorkEventArgs e)
    {
        for (int i = 0; i <= 100; i++)
        {
            Thread.Sleep(100);
            // ReportProgress raises ProgressChanged on the thread that started the worker when
            // that thread has a synchronization context, so bindings see the change on that
            // thread.
            this._bw.ReportProgress(i);
        }
    }

    private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        this.ProgressValue = e.ProgressPercentage;
    }

    private void Go()
    {
        this._bw.RunWorkerAsync();
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private bool CanGo()
    {
        // Prevents RunWorkerAsync from being called on a busy worker, which would throw
        // InvalidOperationException.
        return !this._bw.IsBusy;
    }

    public ICommand StartCommand { get; private set; }

    public int ProgressValue
    {
        get
        {
            return this._progressValue;
        }
        set
        {
            this._progressValue = value;
            this.RaisePropertyChanged("ProgressValue");
            this.RaisePropertyChanged("ProgressText");
        }
    }

    public string ProgressText
    {
        get
        {
            // For example, a value of 42 displays as "42 %".
            return (_progressValue + " %");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

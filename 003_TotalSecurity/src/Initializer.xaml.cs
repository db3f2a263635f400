/*
 * Holds a registration count and raises PropertyChanged named "RegCount" on every assignment, even
 * when the value is unchanged, so bound views refresh.
 */
using System.ComponentModel;

public sealed class RegistrationCounter : INotifyPropertyChanged
{
    private int _regcount;

    public int RegCount
    {
        get { return _regcount; }
        set
        {
            this._regcount = value;
            this.NotifyPropertyChanged("RegCount");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

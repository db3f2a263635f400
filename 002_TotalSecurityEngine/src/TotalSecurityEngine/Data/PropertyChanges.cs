using System;
using System.ComponentModel;

namespace TotalSecurityEngine.Data
{
    /// <summary>
    /// Base of the engine's bindable models: raises PropertyChanged for the named property.
    /// </summary>
    [Serializable]
    public abstract class PropertyChanges : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The main window's handler of the screens a view model asks for.</summary>
        [field: NonSerialized]
        private event EventHandler MainWindowEvent;

        public void RegisterMainWindowHandler(EventHandler handler)
        {
            this.MainWindowEvent += handler;
        }

        /// <summary>Hands a command (a UiEnums value, the sender) to the main window.</summary>
        protected void ChangeView(object sender, EventArgs e)
        {
            EventHandler handler = this.MainWindowEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>Whether the view model's commands can run; nothing turns it off.</summary>
        protected bool CanExecute
        {
            get { return true; }
        }
    }
}

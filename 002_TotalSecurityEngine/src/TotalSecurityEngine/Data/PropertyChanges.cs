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

        /// <summary>Whether the view model's commands can run; nothing turns it off.</summary>
        protected bool CanExecute
        {
            get { return true; }
        }
    }
}

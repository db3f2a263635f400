/*
 * Holds the bindable state of one application entry: a path split into AppName (the whole path)
 * and ExeName (its file name), a collection of ConnectionNode children, and selection, expansion
 * and icon flags. Every setter stores its value first and then raises a change notification
 * carrying the property's own name through the PropertyChanges base, so a bound view reads the new
 * value.
 */
namespace TotalSecurity.Views
{
    using System.Collections.ObjectModel;
    using System.IO;

    public sealed class AppEntry : TotalSecurityEngine.Data.PropertyChanges
    {
        private ObservableCollection<ConnectionNode> positions;
        private string exeName;
        private string appName;
        private bool isSelected;
        private string iconBase64;
        /// <summary>
        /// Starts true, so a new entry is shown expanded until the view or a caller clears it.
        /// </summary>
        private bool isExpanded = true;

        public AppEntry(string appPath)
        {
            this.AppName = appPath;
            // Path.GetFileName keeps the text after the last directory separator:
            // "C:\Apps\tool.exe" gives "tool.exe", a path ending in a separator gives an empty
            // string, and null gives null.
            this.ExeName = Path.GetFileName(appPath);
            this.positions = new ObservableCollection<ConnectionNode>();
            this.Positions = new ObservableCollection<ConnectionNode>();
        }

        public ObservableCollection<ConnectionNode> Positions
        {
            get
            {
                return this.positions;
            }
            set
            {
                this.positions = value;
                base.OnPropertyChanged("Positions");
            }
        }

        public string ExeName
        {
            get
            {
                return this.exeName;
            }
            set
            {
                this.exeName = value;
                base.OnPropertyChanged("ExeName");
            }
        }

        public string AppName
        {
            get
            {
                return this.appName;
            }
            set
            {
                this.appName = value;
                base.OnPropertyChanged("AppName");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                base.OnPropertyChanged("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.isExpanded = value;
                base.OnPropertyChanged("IsExpanded");
            }
        }

        public string IconBase64
        {
            get
            {
                return this.iconBase64;
            }
            set
            {
                this.iconBase64 = value;
                base.OnPropertyChanged("IconBase64");
            }
        }
    }
}

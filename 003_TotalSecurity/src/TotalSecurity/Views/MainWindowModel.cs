using System.Collections.Generic;

namespace TotalSecurity.Views
{
    /// <summary>
    /// One entry of the main window's language list: the language's id (its LanguageCode),
    /// abbreviation and full name.
    /// </summary>
    public sealed class LanguageViewItem
    {
        private int languageId;
        private string abbreviation;
        private string fullName;

        public int GetLanguageId()
        {
            return languageId;
        }

        public void SetLanguageId(int value)
        {
            languageId = value;
        }

        public string GetAbbreviation()
        {
            return abbreviation;
        }

        public void SetAbbreviation(string value)
        {
            abbreviation = value;
        }

        public string GetFullName()
        {
            return fullName;
        }

        public void SetFullName(string value)
        {
            fullName = value;
        }
    }

    /// <summary>
    /// The main window's own bound values: the language list (one entry per language of the
    /// settings) and the selected entry's index, the status text and the product name.
    /// </summary>
    public sealed class MainWindowModel : TotalSecurityEngine.Data.PropertyChanges
    {
        private List<LanguageViewItem> langCollection = new List<LanguageViewItem>();
        private int langIndex;
        private string displayItem;
        private string appName;

        public MainWindowModel()
        {
            foreach (ServiceSettings language in RegionCatalog.Settings.LsLanguageSettings)
            {
                LanguageViewItem item = new LanguageViewItem();
                item.SetLanguageId((int)language.GetKind());
                item.SetAbbreviation(language.GetTitle());
                item.SetFullName(language.FullName);
                langCollection.Add(item);
            }
            ResetAppName();
        }

        public List<LanguageViewItem> LangCollection
        {
            get { return langCollection; }
        }

        public int LangIndex
        {
            get { return langIndex; }
            set
            {
                langIndex = value;
                OnPropertyChanged("LangIndex");
            }
        }

        public string DisplayItem
        {
            get { return displayItem; }
            set
            {
                displayItem = value;
                OnPropertyChanged("DisplayItem");
            }
        }

        public string AppName
        {
            get { return appName; }
        }

        /// <summary>Reads the product name again in the language now loaded.</summary>
        public void ResetAppName()
        {
            appName = StringResources.GetString("IDS_APPNAME");
            OnPropertyChanged("AppName");
        }
    }
}

using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the identity protection screen: the main window tells it which feature
    /// page to show.
    /// </summary>
    public sealed class IdentityViewModel : PropertyChanges
    {
        UiEnums.IdentityFeature _SelectedFeature;

        public UiEnums.IdentityFeature SelectedFeature
        {
            get { return _SelectedFeature; }
            set
            {
                _SelectedFeature = value;
                OnPropertyChanged("SelectedFeature");
            }
        }

        public void ShowFeature(UiEnums.IdentityFeature feature)
        {
            SelectedFeature = feature;
        }
    }
}

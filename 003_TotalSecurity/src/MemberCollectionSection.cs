/// <summary>
/// Keeps a bindable list of ConfigMember items and reports each list change as a property change
/// named "ParentBaseSectionState". The constructor creates the list and subscribes to its
/// ListChanged event, so adds, removes, replacements and resets all go through Members_ListChanged.
/// </summary>
public sealed class MemberCollectionSection : TotalSecurityEngine.Data.PropertyChanges
{
    private System.ComponentModel.BindingList<ConfigMember> m_cBaseSection;

    public MemberCollectionSection()
    {
        this.Members = new System.ComponentModel.BindingList<ConfigMember>();
        this.Members.ListChanged += new System.ComponentModel.ListChangedEventHandler(Members_ListChanged);
    }

    void Members_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
        // The setter can assign null to Members, and this guard then suppresses the notification.
        if (this.Members != null)
        {
            this.OnPropertyChanged("ParentBaseSectionState");
        }
    }

    public System.ComponentModel.BindingList<ConfigMember> Members
    {
        get
        {
            return m_cBaseSection;
        }
        set
        {
            m_cBaseSection = value;
        }
    }
}

/// <summary>One member of a MemberCollectionSection; no caller reads its fields.</summary>
public sealed class ConfigMember
{
}

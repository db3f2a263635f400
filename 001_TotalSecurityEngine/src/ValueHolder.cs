/// <summary>
/// Holds one string label, null until SetLabel stores a value.
/// </summary>
public sealed class ValueHolder {
    
    private string label;
    
    public ValueHolder() {
    }
    
    public string GetLabel() {
        return label;
    }
    
    public void SetLabel(string value) {
        label = value;
    }
}

/*
 * Attribute that stores one string label and returns it unchanged from GetLabel.
 */
using System;

internal sealed class LabelAttribute : Attribute {
    private string label;

    public LabelAttribute(string label) {
        this.label = label;
    }

    public string GetLabel() {
        return this.label;
    }
}

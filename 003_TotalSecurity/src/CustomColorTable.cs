/*
 * Supplies colors to a WinForms ToolStrip professional renderer: transparent drop-down background,
 * image margin and menu border, a red tool strip border and a dark gray highlight for selected
 * menu items; any color not overridden falls back to ProfessionalColorTable.
 */
using System.Windows.Forms;

public sealed class CustomColorTable : ProfessionalColorTable
{
	public CustomColorTable()
	{
	}
    public override System.Drawing.Color ToolStripBorder
    {
        get
        {
            return System.Drawing.Color.Red;
        }
    }
	public override System.Drawing.Color ImageMarginGradientBegin
	{
		get
		{
			return System.Drawing.Color.Transparent;
		}
	}

	public override System.Drawing.Color ImageMarginGradientMiddle
	{
		get
		{
		    return System.Drawing.Color.Transparent;
		}
	}

	public override System.Drawing.Color ImageMarginGradientEnd
	{
		get
		{
		    return System.Drawing.Color.Transparent;
		}
	}

	public override System.Drawing.Color ToolStripDropDownBackground
    {
        get { return System.Drawing.Color.Transparent; }
    }

	public override System.Drawing.Color MenuItemSelected
    {
        // Three-argument FromArgb gives an opaque color (alpha 255).
        get { return System.Drawing.Color.FromArgb(50, 52, 59); }
    }

	     public override System.Drawing.Color MenuBorder
    {
        get { return System.Drawing.Color.Transparent; }
    }
}

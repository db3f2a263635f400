/*
 * A fixed-size tool-strip menu item whose look is set by the constructor flags: header, subheader
 * or ordinary item, with hover colours only for ordinary items.
 */
using System;
using System.Windows.Forms;

public sealed class StyledMenuItem : ToolStripMenuItem
{
	public string caption = string.Empty;

	private bool n_IsMouseOver;

	public bool isTitle;

	public bool isSubtitle;

	public bool isEmphasized;

	private System.Drawing.Color n_CommonForeColor = System.Drawing.Color.White;

	private System.Drawing.Color n_ActiveForeColor = System.Drawing.Color.Green;

	private System.Drawing.Color n_CommonBackColor = System.Drawing.Color.FromArgb(205, 205, 205);

	private System.Drawing.Color n_InActiveBackColor = System.Drawing.Color.FromArgb(239, 239, 239);

	private System.Drawing.Color n_MouseOverBackColor = System.Drawing.Color.White;

	private System.Drawing.Color n_CriticialColor = System.Drawing.Color.FromArgb(142, 35, 27);

	private System.Drawing.Color n_WarningColor = System.Drawing.Color.FromArgb(169, 102, 13);

	private System.Drawing.Color n_NormalColor = System.Drawing.Color.FromArgb(53, 136, 11);

	public StyledMenuItem(string text, System.Drawing.Image image) : base(text, image)
	{
	}

	/// <summary>
	/// A header gets a white background and 12pt text, with no hover handlers. A subheader is 60
	/// pixels tall with 13pt text, and its background is left as it is. Any other item is light
	/// grey with 9pt text, and hovering switches the background to white and back. IsSmall is only
	/// stored in isEmphasized. The text-and-image constructor applies none of this.
	/// </summary>
	public StyledMenuItem(bool IsHeader = false, bool IsSubHeader = false, bool IsSmall = false)
	{
		isTitle = IsHeader;
		isSubtitle = IsSubHeader;
		isEmphasized = IsSmall;
		this.AutoSize = false;
		this.ForeColor = System.Drawing.Color.Black;
		this.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
		this.Size = new System.Drawing.Size(270, 40);
		if (IsHeader)
		{
			// The header background uses n_CommonForeColor, which is white.
			this.BackColor = n_CommonForeColor;
			this.Font = new System.Drawing.Font("Segoe UI Semibold", 12f);
			return;
		}

		if (IsSubHeader)
		{
			this.Size = new System.Drawing.Size(270, 60);
			this.Font = new System.Drawing.Font("Segoe UI Semibold", 13f);
			return;
		}
		this.BackColor = n_InActiveBackColor;
		this.Font = new System.Drawing.Font("Segoe UI Semibold", 9f);
		this.MouseEnter += Tsitem_MouseEnter;
		this.MouseLeave += Tsitem_MouseLeave;
	}

	private void Tsitem_MouseLeave(object sender, System.EventArgs e)
	{
		n_IsMouseOver = false;
		this.ForeColor = System.Drawing.Color.Black;
		this.BackColor = n_InActiveBackColor;
	}

	private void Tsitem_MouseEnter(object sender, System.EventArgs e)
	{
		n_IsMouseOver = true;
		this.ForeColor = System.Drawing.Color.Black;
		this.BackColor = n_MouseOverBackColor;
	}

	/// <summary>
	/// The base height is 20, plus 18 only for lengths 15 to 20. A 17-character text gives 38,
	/// while 10 or 22 characters give 20. A null Text throws.
	/// </summary>
	private int GetItemHeight(string Text)
	{
		int ySize = 20;
		if (Text.Length < 25)
		{
			int oSize = Text.Length;
			if (oSize >= 15 && oSize <= 20)
			{
				ySize += 18;
			}
		}
		return ySize;
	}
}

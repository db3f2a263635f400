/*
 * Draws a fixed-size filled rectangle in an element's adorner layer and lets callers shift it.
 * SetOffset stores the shift and asks the parent AdornerLayer to update, which makes WPF call
 * GetDesiredTransform again, where the offset is appended as a translation after the base
 * transform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

public sealed class RectangleAdorner : Adorner
{
	#region Data

	private System.Windows.Shapes.Rectangle rectangle;
	private System.Windows.Point lastOffset = new System.Windows.Point(0.0d, 0.0d);

	#endregion

	#region Constructors

	public RectangleAdorner(System.Windows.UIElement elem, System.Windows.Size size, System.Windows.Media.Brush fill)
		: base(elem)
	{

		System.Windows.Shapes.Rectangle r = new System.Windows.Shapes.Rectangle();
		r.Fill = fill;
		r.Width = size.Width;
		r.Height = size.Height;
		// Mouse input therefore reaches the elements beneath the rectangle.
		r.IsHitTestVisible = false; // disable hit testing on the rectangle

		this.rectangle = r;
	}

	#endregion

	#region Public Methods

	public Point GetOffset()
	{
		return this.lastOffset;
	}

	/// <summary>
	/// Moves the adorner by the given offset
	/// </summary>
	/// <param name="offset"></param>
	public void SetOffset(Point offset)
	{
		this.lastOffset = offset;
		this.InvalidateAdorner();
	}

	#endregion

	#region Protected Methods

	protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
	{
		this.rectangle.Measure(constraint);
		return this.rectangle.DesiredSize;
	}
	protected override System.Windows.Size ArrangeOverride(System.Windows.Size size)
	{
		this.rectangle.Arrange(new Rect(size));
		return size;
	}
	/// <summary>
	/// The rectangle is the only visual child, matching VisualChildrenCount of 1, so index is
	/// ignored.
	/// </summary>
	protected override Visual GetVisualChild(int index)
	{
		return this.rectangle;
	}
	protected override int VisualChildrenCount
	{
		get
		{
			return 1;
		}
	}
	public override GeneralTransform GetDesiredTransform(GeneralTransform b)
	{
		
		return new GeneralTransformGroup()
		{
			Children = { base.GetDesiredTransform(b), new TranslateTransform(GetOffset().X, GetOffset().Y) }
		};
	}

	#endregion

	#region Private Methods

	private void InvalidateAdorner()
	{
		// Before the adorner is in a layer Parent is null and nothing is updated; the stored
		// offset is used at the next layout.
		AdornerLayer parent = this.Parent as AdornerLayer;
		if (parent != null)
			parent.Update(this.AdornedElement);
	}

	#endregion
}

/*
 * Draws cue content over a Control as a 0.7-opacity overlay that ignores hit testing. It normally
 * covers the whole control. When CueBannerService.GetAlignToEditor is true, it covers only the
 * content of a named ScrollViewer inside the control. MeasureOverride stores contentSize, which
 * ArrangeOverride reuses, so arrange depends on a prior measure.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

internal sealed class CueBannerAdorner : Adorner
{
  private readonly ContentPresenter contentPresenter;
  private Size contentSize;

  public CueBannerAdorner(UIElement adornedElement, object content)
    : base(adornedElement)
  {
    this.IsHitTestVisible = false;
    this.contentPresenter = new ContentPresenter();
    this.contentPresenter.Content = content;
    double opacity = 0.7;
    this.contentPresenter.Opacity = opacity;
    FrameworkElement element = adornedElement as FrameworkElement;
    // For right-to-left elements, the presenter is mirrored about its centre and given RightToLeft
    // flow.
    if (element == null || element.FlowDirection != FlowDirection.RightToLeft)
      return;
    this.contentPresenter.RenderTransformOrigin = new Point(0.5, 0.5);
    this.contentPresenter.RenderTransform = (Transform) new ScaleTransform(-1.0, 1.0);
    this.contentPresenter.FlowDirection = FlowDirection.RightToLeft;
  }

  private Control GetAdornedControl()
  {
    // The cast throws if the adorned element is not a Control.
    return (Control) this.AdornedElement;
  }

  protected override Visual GetVisualChild(int index)
  {
    // The index is ignored because the presenter is the only visual child.
    return (Visual) this.contentPresenter;
  }

  protected override int VisualChildrenCount
  {
    get
    {
      return 1;
    }
  }

  protected override Size MeasureOverride(Size constraint)
  {
    this.contentSize = this.GetAdornedControl().RenderSize;
    if (CueBannerService.GetAlignToEditor(this.GetAdornedControl()))
      this.contentSize = this.GetEditorBounds().Size;
    this.contentPresenter.Measure(this.contentSize);
    // The adorner itself always takes the control's full size, even when the content is sized to
    // the editor.
    return this.GetAdornedControl().RenderSize;
  }

  protected override Size ArrangeOverride(Size finalSize)
  {
    Point location = new Point(0.0, 0.0);
    if (CueBannerService.GetAlignToEditor(this.GetAdornedControl()))
      location = this.GetEditorBounds().Location;
    this.contentPresenter.Arrange(new Rect(location, this.contentSize));
    return finalSize;
  }

  private Rect GetEditorBounds()
  {
    // The ScrollViewer name comes from StringLookup. If that child or its FrameworkElement content
    // is missing, an empty rect at the origin is returned, so the banner measures to zero size.
    FrameworkElement frameworkElement = (VisualTreeUtilities.GetVisualChild((DependencyObject) this.GetAdornedControl(), StringLookup.GetString(1975058188)) as ScrollViewer)?.Content as FrameworkElement;
    if (frameworkElement == null)
      return new Rect(0.0, 0.0, 0.0, 0.0);
    Point point = new Point(0.0, 0.0);
    // TranslatePoint maps the editor's top-left corner into the control's coordinates, giving the
    // banner's offset.
    return new Rect(frameworkElement.TranslatePoint(point, (UIElement) this.GetAdornedControl()), frameworkElement.RenderSize);
  }
}

/*
 * Adds attached-property switches that make a UIElement scroll its content automatically, either
 * while something is dragged over it or while a captured left-button mouse drag runs past its
 * edges. Turning a switch on creates one behavior instance, wires its handlers to the element and
 * keeps the instance in a private attached property, so turning the switch off can unhook the same
 * handlers. The drag and mouse handlers pass the pointer position to UpdateScrolling.
 * UpdateScrolling finds the IScrollInfo behind the event source, picks a step and a speed for each
 * axis, and starts or stops a 25 ms DispatcherTimer. On each tick the timer moves the offsets by
 * the stored steps, at a rate set by the speeds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Presentation.Utilities;

internal sealed class AutoScrollBehavior
{
  /// <summary>
  /// Resolved on the first UpdateScrolling call that finds one, then kept. Nothing in this class
  /// clears it, so later events reuse the same scroll target.
  /// </summary>
  private IScrollInfo scrollInfo;
  private DispatcherTimer timer;
  /// <summary>
  /// Counts ticks since the last horizontal move. The axis moves once this count reaches 20 minus
  /// its speed.
  /// </summary>
  private int horizontalTickCount;
  private int verticalTickCount;
  /// <summary>
  /// Speeds run from 0 to 20, capped from the pointer distance. At 0 the axis is idle; at 20 it
  /// moves on every tick.
  /// </summary>
  private int horizontalSpeed;
  private int verticalSpeed;
  /// <summary>
  /// Signed offset change applied on each move. Negative values scroll left or up.
  /// </summary>
  private int horizontalStep;
  private int verticalStep;

  /// <summary>
  /// Setting this true on a UIElement attaches drag-over auto scrolling, and setting it false
  /// detaches it. Elements that are not UIElements are ignored.
  /// </summary>
  public static readonly DependencyProperty DragDropAutoScrollingEnabledProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056353), typeof (bool), typeof (AutoScrollBehavior), new PropertyMetadata((object) false, new PropertyChangedCallback(AutoScrollBehavior.OnDragDropAutoScrollingEnabledChanged)));
  public static readonly DependencyProperty SelectionRegionAutoScrollingEnabledProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056322), typeof (bool), typeof (AutoScrollBehavior), new PropertyMetadata((object) false, new PropertyChangedCallback(AutoScrollBehavior.OnSelectionRegionAutoScrollingEnabledChanged)));
  /// <summary>
  /// NaN by default, which leaves the computed step unchanged. A value of 1 or more divides the
  /// vertical step.
  /// </summary>
  public static readonly DependencyProperty LineSizeForVerticalChangeProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056276), typeof (double), typeof (AutoScrollBehavior), new PropertyMetadata((object) double.NaN));
  public static readonly DependencyProperty LineSizeForHorizontalChangeProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056244), typeof (double), typeof (AutoScrollBehavior), new PropertyMetadata((object) double.NaN));
  /// <summary>
  /// Holds the instance created on enable, so the disable path can find it and remove the exact
  /// delegates it added.
  /// </summary>
  private static readonly DependencyProperty DragDropHandlerProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056214), typeof (AutoScrollBehavior), typeof (AutoScrollBehavior));
  private static readonly DependencyProperty SelectionRegionHandlerProperty = DependencyProperty.RegisterAttached(StringLookup.GetString(1975056182), typeof (AutoScrollBehavior), typeof (AutoScrollBehavior));

  public static bool GetDragDropAutoScrollingEnabled(DependencyObject d)
  {
    return (bool) d.GetValue(AutoScrollBehavior.DragDropAutoScrollingEnabledProperty);
  }

  public static void SetDragDropAutoScrollingEnabled(DependencyObject d, bool value)
  {
    d.SetValue(AutoScrollBehavior.DragDropAutoScrollingEnabledProperty, (object) value);
  }

  public static bool GetSelectionRegionAutoScrollingEnabled(DependencyObject d)
  {
    return (bool) d.GetValue(AutoScrollBehavior.SelectionRegionAutoScrollingEnabledProperty);
  }

  public static void SetSelectionRegionAutoScrollingEnabled(DependencyObject d, bool value)
  {
    d.SetValue(AutoScrollBehavior.SelectionRegionAutoScrollingEnabledProperty, (object) value);
  }

  public static double GetLineSizeForVerticalChange(DependencyObject d)
  {
    return (double) d.GetValue(AutoScrollBehavior.LineSizeForVerticalChangeProperty);
  }

  public static void SetLineSizeForVerticalChange(DependencyObject d, double value)
  {
    d.SetValue(AutoScrollBehavior.LineSizeForVerticalChangeProperty, (object) value);
  }

  public static double GetLineSizeForHorizontalChange(DependencyObject d)
  {
    return (double) d.GetValue(AutoScrollBehavior.LineSizeForHorizontalChangeProperty);
  }

  public static void SetLineSizeForHorizontalChange(DependencyObject d, double value)
  {
    d.SetValue(AutoScrollBehavior.LineSizeForHorizontalChangeProperty, (object) value);
  }

  private static void OnDragDropAutoScrollingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    UIElement uiElement = d as UIElement;
    if (uiElement == null)
      return;
    if ((bool) e.NewValue)
    {
      AutoScrollBehavior behavior = new AutoScrollBehavior();
      uiElement.PreviewDragEnter += new DragEventHandler(behavior.OnPreviewDragEnter);
      uiElement.PreviewDragLeave += new DragEventHandler(behavior.OnPreviewDragLeave);
      // Enter is also routed to the drag-over handler, subscribed after the stop handler. Entering
      // therefore resets state first, then scrolls at once if the pointer is already in a scroll
      // zone.
      uiElement.PreviewDragEnter += new DragEventHandler(behavior.OnPreviewDragOver);
      uiElement.PreviewDragOver += new DragEventHandler(behavior.OnPreviewDragOver);
      uiElement.SetValue(AutoScrollBehavior.DragDropHandlerProperty, (object) behavior);
    }
    else
    {
      // With no stored instance, nothing was attached and there is nothing to unhook.
      if (!(uiElement.GetValue(AutoScrollBehavior.DragDropHandlerProperty) is AutoScrollBehavior dragDropHandler))
        return;
      uiElement.PreviewDragEnter -= new DragEventHandler(dragDropHandler.OnPreviewDragEnter);
      uiElement.PreviewDragLeave -= new DragEventHandler(dragDropHandler.OnPreviewDragLeave);
      uiElement.PreviewDragEnter -= new DragEventHandler(dragDropHandler.OnPreviewDragOver);
      uiElement.PreviewDragOver -= new DragEventHandler(dragDropHandler.OnPreviewDragOver);
      uiElement.SetValue(AutoScrollBehavior.DragDropHandlerProperty, (object) null);
    }
  }

  private static void OnSelectionRegionAutoScrollingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    UIElement uiElement = d as UIElement;
    if (uiElement == null)
      return;
    if ((bool) e.NewValue)
    {
      AutoScrollBehavior behavior = new AutoScrollBehavior();
      // Selection scrolling depends on mouse capture. Moves count only while the element is
      // captured, and losing capture or releasing the button stops the timer.
      uiElement.IsMouseCapturedChanged += new DependencyPropertyChangedEventHandler(behavior.OnIsMouseCapturedChanged);
      uiElement.MouseMove += new MouseEventHandler(behavior.OnMouseMove);
      uiElement.MouseUp += new MouseButtonEventHandler(behavior.OnMouseUp);
      uiElement.SetValue(AutoScrollBehavior.SelectionRegionHandlerProperty, (object) behavior);
    }
    else
    {
      if (!(uiElement.GetValue(AutoScrollBehavior.SelectionRegionHandlerProperty) is AutoScrollBehavior selectionHandler))
        return;
      uiElement.IsMouseCapturedChanged -= new DependencyPropertyChangedEventHandler(selectionHandler.OnIsMouseCapturedChanged);
      uiElement.MouseMove -= new MouseEventHandler(selectionHandler.OnMouseMove);
      uiElement.MouseUp -= new MouseButtonEventHandler(selectionHandler.OnMouseUp);
      uiElement.SetValue(AutoScrollBehavior.SelectionRegionHandlerProperty, (object) null);
    }
  }

  private void OnPreviewDragEnter(object sender, DragEventArgs e)
  {
    this.StopScrolling();
  }

  private void OnPreviewDragLeave(object sender, DragEventArgs e)
  {
    this.StopScrolling();
  }

  private void OnPreviewDragOver(object sender, DragEventArgs e)
  {
    // The lambda lets UpdateScrolling ask for the position relative to whichever element it
    // resolves as the scroll target.
    this.UpdateScrolling((RoutedEventArgs) e, (Func<IInputElement, Point>) (target => e.GetPosition(target)));
  }

  private void OnIsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    if ((bool) e.NewValue)
      return;
    this.StopScrolling();
  }

  private void OnMouseMove(object sender, MouseEventArgs e)
  {
    UIElement uiElement = sender as UIElement;
    // Only a captured move with the left button held counts as a selection drag, so plain hovering
    // does not scroll.
    if (uiElement == null || !uiElement.IsMouseCaptured || e.LeftButton != MouseButtonState.Pressed)
      return;
    this.UpdateScrolling((RoutedEventArgs) e, (Func<IInputElement, Point>) (target => e.GetPosition(target)));
  }

  private void OnMouseUp(object sender, MouseButtonEventArgs e)
  {
    // Releasing another button while left is still held keeps scrolling going.
    if (e.LeftButton == MouseButtonState.Pressed)
      return;
    this.StopScrolling();
  }

  /// <summary>
  /// Recomputes the step and speed for each axis from the pointer position, then starts or stops
  /// the timer. Runs on every drag-over and every captured mouse move.
  /// </summary>
  private void UpdateScrolling(RoutedEventArgs args, Func<IInputElement, Point> getPosition)
  {
    if (this.scrollInfo == null)
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.GetVisualParentOrSelf<ScrollViewer>((DependencyObject) args.OriginalSource);
      if (scrollViewer != null)
      {
        // Walks up from the source through IScrollInfo ancestors and takes the first whose
        // ScrollOwner is that ScrollViewer. An inner IScrollInfo that belongs to another viewer is
        // skipped.
        for (IScrollInfo candidate = VisualTreeUtilities.GetVisualParentOrSelf<IScrollInfo>((DependencyObject) args.OriginalSource); candidate != null; candidate = VisualTreeUtilities.GetVisualParent<IScrollInfo>((DependencyObject) candidate, false))
        {
          if (candidate.ScrollOwner == scrollViewer)
          {
            this.scrollInfo = candidate;
            break;
          }
        }
      }
      // For a StackPanel, a WrapPanel or a virtualizing panel that is not an items host, a line
      // size of 1 is stored on the panel along its orientation. Other panels are left unchanged.
      if (this.scrollInfo is Panel panel)
      {
        Orientation? orientation = AutoScrollBehavior.GetOrientation(panel);
        if (orientation.HasValue)
        {
          if (orientation.Value == Orientation.Horizontal)
            AutoScrollBehavior.SetLineSizeForHorizontalChange((DependencyObject) panel, 1.0);
          else
            AutoScrollBehavior.SetLineSizeForVerticalChange((DependencyObject) panel, 1.0);
        }
      }
    }
    // If no scroll target was found, or it is not a UIElement, the method returns without starting
    // or stopping anything.
    if (!(this.scrollInfo is UIElement element))
      return;
    int hOffset = 0;
    int vOffset = 0;
    int hSpeed = 0;
    int vSpeed = 0;
    Point point = getPosition((IInputElement) element);
    if (this.scrollInfo.CanHorizontallyScroll)
    {
      int distance = 0;
      // pageStep is rendered pixels per viewport unit. It is 1 when the viewport is measured in
      // pixels and larger when the viewport counts items: 400 px over 20 units gives 20.
      double pageStep = element.RenderSize.Width / this.scrollInfo.ViewportWidth;
      // Zones are checked in order: left of the element, right of it, within 20 px of the left
      // edge, within 20 px of the right edge. The inner zones apply only to drag events, so a
      // mouse selection scrolls only once the pointer leaves the element. Each zone also requires
      // room to scroll that way.
      if (point.X < 0.0)
      {
        if (this.scrollInfo.HorizontalOffset > 0.0)
        {
          hOffset = -(int) pageStep;
          // distance is how far past the edge the pointer is; 8 px outside gives 8.
          distance = -(int) point.X;
        }
      }
      else if (point.X > element.RenderSize.Width)
      {
        if (this.scrollInfo.HorizontalOffset + this.scrollInfo.ViewportWidth < this.scrollInfo.ExtentWidth)
        {
          hOffset = (int) pageStep;
          distance = (int) (point.X - element.RenderSize.Width);
        }
      }
      else if (point.X <= 20.0)
      {
        if (args is DragEventArgs && this.scrollInfo.HorizontalOffset > 0.0)
        {
          hOffset = -(int) pageStep;
          // Inside the edge zone, distance grows toward the edge: at X = 5 it is 20 - 5 = 15.
          distance = 20 - (int) point.X;
        }
      }
      else if (element.RenderSize.Width - point.X <= 20.0 && args is DragEventArgs && this.scrollInfo.HorizontalOffset + this.scrollInfo.ViewportWidth < this.scrollInfo.ExtentWidth)
      {
        hOffset = (int) pageStep;
        distance = 20 - (int) (element.RenderSize.Width - point.X);
      }
      distance = (int) ((double) distance / 2.0 * 2.0);
      if (distance > 0)
      {
        // Speed is the distance capped at 20, so the farther out the pointer is, the faster it
        // scrolls.
        hSpeed = Math.Min(distance, 20);
        double lineSizeForHorizontalChange = AutoScrollBehavior.GetLineSizeForHorizontalChange((DependencyObject) element);
        if (!double.IsNaN(lineSizeForHorizontalChange) && lineSizeForHorizontalChange >= 1.0)
          hOffset /= (int) lineSizeForHorizontalChange;
        // A step smaller than a tenth of the viewport is raised to a tenth. With viewport width
        // 400 and step 1, 400 / 1 > 10, so the step becomes 40 with the same sign.
        if (this.scrollInfo.ViewportWidth / (double) Math.Abs(hOffset) > 10.0)
          hOffset = (int) (this.scrollInfo.ViewportWidth / 10.0) * (hOffset > 0 ? 1 : -1);
        // Keeps at least one unit of movement, with its sign, once scrolling is wanted.
        if (Math.Abs(hOffset) < 1)
          hOffset = hOffset > 0 ? 1 : -1;
      }
    }
    if (this.scrollInfo.CanVerticallyScroll)
    {
      int distance = 0;
      // Uses the same zones and step rules as the horizontal axis, applied to Y and to heights.
      double pageStep = element.RenderSize.Height / this.scrollInfo.ViewportHeight;
      if (point.Y < 0.0)
      {
        if (this.scrollInfo.VerticalOffset > 0.0)
        {
          vOffset = -(int) pageStep;
          distance = -(int) point.Y;
        }
      }
      else if (point.Y > element.RenderSize.Height)
      {
        if (this.scrollInfo.VerticalOffset + this.scrollInfo.ViewportHeight < this.scrollInfo.ExtentHeight)
        {
          vOffset = (int) pageStep;
          distance = (int) (point.Y - element.RenderSize.Height);
        }
      }
      else if (point.Y <= 20.0)
      {
        if (args is DragEventArgs && this.scrollInfo.VerticalOffset > 0.0)
        {
          vOffset = -(int) pageStep;
          distance = 20 - (int) point.Y;
        }
      }
      else if (element.RenderSize.Height - point.Y <= 20.0 && args is DragEventArgs && this.scrollInfo.VerticalOffset + this.scrollInfo.ViewportHeight < this.scrollInfo.ExtentHeight)
      {
        vOffset = (int) pageStep;
        distance = 20 - (int) (element.RenderSize.Height - point.Y);
      }
      distance = (int) ((double) distance / 2.0 * 2.0);
      if (distance > 0)
      {
        vSpeed = Math.Min(distance, 20);
        double verticalChange = AutoScrollBehavior.GetLineSizeForVerticalChange((DependencyObject) element);
        if (!double.IsNaN(verticalChange) && verticalChange >= 1.0)
          vOffset /= (int) verticalChange;
        if (this.scrollInfo.ViewportHeight / (double) Math.Abs(vOffset) > 10.0)
          vOffset = (int) (this.scrollInfo.ViewportHeight / 10.0) * (vOffset > 0 ? 1 : -1);
        if (Math.Abs(vOffset) < 1)
          vOffset = vOffset > 0 ? 1 : -1;
      }
    }
    // If either axis has a positive speed the timer keeps running; otherwise all scrolling state
    // is reset.
    if (hSpeed > 0 || vSpeed > 0)
      this.StartScrolling(hSpeed, vSpeed, hOffset, vOffset);
    else
      this.StopScrolling();
  }

  /// <summary>
  /// Creates the timer lazily at a 25 ms interval. New steps and speeds take effect on the next
  /// tick without restarting a running timer.
  /// </summary>
  private void StartScrolling(int hSpeed, int vSpeed, int hStep, int vStep)
  {
    if (this.timer == null)
    {
      this.timer = new DispatcherTimer();
      this.timer.Tick += new EventHandler(this.OnTimerTick);
      this.timer.Interval = TimeSpan.FromMilliseconds(25.0);
    }
    this.horizontalSpeed = hSpeed;
    this.verticalSpeed = vSpeed;
    this.horizontalStep = hStep;
    this.verticalStep = vStep;
    if (this.horizontalSpeed <= 0 && this.verticalSpeed <= 0)
    {
      this.StopScrolling();
    }
    else
    {
      if (this.timer.IsEnabled)
        return;
      this.timer.Start();
    }
  }

  /// <summary>
  /// Resets the counters along with speeds and steps, so the next start counts from zero.
  /// </summary>
  private void StopScrolling()
  {
    if (this.timer != null)
      this.timer.Stop();
    this.verticalTickCount = 0;
    this.horizontalTickCount = 0;
    this.verticalStep = 0;
    this.horizontalStep = 0;
    this.verticalSpeed = 0;
    this.horizontalSpeed = 0;
  }

  private void OnTimerTick(object sender, EventArgs e)
  {
    // Stopping here and restarting at the end makes the 25 ms wait begin only after this tick's
    // scrolling work.
    this.timer.Stop();
    int horizontalTicks = this.horizontalTickCount + 1;
    this.horizontalTickCount = horizontalTicks;
    // An axis moves once its count reaches 20 minus its speed: speed 8 moves every 12 ticks (300
    // ms), speed 20 moves every tick. An idle axis with speed 0 and step 0 still counts, and every
    // 20 ticks it sets an unchanged offset.
    if (horizontalTicks >= 20 - this.horizontalSpeed)
    {
      IScrollInfo info = this.scrollInfo;
      double horizontalOffset = info.HorizontalOffset;
      info.SetHorizontalOffset(horizontalOffset + (double) this.horizontalStep);
      this.horizontalTickCount = 0;
    }
    int verticalTicks = this.verticalTickCount + 1;
    this.verticalTickCount = verticalTicks;
    if (verticalTicks >= 20 - this.verticalSpeed)
    {
      IScrollInfo info = this.scrollInfo;
      double verticalOffset = info.VerticalOffset;
      info.SetVerticalOffset(verticalOffset + (double) this.verticalStep);
      this.verticalTickCount = 0;
    }
    this.timer.Start();
  }

  /// <summary>
  /// Returns the layout orientation for the listed panel types. Returns null for other panels and
  /// for virtualizing panels that host items.
  /// </summary>
  private static Orientation? GetOrientation(Panel panel)
  {
    if (panel is StackPanel stackPanel)
      return new Orientation?(stackPanel.Orientation);
    if (panel is WrapPanel wrapPanel)
      return new Orientation?(wrapPanel.Orientation);
    if (panel is VirtualizingStackPanel virtualizingStackPanel && !virtualizingStackPanel.IsItemsHost)
      return new Orientation?(virtualizingStackPanel.Orientation);
    if (panel is VirtualizingWrapPanel virtualizingWrapPanel && !virtualizingWrapPanel.IsItemsHost)
      return new Orientation?(virtualizingWrapPanel.Orientation);
    Orientation? nullable = new Orientation?();
    return nullable;
  }
}

/*
 * Mirrors a UserControl's border thickness, background and border brush onto an inner text box.
 * RegisterCoercion<T> overrides the metadata of these three Control properties for T, adding a
 * coerce callback to each. Each callback passes the incoming value to ApplyToHost, which reaches
 * the text box only when the control implements ITextBoxHost. Border thickness is then forced to
 * zero on the outer control, while the two brushes keep their value on both controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

internal static class ControlBorderCoercion
{
  /// <summary>
  /// Any exception from OverrideMetadata is swallowed, so a second call for the same T, which WPF
  /// rejects, does nothing.
  /// </summary>
  public static void RegisterCoercion<T>() where T : UserControl
  {
    try
    {
      FrameworkPropertyMetadata borderThicknessMetadata = new FrameworkPropertyMetadata();
      borderThicknessMetadata.CoerceValueCallback = new CoerceValueCallback(ControlBorderCoercion.CoerceBorderThicknessValue);
      Control.BorderThicknessProperty.OverrideMetadata(typeof (T), (PropertyMetadata) borderThicknessMetadata);
      FrameworkPropertyMetadata backgroundMetadata = new FrameworkPropertyMetadata();
      backgroundMetadata.CoerceValueCallback = new CoerceValueCallback(ControlBorderCoercion.CoerceBackgroundValue);
      Control.BackgroundProperty.OverrideMetadata(typeof (T), (PropertyMetadata) backgroundMetadata);
      FrameworkPropertyMetadata borderBrushMetadata = new FrameworkPropertyMetadata();
      borderBrushMetadata.CoerceValueCallback = new CoerceValueCallback(ControlBorderCoercion.CoerceBorderBrushValue);
      Control.BorderBrushProperty.OverrideMetadata(typeof (T), (PropertyMetadata) borderBrushMetadata);
    }
    catch (Exception ex)
    {
    }
  }

  /// <summary>
  /// Controls that are not an ITextBoxHost are skipped, so the property still takes its coerced
  /// value on the outer control.
  /// </summary>
  private static void ApplyToHost(DependencyObject d, object value, ControlBorderCoercion.ValueApplier apply)
  {
    ITextBoxHost host = d as ITextBoxHost;
    if (host == null)
      return;
    apply(host, value);
  }

  private static void ApplyBorderThickness(ITextBoxHost host, object value)
  {
    // Values of the wrong type are ignored, for example null, so the text box keeps its current
    // value.
    if (!(value is Thickness))
      return;
    host.GetTextBox().BorderThickness = (Thickness) value;
  }

  private static void ApplyBackground(ITextBoxHost host, object value)
  {
    if (!(value is Brush))
      return;
    host.GetTextBox().Background = (Brush) value;
  }

  private static void ApplyBorderBrush(ITextBoxHost host, object value)
  {
    if (!(value is Brush))
      return;
    host.GetTextBox().BorderBrush = (Brush) value;
  }

  /// <summary>
  /// The outer control always reports Thickness(0), so only the inner text box shows the requested
  /// border.
  /// </summary>
  public static object CoerceBorderThicknessValue(DependencyObject d, object baseValue)
  {
    ControlBorderCoercion.ApplyToHost(d, baseValue, new ControlBorderCoercion.ValueApplier(ControlBorderCoercion.ApplyBorderThickness));
    return (object) new Thickness(0.0);
  }

  /// <summary>
  /// The brush is copied to the text box and also kept unchanged on the outer control.
  /// </summary>
  public static object CoerceBackgroundValue(DependencyObject d, object baseValue)
  {
    ControlBorderCoercion.ApplyToHost(d, baseValue, new ControlBorderCoercion.ValueApplier(ControlBorderCoercion.ApplyBackground));
    return baseValue;
  }

  public static object CoerceBorderBrushValue(DependencyObject d, object baseValue)
  {
    ControlBorderCoercion.ApplyToHost(d, baseValue, new ControlBorderCoercion.ValueApplier(ControlBorderCoercion.ApplyBorderBrush));
    return baseValue;
  }

  private delegate void ValueApplier(ITextBoxHost host, object value);
}

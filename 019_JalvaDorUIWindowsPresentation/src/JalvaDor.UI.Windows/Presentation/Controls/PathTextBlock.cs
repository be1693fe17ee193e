/*
 * Lays out a single string as up to MaxLines centered rows and draws it, optionally on top of a
 * rounded outline shape built around the rows. MeasureOverride calls GenerateSegments to break the
 * text at word boundaries into TextLine rows and stores them in the segments field. When the row
 * limit is reached, TrimText cuts the final row in the middle and joins the two parts with "...".
 * ArrangeOverride reads that final row to publish IsPathTrimmed, and OnRender draws the stored
 * rows, so measuring must run before the other two. RenderTextHighlighting merges rows that sit
 * close together into boxes and unions them, with joint shapes, into one geometry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Xml.Linq;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    public class PathTextBlock : TextBlockBase
    {
        /// <summary>
        /// One box of the highlight outline. It covers one or more consecutive rows merged by
        /// RenderTextHighlighting, and its flags decide whether GetGeometry adds joint shapes at
        /// its top or bottom.
        /// </summary>
        private sealed class HighlightSegment
        {
            public Rect selectionBoxRect;
            /// <summary>
            /// True when this box is wider than the box emitted before it. The first box always
            /// gets true, because the previous width starts at 0 and every box is at least 14 wide.
            /// </summary>
            public Boolean isStart;
            /// <summary>
            /// True when this box is wider than the row that follows it, and always true for the
            /// final box. A false value means a bottom joint is drawn.
            /// </summary>
            public Boolean isEnd;
        }
        /// <summary>
        /// One laid-out row: its text, its measured size (width of the kept characters, height of
        /// one line) and the trim marker.
        /// </summary>
        private sealed class TextLine
        {
            public string value;
            public Size size;
            /// <summary>
            /// This is -1 for every row except a last row shortened by TrimText, where it holds the
            /// position of "..." inside value. ArrangeOverride tests it for &gt;= 0.
            /// </summary>
            public int charStartIndex;
        }

        #region Private Fields

        /// <summary>
        /// Rows produced by the latest MeasureOverride. The field is null until the first measure,
        /// which ArrangeOverride and OnRender both check.
        /// </summary>
        private TextLine[] segments;

        #endregion Private Fields

        #region Constructors

        public PathTextBlock()
        {

        }

        #endregion Constructors

        #region Public Dependency Properties

        /// <summary>
        ///     TextHighlightBrush attached property.
        ///     Type: System.Windows.Media.Brush
        /// </summary>
        public static readonly DependencyProperty TextHighlightBrushProperty =
            DependencyProperty.RegisterAttached(
                "TextHighlightBrush", typeof(Brush), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits |
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        ///     TextHighlightBorderBrush attached property.
        ///     Type: System.Windows.Media.Brush
        /// </summary>
        public static readonly DependencyProperty TextHighlightBorderBrushProperty =
            DependencyProperty.RegisterAttached(
                "TextHighlightBorderBrush", typeof(Brush), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits |
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        ///     IsTextHighlightEnabled attached property.
        ///     This property determines if the text's geometry is used to highlight the text.
        ///     Type: System.Boolean
        /// </summary>
        public static readonly DependencyProperty IsTextHighlightEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsTextHighlightEnabled", typeof(bool), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(
                   true,
                   FrameworkPropertyMetadataOptions.AffectsRender |
                   FrameworkPropertyMetadataOptions.Inherits |
                   FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        /// <summary>
        /// DependencyProperty for <see cref="TextOpacity" /> property.
        /// </summary>
        public static readonly DependencyProperty TextOpacityProperty =
            DependencyProperty.Register(
                "TextOpacity", typeof(double), typeof(PathTextBlock),
                new PropertyMetadata(1d));

        /// <summary>
        /// DependencyProperty for <see cref="MinLines" /> property.
        /// </summary>
        public static readonly DependencyProperty MinLinesProperty =
            DependencyProperty.Register(
                "MinLines", typeof(int), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(
                    0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    null,
                    new CoerceValueCallback(OnCoerceMinLines)));

        /// <summary>
        /// Negative values become 0, so the minimum height computed in MeasureOverride is never
        /// negative.
        /// </summary>
        private static object OnCoerceMinLines(DependencyObject d, object e)
        {
            if ((int)e < 0)
            {
                return 0;
            }
            return e;
        }

        /// <summary>
        /// DependencyProperty for <see cref="MaxLines" /> property.
        /// </summary>
        public static readonly DependencyProperty MaxLinesProperty =
            DependencyProperty.Register(
                "MaxLines", typeof(int), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(
                    2,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    null,
                    new CoerceValueCallback(OnCoerceMaxLines)));

        /// <summary>
        /// Values below 1 become 1, so there is always a row index (MaxLines - 1) that
        /// GenerateSegments can treat as the last row.
        /// </summary>
        private static object OnCoerceMaxLines(DependencyObject d, object e)
        {
            if ((int)e < 1)
            {
                return 1;
            }
            return e;
        }

        /// <summary>
        /// DependencyProperty for property <see cref="IsPathTrimmed" />.
        /// </summary>
        public static DependencyProperty IsPathTrimmedProperty
        {
            get { return isPathTrimmedPropertyKey.DependencyProperty; }
        }

        /// <summary>
        /// Registered read-only: outside code can only read IsPathTrimmed, and the value is written
        /// only through this key in SetIsTrimmed.
        /// </summary>
        private static readonly DependencyPropertyKey isPathTrimmedPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "IsPathTrimmed", typeof(bool), typeof(PathTextBlock),
                new FrameworkPropertyMetadata(false));

        #endregion Public Dependency Properties

        #region Attached Methods

        /// <summary>
        /// Get TextHighlightBrush attached property, which is used to set brush responsible to render geometry created from text.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Brush instance</param>
        public static void SetTextHighlightBrush(DependencyObject element, Brush value)
        {
            // A null element throws ArgumentNullException here and in every other attached getter
            // and setter of this class, rather than a NullReferenceException from SetValue.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PathTextBlock.TextHighlightBrushProperty, value);
        }

        /// <summary>
        /// Get TextHighlightBrush attached property, which is used to set brush responsible to render geometry created from text.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Brush instance</returns>
        public static Brush GetTextHighlightBrush(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Brush)element.GetValue(PathTextBlock.TextHighlightBrushProperty);
        }

        /// <summary>
        /// Get TextHighlightBorderBrush attached property, which is used to set brush responsible to its outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Brush instance</param>
        public static void SetTextHighlightBorderBrush(DependencyObject element, Brush value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PathTextBlock.TextHighlightBorderBrushProperty, value);
        }

        /// <summary>
        /// Get TextHighlightBorderBrush attached property, which is used to set brush responsible to its outline.
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Brush instance</returns>
        public static Brush GetTextHighlightBorderBrush(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Brush)element.GetValue(PathTextBlock.TextHighlightBorderBrushProperty);
        }

        /// <summary>
        /// Create geometry from text
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <param name="value">Boolean value defining creation of the geometry</param>
        public static void SetIsTextHighlightEnabled(DependencyObject element, Boolean value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PathTextBlock.IsTextHighlightEnabledProperty, value);
        }

        /// <summary>
        /// Create geometry from text
        /// </summary>
        /// <param name="element">DependencyObject with property defined.</param>
        /// <returns>Boolean value defining creation of the geometry</returns>
        public static Boolean GetIsTextHighlightEnabled(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(PathTextBlock.IsTextHighlightEnabledProperty);
        }

        #endregion Attached Methods

        #region Public Properties

        /// <summary>
        ///     Brush responsible for rendering Selection Geometry.
        /// </summary>
        public Brush TextHighlightBrush
        {
            // The instance properties read and write the same inheriting attached registrations,
            // so a value set on an ancestor reaches this control unless one is set locally.
            get
            {
                return (Brush)GetValue(TextHighlightBrushProperty);
            }
            set
            {
                SetValue(TextHighlightBrushProperty, value);
            }
        }

        /// <summary>
        ///     Brush responsible for rendering Selection Geometry.
        /// </summary>
        public Brush TextHighlightBorderBrush
        {
            get
            {
                return (Brush)GetValue(TextHighlightBorderBrushProperty);
            }
            set
            {
                SetValue(TextHighlightBorderBrushProperty, value);
            }
        }

        /// <summary>
        ///     Defines if Text is rendered using Geometry. Uses Attach Property.
        /// </summary>
        public Boolean IsTextHighlightEnabled
        {
            get
            {
                return (Boolean)GetValue(IsTextHighlightEnabledProperty);
            }
            set
            {
                SetValue(IsTextHighlightEnabledProperty, value);
            }
        }

        /// <summary>
        ///     The <see cref="TextOpacity" /> property specifies the opacity literal
        ///     value applied to text itself. This property does not affect geometry created by
        ///     <see cref="IsTextHighlightEnabled" /> property.
        /// </summary>
        public double TextOpacity
        {
            get
            {
                return (double)GetValue(TextOpacityProperty);
            }
            set
            {
                SetValue(TextOpacityProperty, value);
            }
        }

        /// <summary>
        /// The <see cref="MinLines" /> property specifies the min number of lines.
        /// </summary>
        public int MinLines
        {
            get
            {
                return (int)GetValue(MinLinesProperty);
            }
            set
            {
                SetValue(MinLinesProperty, value);
            }
        }

        /// <summary>
        ///     The <see cref="MaxLines" /> property specifies the max number of lines.
        /// </summary>
        public int MaxLines
        {
            get
            {
                return (int)GetValue(MaxLinesProperty);
            }
            set
            {
                SetValue(MaxLinesProperty, value);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the text is currently trimmed.
        /// </summary>
        public bool IsPathTrimmed
        {
            get
            {
                return (bool)GetValue(IsPathTrimmedProperty);
            }
        }

        /// <summary>
        /// Set whether the text is trimmed.
        /// </summary>
        /// <param name="trimmed">Whether the text is trimmed.</param>
        private void SetIsTrimmed(Boolean trimmed)
        {
            // Called only from ArrangeOverride, once per arrange pass.
            SetValue(isPathTrimmedPropertyKey, trimmed);
        }

        #endregion Public Properties

        #region Measure

        /// <summary>
        /// Measure control.
        /// </summary>
        /// <param name="availableSize">Available constrain size.</param>
        /// <returns>Size desired.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Padding and the highlight extension are removed from the space handed to
            // GenerateSegments and added back afterwards. Rows therefore wrap inside the content
            // area while the desired size still covers the outline.
            Thickness padding = Padding;
            Size paddingSize = new Size(padding.Left + padding.Right, padding.Top + padding.Bottom);
            Double highlightExtend = 0.0;
            if (IsTextHighlightEnabled)
            {
                // This is 7 units on each side, matching the horizontal expansion applied to each
                // row box in RenderTextHighlighting.
                highlightExtend = 7;
            }

            // Example: available width 200, padding 4 left and right, highlight on: rows may use
            // 200 - (8 + 14) = 178. Both dimensions are clamped at 0, so a tiny slot never yields
            // a negative width.
            availableSize = new Size(
                Math.Max(0.0, availableSize.Width - (paddingSize.Width + highlightExtend * 2)),
                Math.Max(0.0, availableSize.Height - paddingSize.Height));

            Size constructedSize = new Size();

            // The rows are laid out again on every measure. The desired size is the widest row by
            // the sum of the row heights.
            segments = GenerateSegments(availableSize);
            if (segments.Length > 0)
            {
                foreach (TextLine segment in segments)
                {
                    constructedSize.Width = Math.Max(constructedSize.Width, segment.size.Width);
                    constructedSize.Height += segment.size.Height;
                }
            }

            // MinLines is applied as one line height (typeface height times FontSize) per line, so
            // short text still reserves that many rows. MinLines 0 leaves the height unchanged.
            Double minHeight = GetFormattedText().GetGlyphTypeface().Height * (FontSize) * MinLines;
            if(constructedSize.Height < minHeight)
            {
                constructedSize.Height = minHeight;
            }

            // add padding and extended space for geometry
            constructedSize.Width += paddingSize.Width;
            constructedSize.Width += highlightExtend * 2;
            constructedSize.Height += paddingSize.Height;

            return constructedSize;
        }

        /// <summary>
        /// Arrange control.
        /// </summary>
        /// <param name="finalSize">Available size did not get trimmed.</param>
        /// <returns>Final size did not get trimmed.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Boolean isPathTrimmed = false;

            if ((segments != null) && (segments.Length > 0))
            {
                // Trimming is judged from the final row only. TrimText gives that row a
                // non-negative charStartIndex, while untrimmed rows keep -1. With no segments the
                // property is reset to false.
                isPathTrimmed = (segments[segments.Length - 1].charStartIndex >= 0);
            }

            SetIsTrimmed(isPathTrimmed);

            return base.ArrangeOverride(finalSize);
        }

        #endregion Measure

        #region Render

        protected override void OnRender(DrawingContext drawingContext)
        {
            // render background
            Brush background = Background;
            // The background covers the full render size, padding included, and is drawn first so
            // the highlight and the text sit on top of it.
            if (background != null)
            {
                drawingContext.DrawRectangle(background, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));
            }

            // segments may not be initialized if text is never measured - then don't draw text
            // even if we could, size isn't poperly initialized for arranging it
            if ((segments == null) || (segments.Length == 0))
            {
                return;
            }

            Thickness padding = Padding;
            Point origin = new Point(padding.Left, padding.Top);
            Size renderSize = RenderSize;
            renderSize.Width -= padding.Left + padding.Right;
            renderSize.Height -= padding.Top + padding.Bottom;

            // draw text geometry highlighting
            if (IsTextHighlightEnabled)
            {
                // The highlight is drawn before the text so glyphs paint over the filled shape. It
                // uses the padded origin and size, the same frame as the text rows.
                RenderTextHighlighting(origin, renderSize, segments, drawingContext);
            }

            TextMeasurementCache textFormatter = GetFormattedText();
            // Flow direction comes from the measurement cache, because the FormattedText below is
            // always built left-to-right.
            bool isRtl = textFormatter.GetFlowDirection() == FlowDirection.RightToLeft;

            // set text opacity
            Double textOpacity = TextOpacity;
            if (textOpacity != 1.0)
            {
                // Opacity is pushed only around the text loop, so TextOpacity never fades the
                // background or the highlight. The matching Pop is at the end of the method.
                drawingContext.PushOpacity(textOpacity);
            }

            // draw text value for each line (segment)
            foreach (TextLine segment in segments)
            {
                // Each row is formatted on its own from its stored substring, so characters that
                // GenerateSegments or TrimText removed are not drawn.
                FormattedText ft = new FormattedText(segment.value,
                                                     CultureInfo.CurrentCulture,
                                                     FlowDirection.LeftToRight,
                                                     textFormatter.GetTypeface(),
                                                     FontSize,
                                                     Foreground,
                                                     null,
                                                     TextOptions.GetTextFormattingMode(this));

                Point rowOrigin = origin;
                // Centers the row horizontally. Example: content width 178 and a row 50 wide give
                // an offset of 64.
                rowOrigin.X += (renderSize.Width - segment.size.Width) / 2;

                // For right-to-left text, a Horizontal inversion over the content width and row
                // height is requested from PixelSnapping. A null transform means the row is drawn
                // as is.
                InvertAxes invertAxe = isRtl ? InvertAxes.Horizontal : InvertAxes.None;
                MatrixTransform transform = PixelSnapping.CreateInvertTransform(invertAxe, renderSize.Width, segment.size.Height);
                if (transform == null)
                {
                    drawingContext.DrawText(ft, rowOrigin);
                }
                else
                {
                    // Push and Pop are paired in try/finally so an exception in DrawText does not
                    // leave the transform on the context stack.
                    drawingContext.PushTransform(transform);
                    try
                    {
                        drawingContext.DrawText(ft, rowOrigin);
                    }
                    finally
                    {
                        drawingContext.Pop();
                    }
                }

                // next row
                origin.Y += segment.size.Height;
            }

            // Matches the PushOpacity above; the same condition keeps the stack balanced.
            if (textOpacity != 1.0)
            {
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Rebuilds the outline on each render. Row boxes are centered like the text and widened 7
        /// units per side, then merged into HighlightSegment boxes. These are unioned with joint
        /// shapes into a single geometry, filled with TextHighlightBrush and stroked with
        /// TextHighlightBorderBrush.
        /// </summary>
        private void RenderTextHighlighting(Point origin, Size renderSize, TextLine[] segments, DrawingContext drawingContext)
        {
            // nothing to draw
            if ((segments == null) || (segments.Length == 0))
            {
                return;
            }

            // get brushes
            Brush textHighlightBrush = TextHighlightBrush;
            Brush textHighlightBorderBrush = TextHighlightBorderBrush;

            // get out if nothing to draw
            if ((textHighlightBrush == null) && (textHighlightBorderBrush == null))
            {
                // With both brushes null nothing would be visible, so no geometry is built.
                return;
            }

            // Rows whose left edges differ by less than this many units are merged into one box.
            Double distanceThreshold = 17;

            List<HighlightSegment> pathSegments = new List<HighlightSegment>();
            Boolean isStarted = false;
            Rect firstSegmentRect = new Rect();
            Double lastSegmentWidth = 0.0;

            // create geometries from segment
            foreach (TextLine segment in segments)
            {
                // get segment's rectangle
                Rect segmentRect = new Rect(origin.X + (renderSize.Width - segment.size.Width) / 2,
                                            origin.Y,
                                            segment.size.Width,
                                            segment.size.Height);

                // expand horizontal padding
                segmentRect.X -= 7;
                segmentRect.Width += 2 * 7;
                
                // set next origin
                origin.Y = segmentRect.Bottom;

                if(isStarted == false)
                {
                    firstSegmentRect = segmentRect;
                    isStarted = true;
                }
                else if(Math.Abs(firstSegmentRect.X - segmentRect.X) < distanceThreshold)
                {
                    // When the rows are close enough, the box grows down by this row's height and
                    // takes this row's left edge and width if it is wider. Example with content
                    // width 178: rows 100 and 90 wide give boxes at X 32 (width 114) and X 37
                    // (width 104). The gap of 5 is below 17, so one box of width 114 covers both.
                    firstSegmentRect.Height += segmentRect.Height;
                    if(segmentRect.Width > firstSegmentRect.Width)
                    {
                        firstSegmentRect.X = segmentRect.X;
                        firstSegmentRect.Width = segmentRect.Width;
                    }
                }
                else
                {
                    // When the rows are too far apart, the current box is emitted and this row
                    // opens a new one. Example: a following row 60 wide sits at X 52, 20 away from
                    // 32, so the 114-wide box is emitted with isStart true (114 > 0) and isEnd
                    // true (114 > 74).
                    HighlightSegment pathSegment = new HighlightSegment();
                    pathSegment.selectionBoxRect = firstSegmentRect;
                    pathSegment.isStart = (firstSegmentRect.Width > lastSegmentWidth);
                    pathSegment.isEnd = (firstSegmentRect.Width > segmentRect.Width);
                    pathSegments.Add(pathSegment);

                    // Remembered so the next emitted box can compare against it for isStart.
                    lastSegmentWidth = firstSegmentRect.Width;
                    firstSegmentRect = segmentRect;
                }
            }

            // Emits the box still open after the loop. isStarted is false only when there are no
            // rows, which the check at the top already excludes.
            if (isStarted)
            {
                HighlightSegment pathSegment = new HighlightSegment();
                pathSegment.selectionBoxRect = firstSegmentRect;
                pathSegment.isStart = (firstSegmentRect.Width > lastSegmentWidth);
                pathSegment.isEnd = true;
                pathSegments.Add(pathSegment);
            }

            // get count
            if (pathSegments.Count <= 0)
            {
                return;
            }

            // pen for outline
            Pen pen = new Pen(textHighlightBorderBrush, 1);

            // build combined geometry from all segments
            CombinedGeometry mainCg = new CombinedGeometry();
            mainCg.GeometryCombineMode = GeometryCombineMode.Union;

            // mainCg is the root of a right-nested chain of unions. The first geometry goes into
            // Geometry1. Each middle one goes into Geometry1 of a new CombinedGeometry hung on the
            // previous Geometry2, and the last goes into the innermost Geometry2. A single box
            // leaves Geometry2 unset.
            CombinedGeometry cg = mainCg;
            for (int i = 0; i < pathSegments.Count; i++)
            {
                HighlightSegment pathSegment = pathSegments[i];
                Rect segmentRect = pathSegment.selectionBoxRect;

                Boolean hasTopJoint = false;
                // A top joint is added to every box except the first when it is not wider than the
                // box above. A bottom joint is added to every box that is not wider than the row
                // below it.
                if ((i > 0) && (!pathSegment.isStart))
                {
                    hasTopJoint = true;
                }

                Boolean hasBottomJoint = false;
                if (!pathSegment.isEnd)
                {
                    hasBottomJoint = true;
                }

                // create geometry
                Geometry geometry = GetGeometry(segmentRect, hasTopJoint, hasBottomJoint);

                // create union
                if ((cg.Geometry1 == null) || (cg.Geometry1.IsEmpty()))
                {
                    cg.Geometry1 = geometry;
                }
                else if (i == (pathSegments.Count - 1))
                {
                    // The last geometry closes the chain; break ends the loop, which would end
                    // here anyway.
                    cg.Geometry2 = geometry;
                    break;
                }
                else
                {
                    CombinedGeometry cg2 = new CombinedGeometry();
                    cg2.GeometryCombineMode = GeometryCombineMode.Union;
                    cg2.Geometry1 = geometry;
                    cg.Geometry2 = cg2;
                    cg = cg2;
                }
            }

            // use guidelines for pen
            GuidelineSet gs = null;
            // With SnapsToDevicePixels set, guidelines are pushed at the outline's bounds and
            // popped after drawing. They are shifted by half the 1-unit pen width horizontally and
            // by a fixed fraction vertically.
            if (this.SnapsToDevicePixels)
            {
                Rect bounds = mainCg.Bounds;
                Double penWidthHalf = 0.5;
                Double alignment = 0.47619047619047616;
                gs = new GuidelineSet();
                gs.GuidelinesX.Add(bounds.Left + penWidthHalf);
                gs.GuidelinesX.Add(bounds.Right + penWidthHalf);
                gs.GuidelinesY.Add(bounds.Top + alignment);
                gs.GuidelinesY.Add(bounds.Bottom + alignment);

                drawingContext.PushGuidelineSet(gs);
            }

            // draw geometry with brushes
            drawingContext.DrawGeometry(textHighlightBrush, pen, mainCg);
            if (gs != null)
            {
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Create geometry from inputs.
        /// </summary>
        /// <param name="segmentRect">The rectangle.</param>
        /// <param name="hasTopJoint">Specify whether top left arcs will turn into causal joints.</param>
        /// <param name="hasBottomJoint">Specify whether bottom left details will turn into causal joints.</param>
        /// <returns>Geometry representing text's highlight.</returns>
        private Geometry GetGeometry(Rect segmentRect, bool hasTopJoint, bool hasBottomJoint)
        {
            // A box with a joint is stretched 7 units past that edge (upward for a top joint,
            // downward for a bottom one), then its corners are rounded with radius 7. A box
            // without joints is returned as that plain rounded rectangle.
            Rect rect = segmentRect;
            if (hasTopJoint)
            {
                rect.Y -= 7;
                rect.Height += 7;
            }
            if (hasBottomJoint)
            {
                rect.Height += 7;
            }

            RectangleGeometry rgMain = new RectangleGeometry(rect, 7, 7);
            if (!hasTopJoint && !hasBottomJoint)
            {
                return rgMain;
            }

            // Joint shapes are placed on the unstretched segmentRect edges and unioned with the
            // rounded rectangle. When both exist, they are unioned with each other first.
            CombinedGeometry mainCg = new CombinedGeometry();
            mainCg.GeometryCombineMode = GeometryCombineMode.Union;
            mainCg.Geometry1 = rgMain;

            Geometry topCg = null;
            if (hasTopJoint)
            {
                topCg = GetTopGeometry(segmentRect);
            }

            Geometry bottomCg = null;
            if (hasBottomJoint)
            {
                bottomCg = GetBottomGeometry(segmentRect);
            }

            // combine geometries from arcs
            if ((topCg != null) && (bottomCg != null))
            {
                CombinedGeometry cg = new CombinedGeometry();
                cg.GeometryCombineMode = GeometryCombineMode.Union;
                cg.Geometry1 = topCg;
                cg.Geometry2 = bottomCg;
                mainCg.Geometry2 = cg;
            }
            else if (topCg != null)
            {
                mainCg.Geometry2 = topCg;
            }
            else if (bottomCg != null)
            {
                mainCg.Geometry2 = bottomCg;
            }

            return mainCg;
        }

        /// <summary>
        /// Builds the top-edge joint by reusing the bottom-edge shape. The vertical flip maps its y
        /// range -4..1 to 4..-1, and the translation moves it to the box's top-left corner, so it
        /// spans from 1 unit above to 4 units below the top edge.
        /// </summary>
        private Geometry GetTopGeometry(Rect segmentRect)
        {
            TransformCollection transforms = new TransformCollection();
            transforms.Add(new ScaleTransform(1, -1)); // used instead creating new shapes from scratch
            transforms.Add(new TranslateTransform(segmentRect.Left, segmentRect.Top));
            TransformGroup group = new TransformGroup();
            group.Children = transforms;

            Geometry geometry = GetJointGeometry(segmentRect);
            geometry.Transform = group;
            return geometry;
        }

        private Geometry GetBottomGeometry(Rect segmentRect)
        {
            Geometry geometry = GetJointGeometry(segmentRect);
            // Places the strip's local origin at the bottom-left corner, so it spans from 4 units
            // above to 1 unit below the bottom edge and reaches up to 5 units past each side.
            geometry.Transform = new TranslateTransform(segmentRect.Left, segmentRect.Bottom);
            return geometry;
        }

        /// <summary>
        /// Gets modified geometry from path figure.
        /// </summary>
        /// <param name="segmentRect">The rectangle.</param>
        /// <returns>Joint geometry.</returns>
        private Geometry GetJointGeometry(Rect segmentRect)
        {
            // create path geometry
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            // The closed figure uses coordinates local to the box's left end. It starts at (-5,
            // 0), curves up to (0, -4), runs along y = -4 to the box width, curves out to (width +
            // 5, 0), drops to y = 1 and returns to x = -3. Each call returns a new geometry
            // because the caller assigns its Transform.
            BezierSegment bezierSegmentOnLeft = new BezierSegment();
            bezierSegmentOnLeft.Point1 = new Point(-3, -1);
            bezierSegmentOnLeft.Point2 = new Point(-1, -2);
            bezierSegmentOnLeft.Point3 = new Point(0, -4);
            pathSegmentCollection.Add(bezierSegmentOnLeft);

            LineSegment topLineSegment = new LineSegment();
            topLineSegment.Point = new Point(segmentRect.Width, -4);
            pathSegmentCollection.Add(topLineSegment);

            BezierSegment bezierSegmentOnRight = new BezierSegment();
            bezierSegmentOnRight.Point1 = new Point(segmentRect.Width + 1, -2);
            bezierSegmentOnRight.Point2 = new Point(segmentRect.Width + 2, -1);
            bezierSegmentOnRight.Point3 = new Point(segmentRect.Width + 5, 0);
            pathSegmentCollection.Add(bezierSegmentOnRight);

            LineSegment rightLineSegment = new LineSegment();
            rightLineSegment.Point = new Point(segmentRect.Width + 5, 1);
            pathSegmentCollection.Add(rightLineSegment);

            LineSegment bottomLineSegment = new LineSegment();
            bottomLineSegment.Point = new Point(-3, 1);
            pathSegmentCollection.Add(bottomLineSegment);

            PathFigure pf = new PathFigure()
            {
                Segments = pathSegmentCollection,
                StartPoint = new Point(-5, 0),
                IsClosed = true
            };

            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pf);
            return new PathGeometry() { Figures = pathFigureCollection };
        }

        /// <summary>
        /// Generate segments from Control for GUI to format.
        /// </summary>
        /// <param name="Size">Available size.</param>
        /// <returns>Array of segments.</returns>
        private TextLine[] GenerateSegments(Size Size)
        {
            // Walks the text one character at a time, adding widths from the measurement cache
            // until a character would push the row past Size.Width. The row is then cut before the
            // current word if that word began after the row start, otherwise before the
            // overflowing character. The row at index MaxLines - 1 is trimmed instead and stops
            // the walk, and whatever remains after the loop becomes the last row.
            TextMeasurementCache textFormatter = GetFormattedText();
            List<TextLine> segments = new List<TextLine>();

            int lineStartCharIndex = 0;
            String text = Text;
            double fontSize = FontSize;

            Dictionary<int, Double> widths = new Dictionary<int, double>();

            double lineWidth = 0.0;
            // Index where the current word began, or -1 while on whitespace.
            int wordStartCharIndex = -1;
            // Width of the current word's characters added to the row so far; reset on each
            // whitespace.
            double spaceWidth = 0.0;
            // Set after a row breaks on whitespace, so the next kept character becomes the new row
            // start.
            bool isFirstCharInRow = false;

            for (int i = 0; i < text.Length; i++)
            {
                bool isWhiteSpace = char.IsWhiteSpace(text[i]);
                if (isWhiteSpace)
                {
                    spaceWidth = 0.0;
                    wordStartCharIndex = -1;
                    if ((segments.Count > 0) && (lineWidth == 0.0))
                    {
                        // on empty strings: skip char - to not show segments with space char
                        continue;
                    }
                }
                else
                {
                    if (wordStartCharIndex < 0)
                    {
                        wordStartCharIndex = i;
                    }
                }

                // Leading whitespace was already skipped above, so the first character to reach
                // this point starts the new row.
                if (isFirstCharInRow)
                {
                    // skip whitespace char at the beginning of row
                    isFirstCharInRow = false;
                    lineStartCharIndex = i;
                }

                double charWidth = textFormatter.GetCharWidthAtIndex(i);
                widths[i] = charWidth;

                double newLineWidth = lineWidth + charWidth;

                // The lineStartCharIndex < i check makes every row keep at least one character,
                // even when a single character is wider than Size.Width.
                if ((lineStartCharIndex < i) && (newLineWidth > Size.Width))
                {

                    // Example: with the default MaxLines 2, the break that closes the second row
                    // (one row already stored) is the last one.
                    Boolean isLastSegment = segments.Count == (MaxLines - 1);

                    Size segmentSize = new Size(lineWidth, textFormatter.GetGlyphTypeface().Height * fontSize);

                    // allow cutting string at word boundary (more natural)
                    string segmentText = null;
                    // Example: width 100, each character 10 wide, text "hello world". At 'd'
                    // (index 10) the row already holds 100. The word began at 6, so the row
                    // becomes "hello " with width 100 minus the word's 40, which is 60.
                    if ((isLastSegment == false) &&
                        (wordStartCharIndex > lineStartCharIndex))
                    {
                        segmentText = text.Substring(lineStartCharIndex, wordStartCharIndex - lineStartCharIndex);
                        segmentSize.Width -= spaceWidth;
                    }
                    else
                    {
                        // With no word start after the row start (a single long word, or the last
                        // row), the row is cut right before the overflowing character.
                        segmentText = text.Substring(lineStartCharIndex, i - lineStartCharIndex);
                    }

                    // trim last segment to fit control size and add indicator
                    int trimCharIndex = -1;
                    // The last row goes to TrimText with the full width. Its output may replace
                    // the text and width and set trimCharIndex.
                    if (isLastSegment)
                    {
                        Double width = segmentSize.Width;
                        TrimText(Size.Width, lineStartCharIndex, ref segmentText, ref width, out trimCharIndex);
                        // add accumulated size of indicator
                        segmentSize.Width = width;
                    }
                    // align text in first segment
                    else if (segments.Count == 0)
                    {
                        // Only the first row loses its trailing whitespace and that whitespace's
                        // width. In the example above, "hello " of width 60 becomes "hello" of
                        // width 50.
                        Double width = segmentSize.Width;
                        AnalyzeAndRemoveWhitespaces2(ref segmentText, ref width, lineStartCharIndex);
                        segmentSize.Width = width;
                    }

                    // create new segment
                    segments.Add(new TextLine() { size = segmentSize, value = segmentText, charStartIndex = trimCharIndex, });

                    lineWidth = 0;

                    // Breaking here leaves lineWidth at 0, so the block after the loop adds no
                    // further row.
                    if (isLastSegment)
                    {
                        break;
                    }

                    // try to fit last char again - go back 1 char - to not split whitespaces between segments
                    if (isWhiteSpace == false)
                    {
                        if (wordStartCharIndex > lineStartCharIndex)
                        {
                            // The partial word moves to the next row. The row restarts at the word
                            // with the word's measured width, and i-- makes the loop see the
                            // overflowing character again. In the example, "worl" carries 40 and
                            // 'd' is added again to reach 50.
                            lineStartCharIndex = wordStartCharIndex;
                            lineWidth = spaceWidth;
                            i--;
                        }
                        else
                        {
                            // A word that fills the whole row is split: the overflowing character
                            // starts the next row.
                            lineStartCharIndex = i;
                            lineWidth = charWidth;
                        }
                    }
                    else
                    {
                        // The breaking whitespace itself is dropped, and any following whitespace
                        // is skipped while lineWidth is 0.
                        isFirstCharInRow = true;
                    }
                }
                else
                {
                    lineWidth = newLineWidth;
                    if (wordStartCharIndex >= 0)
                    {
                        // Only characters after a word start add to the word width, so a break can
                        // move the whole partial word to the next row.
                        spaceWidth += charWidth;
                    }
                }
            }

            // add rest of the text as last row
            if (lineWidth > 0.0)
            {
                // Rows that ended normally keep charStartIndex -1. Empty text, or text fully
                // consumed by a last-row break, adds nothing here.
                segments.Add(new TextLine()
                {
                    size = new Size(lineWidth, textFormatter.GetGlyphTypeface().Height * fontSize),
                    value = text.Substring(lineStartCharIndex, text.Length - lineStartCharIndex),
                    charStartIndex = -1
                });
            }

            return segments.ToArray();
        }

        /// <summary>
        /// Shortens a last row to fit maxWidth by keeping text from its start and from the end of
        /// the whole Text, joined with "...". The head takes about half of the width left after the
        /// indicator, and the tail takes what remains. charStartIndex receives the head length,
        /// which is where "..." begins. An empty row, or one where three dots alone do not fit, is
        /// left unchanged with charStartIndex -1.
        /// </summary>
        private void TrimText(double maxWidth, int startCharIndex, ref string value, ref double width, out int charStartIndex)
        {
            charStartIndex = -1;

            if (value.Length == 0)
            {
                return;
            }

            TextMeasurementCache textFormatter = GetFormattedText();

            // indicator length
            Double indicatorWidth = textFormatter.GetCharWidth('.') * 3;
            // indicator is larger than control
            if (indicatorWidth >= maxWidth)
            {
                return;
            }

            // Example: maxWidth 100 and a dot 5 wide give an indicator of 15, leaving 42.5 for the
            // head.
            Double freeSpace = (maxWidth - indicatorWidth) / 2;

            // find start of indicator
            // move half of space to the left - from right side of char - to left char
            Double currentWidth = 0.0;
            int startIndicatorCharIndex;
            for (startIndicatorCharIndex = startCharIndex; startIndicatorCharIndex < startCharIndex + value.Length; startIndicatorCharIndex++)
            {
                Double cw = currentWidth + textFormatter.GetCharWidthAtIndex(startIndicatorCharIndex);
                if (cw < freeSpace)
                {
                    currentWidth = cw;
                }
                else
                {
                    // choose proper break
                    Double diffBreakBefore = freeSpace - currentWidth;
                    Double diffBreakAfter = cw - freeSpace;

                    // move one char back or not
                    if (diffBreakBefore < diffBreakAfter && currentWidth > 0)
                    {
                        // The character that crosses the limit is dropped when the limit is closer
                        // to its left edge and something already fits. Example with characters 10
                        // wide: after 40, the next character reaches 50. Since 2.5 is less than
                        // 7.5, the head keeps 4 characters of width 40.
                        startIndicatorCharIndex--;
                        break;
                    }

                    // Otherwise the crossing character is kept and its width counted.
                    currentWidth = cw;
                    break;
                }
            }

            // align text in first segment
            string firstTextPart = Text.Substring(startCharIndex, startIndicatorCharIndex - startCharIndex + 1);
            // The head includes the character at startIndicatorCharIndex. Its trailing whitespace
            // is removed along with that whitespace's width.
            AnalyzeAndRemoveWhitespaces2(ref firstTextPart, ref currentWidth, startCharIndex);

            Double totalWidth = currentWidth + indicatorWidth;

            // get last part of text - from the end of the text
            Double currentWidth2 = 0.0;
            // The tail is measured backwards from the end of the entire Text, not of this row, and
            // stops before the head's last character.
            int startCharIndex2 = Text.Length - 1;
            for (; startCharIndex2 > startIndicatorCharIndex; startCharIndex2--)
            {
                Double charWidth2 = textFormatter.GetCharWidthAtIndex(startCharIndex2);

                Double cw = currentWidth2 + charWidth2;
                if (cw + totalWidth < maxWidth)
                {
                    currentWidth2 = cw;
                }
                else
                {
                    // move one char ahead if the char doesn't fit
                    if (cw + totalWidth > maxWidth)
                    {
                        // A character that would exceed maxWidth is excluded by stepping the index
                        // forward, while one that exactly fills it is kept. Example: head 40 plus
                        // dots 15 leaves room for four 10-wide characters (95); a fifth would make
                        // 105.
                        startCharIndex2++;
                        break;
                    }

                    currentWidth2 = cw;
                    break;
                }
            }

            // align text in second segment
            string lastTextPart = Text.Substring(startCharIndex2, Text.Length - startCharIndex2);
            // Leading whitespace is stripped from the tail unless the tail is entirely whitespace,
            // in which case it is kept as is.
            if (lastTextPart.TrimStart().Length > 0)
            {
                AnalyzeAndRemoveWhitespaces(ref lastTextPart, ref currentWidth2, startCharIndex2);
            }

            value = firstTextPart + "..." + lastTextPart;

            width = currentWidth + indicatorWidth + currentWidth2;
            // Position of the first dot within value. Being >= 0, it marks the row as trimmed for
            // ArrangeOverride. In the example the row is 4 characters, "...", and 4 characters,
            // width 95.
            charStartIndex = firstTextPart.Length;
        }

        /// <summary>
        /// Removes leading whitespace and subtracts the cached width of each removed character.
        /// Those widths are read from the control's text starting at charIndex, so charIndex must
        /// be where value begins in Text.
        /// </summary>
        private void AnalyzeAndRemoveWhitespaces(ref string value, ref Double width, int charIndex)
        {
            int inLength = value.Length;
            value = value.TrimStart();
            if (inLength > value.Length)
            {
                for (int i = charIndex; i < charIndex + inLength - value.Length; i++)
                {
                    width = width - GetFormattedText().GetCharWidthAtIndex(i);
                }
            }
        }

        /// <summary>
        /// Works like AnalyzeAndRemoveWhitespaces but for trailing whitespace. The removed
        /// characters are the ones right after the kept part, from charIndex + new length to
        /// charIndex + old length - 1.
        /// </summary>
        private void AnalyzeAndRemoveWhitespaces2(ref string value, ref Double width, int charIndex)
        {
            int inLength = value.Length;
            value = value.TrimEnd();
            if (inLength > value.Length)
            {
                for (int i = charIndex + value.Length; i < charIndex + inLength; i++)
                {
                    width = width - GetFormattedText().GetCharWidthAtIndex(i);
                }
            }
        }

        #endregion Render

    }
}

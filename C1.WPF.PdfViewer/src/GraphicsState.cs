using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.PdfViewer
{
    internal enum ColorSpace
    {
        Unsupported,
        Gray,
        RGB,
        CMYK,
        Pattern,
        Separation
    }

    /// <summary>
    /// The graphics state of a content stream (ISO 32000-1 8.4): current transformation, path,
    /// colours, line style and clipping path (kept in page space).
    /// </summary>
    internal class GraphicsState
    {
        private Geometry _clip;

        public Canvas Canvas;
        public Matrix Matrix = Matrix.Identity;
        public List<Point> Path = new List<Point>();
        public SolidColorBrush Fill = new SolidColorBrush(Colors.Black);
        public SolidColorBrush Stroke = new SolidColorBrush(Colors.Black);
        public ColorSpace FillColorSpace = ColorSpace.Gray;
        public ColorSpace StrokeColorSpace = ColorSpace.Gray;
        public double StrokeThickness = 1;
        public double StrokeMiterLimit = 10;
        public double StrokeDashOffset;
        public PenLineCap StrokeLineCap = PenLineCap.Flat;
        public PenLineJoin StrokeLineJoin = PenLineJoin.Miter;
        public DoubleCollection StrokeDashArray = new DoubleCollection();

        public GraphicsState Clone()
        {
            var clone = (GraphicsState)MemberwiseClone();
            clone.Path = new List<Point>(Path);
            return clone;
        }

        /// <summary>
        /// Intersects the clipping path with the current path.
        /// </summary>
        public void SetClippingPath(FillRule rule)
        {
            var geometry = BuildGeometry(rule);
            geometry.Transform = new MatrixTransform(Matrix);
            _clip = _clip == null ? geometry : Geometry.Combine(_clip, geometry, GeometryCombineMode.Intersect, null);
            _clip.Freeze();
        }

        public System.Windows.Shapes.Path BuildXamlPath(FillRule rule)
        {
            return new System.Windows.Shapes.Path { Data = BuildGeometry(rule) };
        }

        private PathGeometry BuildGeometry(FillRule rule)
        {
            var geometry = new PathGeometry { FillRule = rule };
            PathFigure figure = null;
            foreach (var p in Path)
            {
                if (double.IsNaN(p.X))
                {
                    figure = null;
                }
                else if (figure == null)
                {
                    figure = new PathFigure { StartPoint = p };
                    figure.Segments.Add(new PolyLineSegment());
                    geometry.Figures.Add(figure);
                }
                else
                {
                    ((PolyLineSegment)figure.Segments[0]).Points.Add(p);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Puts the element in the current coordinate system and clips it.
        /// </summary>
        public void ApplyTransforms(FrameworkElement e)
        {
            var existing = e.RenderTransform as MatrixTransform;
            var matrix = existing != null ? Util.AppendMatrix(existing.Matrix, Matrix) : Matrix;
            e.RenderTransform = new MatrixTransform(matrix);
            if (_clip != null && matrix.HasInverse)
            {
                var clip = new GeometryGroup { Transform = new MatrixTransform(Util.GetInverse(matrix)) };
                clip.Children.Add(_clip);
                e.Clip = clip;
            }
        }

        public Rect GetPointsRect(List<Point> points)
        {
            var rect = Rect.Empty;
            foreach (var p in points)
            {
                rect.Union(p);
            }
            return rect;
        }
    }
}

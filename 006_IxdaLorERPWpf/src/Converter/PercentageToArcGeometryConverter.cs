using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.Converter
{
    public class PercentageToArcGeometryConverter : IValueConverter
    {
        /// <summary>
        /// The geometry assumes a 140×140 box: center at (70,70) and radius 60, which leaves a
        /// 10-unit margin.
        /// </summary>
        private const double Cx = 70;
        private const double Cy = 70; // Center of the circle
        private const double R = 60; // Radius

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Despite its name, this holds a percentage from 0 to 100. A failed parse leaves 0, so
            // null or unparsable input draws nothing.
            double.TryParse(value?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double degrees);
            var cappedDegrees = Math.Max(0, Math.Min(degrees, 100));

            // Handle full circle or zero progress case
            if (cappedDegrees <= 0) return Geometry.Empty;
            // At 100% the start and end points would coincide, and an arc between equal points is
            // not rendered, so a full ellipse is returned instead.
            if (cappedDegrees >= 100) return new EllipseGeometry(new Point(Cx, Cy), R, R);

            // Calculate the sweep angle in degrees for the arc
            double sweepAngleDegrees = (cappedDegrees / 100.0) * 360.0;
            // Calculate the starting and ending angles in radians
            double startAngleRadians = -Math.PI / 2; // Start at the top (12 o'clock position)
            // Example: 25% gives a 90° sweep and an end angle of 0 rad, so the end point is
            // (130,70) at 3 o'clock.
            double endAngleRadians = (-90 + sweepAngleDegrees) * Math.PI / 180;

            // Calculate the start and end points of the arc based on the angles
            Point startPoint = new Point(
                x: Cx + R * Math.Cos(startAngleRadians),
                y: Cy + R * Math.Sin(startAngleRadians));
            Point endPoint = new Point(
                x: Cx + R * Math.Cos(endAngleRadians),
                y: Cy + R * Math.Sin(endAngleRadians));

            // Create the path figure for the arc
            var pathFigure = new PathFigure
            {
                StartPoint = startPoint,
                IsClosed = false
            };
            // isLargeArc must be true past 180°. Otherwise the shorter arc between the same two
            // points would be drawn.
            pathFigure.Segments.Add(new ArcSegment(
                point: endPoint,
                size: new Size(R, R),
                rotationAngle: 0,
                isLargeArc: sweepAngleDegrees > 180,
                sweepDirection: SweepDirection.Clockwise,
                isStroked: true));
            // Create and freeze the path geometry
            var pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            // A frozen geometry is immutable and can be used from any thread.
            pathGeometry.Freeze(); // Improve performance by freezing the geometry
            return pathGeometry;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Supports one-way bindings only.
            throw new NotImplementedException();
        }

    }
}

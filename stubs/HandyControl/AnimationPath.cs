/*
 * Stand-in for HandyControl's AnimationPath, which no registry serves. It draws Data as a stroke
 * and, each time IsPlaying is set to true, animates the stroke being drawn from start to end over
 * Duration.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace HandyControl.Controls
{
    public class AnimationPath : Shape
    {
        private bool isPlaying;

        public Geometry Data { get; set; }

        public Duration Duration { get; set; } = new Duration(TimeSpan.FromSeconds(1));

        protected override Geometry DefiningGeometry => Data ?? Geometry.Empty;

        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                if (value)
                {
                    // The dash is as long as the whole path, so moving its offset from the full
                    // length to zero reveals the path bit by bit.
                    double length = PathLength() / Math.Max(StrokeThickness, 1);
                    StrokeDashArray = new DoubleCollection { length, length };
                    BeginAnimation(StrokeDashOffsetProperty, new DoubleAnimation(length, 0, Duration));
                }
            }
        }

        private double PathLength()
        {
            double length = 0;
            foreach (PathFigure figure in Data?.GetFlattenedPathGeometry().Figures ?? new PathFigureCollection())
            {
                Point last = figure.StartPoint;
                foreach (Point point in figure.Segments.SelectMany(s => s is PolyLineSegment p ? p.Points : s is LineSegment l ? new PointCollection { l.Point } : new PointCollection()))
                {
                    length += (point - last).Length;
                    last = point;
                }
            }
            return length;
        }
    }
}

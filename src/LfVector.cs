/*
 * Holds an immutable pair of doubles for a stitch position; Stitch.Point creates one and
 * Pattern.GetPatternPoint reads its X and Y. Private helpers give the angle in degrees, the
 * length, the slope dy/dx, a counterclockwise rotation by degrees and a rounded Point2d.
 */
using Rhino.Geometry;
using System;

namespace Import_DST
{
    class LfVector
    {
        private readonly double m_dx;
        private readonly double m_dy;

        public LfVector(double x, double y)
        {
            m_dx = x;
            m_dy = y;
        }

        public double X { get { return m_dx; } }
        public double Y { get { return m_dy; } }

        private double Angle()
        {
            return Math.Atan2(m_dy, m_dx) * 180 / Math.PI;
        }

        private double Length()
        {
            return Math.Sqrt(m_dx * m_dx + m_dy * m_dy);
        }

        private double Slope()
        {
            return m_dy / m_dx;
        }

        private LfVector vector_rotate(double a)
        {
            a=a * Math.PI / 180;
            double sinA = Math.Sin(a);
            double cosA = Math.Cos(a);
            // Example: (1, 0) rotated by 90 gives about (0, 1).
            return new LfVector(m_dx * cosA - m_dy * sinA, m_dy * cosA + m_dx * sinA);
        }

        private Rhino.Geometry.Point2d round_vector()
        {
            return new Rhino.Geometry.Point2d(Math.Round(m_dx), Math.Round(m_dy));
        }
    }
}

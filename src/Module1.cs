using System;

namespace VisaViewer
{
    /// <summary>
    /// Arithmetic helpers and the speed of light shared by ChildWindow and AutoAnalysis.
    /// </summary>
    public static class Module1
    {
        public const double cpn = 2.99792458e+08;   // speed of light, m/s

        public static int abs(int x)
        {
            return Math.Abs(x);
        }

        public static float abs(float x)
        {
            return Math.Abs(x);
        }

        public static double pow(double x, double y)
        {
            return Math.Pow(x, y);
        }

        public static double log10(double x)
        {
            return Math.Log10(x);
        }
    }
}

// Plain stand-in for the Chromatix tool's assembly ChartControl, which the host ships and this
// module cannot have: a WPF control that keeps the lines it is given and no more.
using System.Collections.Generic;
using System.Windows.Controls;

namespace ChromatixCommon
{
    /// <summary>
    /// Line types
    /// </summary>
    public enum LineType
    {
        Solid
    }

    /// <summary>
    /// Marker types
    /// </summary>
    public enum MarkerType
    {
        Circle,
        Cross
    }

    /// <summary>
    /// Named colours, as ARGB
    /// </summary>
    public enum QCColors : uint
    {
        Blue = 0xFF0000FF,
        LimeGreen = 0xFF32CD32,
        MediumBlue = 0xFF0000CD,
        OrangeRed = 0xFFFF4500,
        Red = 0xFFFF0000,
        SeaGreen = 0xFF2E8B57,
        White = 0xFFFFFFFF
    }

    /// <summary>
    /// A colour
    /// </summary>
    public struct QCColor
    {
        /// <summary>
        /// The colour as ARGB
        /// </summary>
        public uint Argb;

        /// <summary>
        /// A named colour
        /// </summary>
        public static explicit operator QCColor(QCColors color)
        {
            return new QCColor { Argb = (uint)color };
        }
    }

    /// <summary>
    /// A line of a chart
    /// </summary>
    public class ChartLine
    {
        /// <summary>
        /// The points' values
        /// </summary>
        public List<float[]> Points { get; } = new List<float[]>();

        /// <summary>
        /// The parameters whose values are points
        /// </summary>
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Adds points; x null for 0, 1, 2...
        /// </summary>
        public void AddPoints(float[] x, float[] y)
        {
            Points.Add(y);
        }

        /// <summary>
        /// Adds the values of a parameter as points
        /// </summary>
        public void AddPoints(float[] x, float[] y, Parameter p)
        {
            Parameters.Add(p);
        }
    }

    /// <summary>
    /// A chart of lines
    /// </summary>
    public class ChartControl : UserControl
    {
        /// <summary>
        /// The lines shown
        /// </summary>
        public List<ChartLine> Lines { get; } = new List<ChartLine>();

        /// <summary>
        /// Removes all lines
        /// </summary>
        public void ClearLines()
        {
            Lines.Clear();
        }

        /// <summary>
        /// Adds a line
        /// </summary>
        /// <returns>The line, to add points to</returns>
        public ChartLine AddLine(LineType lineType, QCColor lineColor, QCColor markerColor, string name, MarkerType marker, int markerSize)
        {
            ChartLine line = new ChartLine();
            Lines.Add(line);
            return line;
        }
    }
}

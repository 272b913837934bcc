// Stand-in for the DevExpress XtraCharts diagrams (XY, swift plot) and their secondary Y axes as MesVis uses them; ChartControl draws them with ZedGraph.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// Text look of an axis' labels.
    /// </summary>
    public class AxisLabel
    {
        private readonly Axis2D axis;
        private Color textColor = Color.Black;

        internal AxisLabel(Axis2D axis)
        {
            this.axis = axis;
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; axis.Changed(); }
        }
    }

    /// <summary>
    /// A value axis of a 2D diagram.
    /// </summary>
    public abstract class Axis2D
    {
        private Color color = Color.Black;
        private AxisAlignment alignment = AxisAlignment.Near;
        private DefaultBoolean visibility = DefaultBoolean.Default;

        protected Axis2D(string name)
        {
            Name = name;
            Label = new AxisLabel(this);
        }

        public string Name { get; set; }

        public AxisLabel Label { get; private set; }

        public Color Color
        {
            get { return color; }
            set { color = value; Changed(); }
        }

        public AxisAlignment Alignment
        {
            get { return alignment; }
            set { alignment = value; Changed(); }
        }

        public DefaultBoolean Visibility
        {
            get { return visibility; }
            set { visibility = value; Changed(); }
        }

        internal Diagram Owner { get; set; }

        internal void Changed()
        {
            Owner?.Changed();
        }
    }

    public class SecondaryAxisY : Axis2D
    {
        public SecondaryAxisY(string name) : base(name)
        {
        }
    }

    public class SwiftPlotDiagramSecondaryAxisY : Axis2D
    {
        public SwiftPlotDiagramSecondaryAxisY(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// Secondary value axes of a diagram; Remove takes any axis and ignores one that is not held.
    /// </summary>
    public class SecondaryAxisCollection<T> : IEnumerable<T> where T : Axis2D
    {
        private readonly List<T> items = new List<T>();
        private readonly Diagram owner;

        internal SecondaryAxisCollection(Diagram owner)
        {
            this.owner = owner;
        }

        public int Count => items.Count;

        public T this[int index] => items[index];

        public int Add(T axis)
        {
            items.Add(axis);
            axis.Owner = owner;
            owner.Changed();
            return items.Count - 1;
        }

        public void Remove(T axis)
        {
            if (items.Remove(axis))
            {
                axis.Owner = null;
                owner.Changed();
            }
        }

        public void Clear()
        {
            items.ForEach(x => x.Owner = null);
            items.Clear();
            owner.Changed();
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// The plot area of a chart.
    /// </summary>
    public abstract class Diagram
    {
        internal ChartControl Chart { get; set; }

        internal void Changed()
        {
            Chart?.MarkDirty();
        }

        internal abstract IEnumerable<Axis2D> SecondaryAxes { get; }
    }

    /// <summary>
    /// Unlike the DevExpress XYDiagram, which also has the primary AxisX and AxisY, this stub holds
    /// only its secondary Y axes.
    /// </summary>
    public class XYDiagram : Diagram
    {
        public XYDiagram()
        {
            SecondaryAxesY = new SecondaryAxisCollection<SecondaryAxisY>(this);
        }

        public SecondaryAxisCollection<SecondaryAxisY> SecondaryAxesY { get; private set; }

        internal override IEnumerable<Axis2D> SecondaryAxes => SecondaryAxesY;
    }

    /// <summary>
    /// Unlike the DevExpress SwiftPlotDiagram, which also has primary X and Y axes, this stub holds
    /// only its secondary Y axes.
    /// </summary>
    public class SwiftPlotDiagram : Diagram
    {
        public SwiftPlotDiagram()
        {
            SecondaryAxesY = new SecondaryAxisCollection<SwiftPlotDiagramSecondaryAxisY>(this);
        }

        public SecondaryAxisCollection<SwiftPlotDiagramSecondaryAxisY> SecondaryAxesY { get; private set; }

        internal override IEnumerable<Axis2D> SecondaryAxes => SecondaryAxesY;
    }
}

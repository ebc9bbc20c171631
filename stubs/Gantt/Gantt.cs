// Stand-in for the Gantt chart control (PlexityHide.GTP): a grid of data bound tree nodes on the left, and
// on the right, under a date scale, one row of time items per node. Designer settings that it has no use
// for are plain properties.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Tests")]

namespace PlexityHide.GTP
{
	#region Enums and events

	public enum FishEyeMagnification {}

	public enum ResizingType
	{
		None
	}

	public enum CellType
	{
		String
	}

	public enum BrushKind
	{
		Solid,
		ForwardDiagonal
	}

	public enum TimeItemStyle
	{
		MarginalBrush,
		GradientFill
	}

	public delegate void NodeEventHandler(Grid aGrid, NodeEventArgs e);
	public delegate void TimeItemEvent(Gantt aGantt, TimeItemEventArgs e);

	public class NodeEventArgs : EventArgs
	{
		private GridNode m_GridNode;

		public NodeEventArgs(GridNode gridNode)
		{
			m_GridNode = gridNode;
		}

		public GridNode GridNode
		{
			get { return m_GridNode; }
		}
	}

	/// <summary>
	/// A time item dropped on another row; a handler that sets Allow to false keeps the control
	/// from moving it there.
	/// </summary>
	public class TimeItemEventArgs : EventArgs
	{
		private TimeItem m_TimeItem;
		private GanttRow m_NewGanttRow;
		private bool m_Allow = true;

		public TimeItemEventArgs(TimeItem timeItem, GanttRow newGanttRow)
		{
			m_TimeItem = timeItem;
			m_NewGanttRow = newGanttRow;
		}

		public TimeItem TimeItem { get { return m_TimeItem; } }
		public GanttRow NewGanttRow { get { return m_NewGanttRow; } }

		public bool Allow
		{
			get { return m_Allow; }
			set { m_Allow = value; }
		}
	}

	#endregion

	/// <summary>
	/// The chart: the Grid left, GridWidth wide; the DateScaler and the TimeItemArea right.
	/// </summary>
	public class Gantt : Control
	{
		private Grid m_Grid;
		private DateScaler m_DateScaler = new DateScaler();
		private TimeItemArea m_TimeItemArea;
		private TimeItemLayouts m_TimeItemLayouts = new TimeItemLayouts();
		private ArrayList m_Rows = new ArrayList();
		private int m_GridWidth = 200;
		private int m_DateScalerHeight = 40;

		public event NodeEventHandler OnNodeInserted;
		public event TimeItemEvent OnTimeItem_ChangeRow;

		public Gantt(IContainer container)
		{
			container.Add(this);
			m_Grid = new Grid(this);
			m_TimeItemArea = new TimeItemArea(this);
			Controls.Add(m_Grid);
			Controls.Add(m_DateScaler);
			Controls.Add(m_TimeItemArea);
		}

		#region Designer settings

		public bool CollisionDetectionSyncron { get; set; }
		public bool DrawPyjamas { get; set; }
		public TimeItem FocusedTimeItem { get; set; }
		public ImageList ImageList { get; set; }
		public Color PyjamasColor { get; set; }
		public Color PyjamasGradientColor { get; set; }
		public bool TodayLine { get; set; }
		public bool VerticalDayStripes { get; set; }
		public bool[] VerticalDayStripes_Days { get; set; }
		public bool VerticalLines { get; set; }

		#endregion

		public Grid Grid { get { return m_Grid; } }
		public Grid GridProperties { get { return m_Grid; } }
		public DateScaler DateScaler { get { return m_DateScaler; } }
		public DateScaler DateScalerProperties { get { return m_DateScaler; } }
		public TimeItemArea TimeItemArea { get { return m_TimeItemArea; } }
		public TimeItemLayouts TimeItemLayouts { get { return m_TimeItemLayouts; } }

		public int GridWidth
		{
			get { return m_GridWidth; }
			set { m_GridWidth = value; PerformLayout(); }
		}

		public int DateScalerHeight
		{
			get { return m_DateScalerHeight; }
			set { m_DateScalerHeight = value; PerformLayout(); }
		}

		/// <summary>
		/// The shown nodes, top to bottom, each with its Top and Height in the time item area.
		/// </summary>
		internal ArrayList Rows
		{
			get { return m_Rows; }
		}

		/// <summary>
		/// The row at y in the time item area's coordinates; null below the last row.
		/// </summary>
		public GanttRow GanttRowFromY(int y)
		{
			foreach (GridNode node in m_Rows)
				if (y >= node.Top && y < node.Top + node.Height)
					return node.GanttRow;
			return null;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			m_Grid.SetBounds(0, 0, m_GridWidth, Height);
			m_DateScaler.SetBounds(m_GridWidth, 0, Width - m_GridWidth, m_DateScalerHeight);
			m_TimeItemArea.SetBounds(m_GridWidth, m_DateScalerHeight, Width - m_GridWidth, Height - m_DateScalerHeight);
		}

		protected override void OnContextMenuChanged(EventArgs e)
		{
			base.OnContextMenuChanged(e);
			m_Grid.ContextMenu = ContextMenu;
			m_DateScaler.ContextMenu = ContextMenu;
			m_TimeItemArea.ContextMenu = ContextMenu;
		}

		internal void NodeInserted(GridNode node)
		{
			if (OnNodeInserted != null)
				OnNodeInserted(m_Grid, new NodeEventArgs(node));
		}

		internal bool ChangeRow(TimeItem item, GanttRow row)
		{
			TimeItemEventArgs e = new TimeItemEventArgs(item, row);
			if (OnTimeItem_ChangeRow != null)
				OnTimeItem_ChangeRow(this, e);
			return e.Allow;
		}

		/// <summary>
		/// Lays the shown nodes out again and redraws.
		/// </summary>
		internal void Changed()
		{
			m_Rows.Clear();
			int top = 0;
			m_Grid.Root.AddRows(m_Rows, ref top);
			m_Grid.Invalidate();
			m_TimeItemArea.Invalidate();
		}

		/// <summary>
		/// Moves a ListChanged handler from the old list to the new one, which it gives back.
		/// </summary>
		internal static IList Bind(IList old, IList list, ListChangedEventHandler handler)
		{
			if (old is IBindingList)
				((IBindingList) old).ListChanged -= handler;
			if (list is IBindingList)
				((IBindingList) list).ListChanged += handler;
			return list;
		}

		/// <summary>
		/// The property of a bound list's items of that name, found without regard to case.
		/// </summary>
		internal static PropertyDescriptor Property(IList list, string name)
		{
			return ListBindingHelper.GetListItemProperties(list).Find(name, true);
		}
	}
}

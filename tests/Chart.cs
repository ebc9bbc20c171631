using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Borland.Eco.Handles;
using Borland.Eco.Windows.Forms;
using ECOSample1;
using PlexityHide.GTP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The program's window as Main runs it, shown under Xvfb, and what a user does to it: the
	/// pointer placed, the context menu raised and chosen from, bars dragged, cells edited.
	/// </summary>
	internal class Chart : IDisposable
	{
		private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
		public WinForm Form;
		public Gantt Gantt;

		public Chart()
		{
			WinFormDequeuer.Active = true;
			Form = new WinForm();
			Form.Show();
			Gantt = (Gantt) Field("gantt1");
			Pump();
		}

		public void Dispose()
		{
			Form.Dispose();
		}

		public object Field(string name)
		{
			return typeof(WinForm).GetField(name, Hidden).GetValue(Form);
		}

		/// <summary>
		/// Lets the window handle what is queued, idle time included.
		/// </summary>
		public static void Pump()
		{
			Application.DoEvents();
			Application.RaiseIdle(EventArgs.Empty);
		}

		public static void Raise(object target, string method, EventArgs e)
		{
			target.GetType().GetMethod(method, Hidden).Invoke(target, new object[] { e });
			Pump();
		}

		#region What the chart shows

		/// <summary>
		/// Each shown row's Name, indented by two spaces a level.
		/// </summary>
		public string[] Rows()
		{
			ArrayList rows = new ArrayList();
			foreach (GridNode node in Gantt.Rows)
				rows.Add(new string(' ', 2 * node.Level) + node.GetCell(0).Text);
			return (string[]) rows.ToArray(typeof(string));
		}

		public GridNode Row(string name)
		{
			foreach (GridNode node in Gantt.Rows)
				if (node.GetCell(0).Text == name)
					return node;
			return null;
		}

		public static object ObjectOf(GridNode node)
		{
			return ((RenderedTuple) node.ListItemWhenDataBound()).Element.AsObject;
		}

		public static object ObjectOf(TimeItem item)
		{
			return ((RenderedTuple) item.ListItemWhenDataBound()).Element.AsObject;
		}

		public static TimeItem[] Bars(GridNode node)
		{
			return (TimeItem[]) node.GanttRow.Layers[0].TimeItems.ToArray(typeof(TimeItem));
		}

		public Project Project(string name)
		{
			return (Project) ObjectOf(Row(name));
		}

		public Task Task(string name)
		{
			return (Task) ObjectOf(Row(name));
		}

		#endregion

		#region What the user does

		public Point Cell(GridNode node)
		{
			return new Point(100, Gantt.DateScalerHeight + node.Top + node.Height / 2);
		}

		public static Point Bar(TimeItem item)
		{
			Rectangle bounds = item.Bounds;
			return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
		}

		public Point At(GridNode node, DateTime time)
		{
			return new Point(Gantt.DateScaler.TimeToPixel(time), node.Top + node.Height / 2);
		}

		/// <summary>
		/// How many pixels that many days take on the date scale.
		/// </summary>
		public int Pixels(int days)
		{
			return Gantt.DateScaler.TimeToPixel(Gantt.DateScaler.StartTime.AddDays(days));
		}

		/// <summary>
		/// Places the pointer at p on the control and raises the context menu; gives the menu's items.
		/// </summary>
		public Menu.MenuItemCollection Popup(Control control, Point p)
		{
			Cursor.Position = control.PointToScreen(p);
			ContextMenu menu = (ContextMenu) Field("contextMenu1");
			Raise(menu, "OnPopup", EventArgs.Empty);
			return menu.MenuItems;
		}

		/// <summary>
		/// Chooses an enabled item of the context menu raised at p on the control.
		/// </summary>
		public void Choose(Control control, Point p, string text)
		{
			foreach (MenuItem item in Popup(control, p))
			{
				if (item.Text == text)
				{
					Assert.True(item.Enabled, text);
					item.PerformClick();
					Pump();
					return;
				}
			}
			throw new ArgumentException(text);
		}

		/// <summary>
		/// A left drag in the time item area.
		/// </summary>
		public void Drag(Point from, Point to)
		{
			Control area = Gantt.TimeItemArea;
			Raise(area, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
			Raise(area, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
			Raise(area, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
		}

		#endregion
	}
}

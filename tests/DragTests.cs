/*
 * Drives the sample window through Chart, and each test builds a fresh Chart on the starting
 * sample data. A test finds rows by their name text, takes the domain object behind a bar, and
 * raises mouse or key events through Chart's helpers. It then checks both the domain objects and
 * the bars that render them. Disposing each Chart closes the window, so no test sees another's
 * edits.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ECOSample1;
using PlexityHide.GTP;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Dragging bars in the time item area and editing names in the grid.
	/// </summary>
	public class DragTests
	{
		[Fact]
		public void DraggingAWorkItemMovesItOrByItsEndResizesItAndTheProjectBarFollows()
		{
			using (Chart chart = new Chart())
			{
				GridNode row = chart.Row("Hello world task #1");
				// The WorkItem is captured before the drag, so its Start and Stop can be compared
				// with the values saved here afterwards.
				WorkItem first = (WorkItem) Chart.ObjectOf(Chart.Bars(row)[0]);
				DateTime start = first.Start, stop = first.Stop;
				Point p = Chart.Bar(Chart.Bars(row)[0]);
				// Pixels(4) is the width of four days on the date scale, and grabbing the bar's
				// middle moves it. The check only asks for more than three days, not exactly four.
				chart.Drag(p, new Point(p.X + chart.Pixels(4), p.Y));
				Assert.True(first.Start - start > TimeSpan.FromDays(3));
				// A move keeps the duration, because Stop shifts by the same span as Start.
				Assert.Equal(stop + (first.Start - start), first.Stop);

				WorkItem second = (WorkItem) Chart.ObjectOf(Chart.Bars(row)[1]);
				start = second.Start;
				stop = second.Stop;
				Rectangle bounds = Chart.Bars(row)[1].Bounds;
				// Grabbing two pixels inside the right edge resizes instead of moving, so Start
				// stays and only Stop grows. Both bars share the row, so p.Y still applies.
				chart.Drag(new Point(bounds.Right - 2, p.Y), new Point(bounds.Right + chart.Pixels(5), p.Y));
				Assert.Equal(start, second.Start);
				Assert.True(second.Stop - stop > TimeSpan.FromDays(4));
				// The project bar ends where the latest work item ends. The sample's task bars end
				// on day 17, so after this resize the project's Stop moves out with second.Stop.
				Assert.Equal(second.Stop, Chart.Bars(chart.Row("Hello world project"))[0].Stop);
			}
		}

		[Fact]
		public void AWorkItemDroppedOnAnotherTasksRowMovesThereAndOnTheProjectsRowStays()
		{
			using (Chart chart = new Chart())
			{
				GridNode from = chart.Row("Hello world task #1");
				GridNode to = chart.Row("Hello world task #2");
				GridNode project = chart.Row("Hello world project");
				WorkItem item = (WorkItem) Chart.ObjectOf(Chart.Bars(from)[0]);
				Point p = Chart.Bar(Chart.Bars(from)[0]);
				// X is kept and Y becomes the middle of task #2's row. The item is reassigned
				// there, task #1 drops to one bar and task #2 grows from two to three.
				chart.Drag(p, new Point(p.X, to.Top + to.Height / 2));
				Assert.Same(chart.Task("Hello world task #2"), item.Task);
				Assert.Single(Chart.Bars(from));
				Assert.Equal(3, Chart.Bars(to).Length);

				item = (WorkItem) Chart.ObjectOf(Chart.Bars(from)[0]);
				p = Chart.Bar(Chart.Bars(from)[0]);
				// Dropping on the project's row is not a reassignment, so the item stays with task
				// #1.
				chart.Drag(p, new Point(p.X, project.Top + project.Height / 2));
				Assert.Same(chart.Task("Hello world task #1"), item.Task);
				Assert.Single(Chart.Bars(from));
			}
		}

		[Fact]
		public void DraggingTheProjectBarMovesEveryWorkItemBySameSpan()
		{
			using (Chart chart = new Chart())
			{
				// All WorkItems come from an OCL allInstances query, and each start is recorded
				// against its object.
				IList items = (IList) chart.Form.EcoSpace.OclService.EvaluateAndSubscribe(null, "WorkItem.allInstances", null, null).AsObject;
				Hashtable starts = new Hashtable();
				foreach (WorkItem item in items)
					starts[item] = item.Start;
				TimeItem bar = Chart.Bars(chart.Row("Hello world project"))[0];
				DateTime projectStart = bar.Start;
				Point p = Chart.Bar(bar);
				chart.Drag(p, new Point(p.X + chart.Pixels(5), p.Y));
				// The span is measured on the first item, and every other item must have moved by
				// exactly that span. Each sample item keeps its seven-day length.
				TimeSpan span = ((WorkItem) items[0]).Start - (DateTime) starts[items[0]];
				Assert.True(span > TimeSpan.FromDays(4));
				foreach (WorkItem item in items)
				{
					Assert.Equal((DateTime) starts[item] + span, item.Start);
					Assert.Equal(item.Start.AddDays(7), item.Stop);
				}
				Assert.Equal(projectStart + span, Chart.Bars(chart.Row("Hello world project"))[0].Start);
			}
		}

		[Fact]
		public void EditingANameCellRenamesTheProjectOrTheTask()
		{
			using (Chart chart = new Chart())
			{
				Project project = chart.Project("Hello world project");
				Task task = chart.Task("Hello world task #1");
				foreach (string name in new string[] { "Hello world project", "Hello world task #1" })
				{
					Point p = chart.Cell(chart.Row(name));
					// A double-click on the name cell opens a TextBox as the grid's first child
					// control, and Enter commits the text to Name. Task #1 then shows at index 1,
					// indented under the project.
					Chart.Raise(chart.Gantt.Grid, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0));
					TextBox editor = (TextBox) chart.Gantt.Grid.Controls[0];
					editor.Text = "Renamed " + name;
					Chart.Raise(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
				}
				Assert.Equal("Renamed Hello world project", project.Name);
				Assert.Equal("Renamed Hello world task #1", task.Name);
				Assert.Equal("  Renamed Hello world task #1", chart.Rows()[1]);
			}
		}
	}
}

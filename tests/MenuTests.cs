/*
 * Each test raises the context menu at a point on the grid or on the time-item area. It then
 * either reads which items are enabled or chooses one, and checks rows, bars and counts of live
 * domain objects. Dates are checked as day offsets from the date scale's StartTime, starting from
 * the sample data.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Borland.Eco.WinForm;
using ECOSample1;
using PlexityHide.GTP;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The context menu's jobs, as a right-click raises the menu where the pointer is and an item is chosen.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Joins the texts of the enabled items in menu order and skips "-" separators, for example
		/// "New project, Show ECO auto form".
		/// </summary>
		private static string Enabled(Menu.MenuItemCollection items)
		{
			ArrayList enabled = new ArrayList();
			foreach (MenuItem item in items)
				if (item.Enabled && item.Text != "-")
					enabled.Add(item.Text);
			return string.Join(", ", (string[]) enabled.ToArray(typeof(string)));
		}

		/// <summary>
		/// Counts live objects of a class through an OCL query such as "Task.allInstances".
		/// Subtasks are Tasks, so they count as Tasks too.
		/// </summary>
		private static int Count(Chart chart, string className)
		{
			return ((IList) chart.Form.EcoSpace.OclService.EvaluateAndSubscribe(null, className + ".allInstances", null, null).AsObject).Count;
		}

		/// <summary>
		/// Fails unless the project row has exactly one bar.
		/// </summary>
		private static TimeItem ProjectBar(Chart chart)
		{
			return Assert.Single(Chart.Bars(chart.Row("Hello world project")));
		}

		[Fact]
		public void PopupOffersWhatFitsTheCellRowOrBarUnderThePointer()
		{
			using (Chart chart = new Chart())
			{
				Grid grid = chart.Gantt.Grid;
				Control area = chart.Gantt.TimeItemArea;
				GridNode task = chart.Row("Hello world task #1");
				// The project cell, a task cell, a work item bar and the project bar each enable a
				// different set. Five pixels above the bottom of either control nothing is hit, so
				// only "New project" is enabled.
				Assert.Equal("New project, Remove project, New task, Show ECO auto form", Enabled(chart.Popup(grid, chart.Cell(chart.Row("Hello world project")))));
				Assert.Equal("New project, New task, Remove task, New work item, Show ECO auto form", Enabled(chart.Popup(grid, chart.Cell(task))));
				Assert.Equal("New project, New work item, Remove work item, Show ECO auto form", Enabled(chart.Popup(area, Chart.Bar(Chart.Bars(task)[0]))));
				Assert.Equal("New project, Show ECO auto form", Enabled(chart.Popup(area, Chart.Bar(ProjectBar(chart)))));
				Assert.Equal("New project", Enabled(chart.Popup(grid, new Point(100, grid.Height - 5))));
				Assert.Equal("New project", Enabled(chart.Popup(area, new Point(100, area.Height - 5))));
			}
		}

		[Fact]
		public void NewProjectAddsARootRow()
		{
			using (Chart chart = new Chart())
			{
				// The point lies below the five sample rows, so the new project becomes a root row
				// at index 5. It has no work items, so its bar has empty bounds.
				chart.Choose(chart.Gantt.Grid, new Point(100, chart.Gantt.Grid.Height - 5), "New project");
				Assert.Equal("New Project", chart.Rows()[5]);
				Assert.True(Assert.Single(Chart.Bars(chart.Row("New Project"))).Bounds.IsEmpty);
			}
		}

		[Fact]
		public void RemoveProjectDeletesItsTasksSubtasksAndWorkItems()
		{
			using (Chart chart = new Chart())
			{
				// Removing the project cascades, leaving no rows and no Project, Task or WorkItem
				// instances.
				chart.Choose(chart.Gantt.Grid, chart.Cell(chart.Row("Hello world project")), "Remove project");
				Assert.Empty(chart.Rows());
				Assert.Equal(0, Count(chart, "Project") + Count(chart, "Task") + Count(chart, "WorkItem"));
			}
		}

		[Fact]
		public void NewTaskOnAProjectIsATopLevelTaskAndOnATaskASubtask()
		{
			using (Chart chart = new Chart())
			{
				// A new task made on the project is appended as a top-level task. One made on task
				// #1 becomes its indented child.
				chart.Choose(chart.Gantt.Grid, chart.Cell(chart.Row("Hello world project")), "New task");
				chart.Choose(chart.Gantt.Grid, chart.Cell(chart.Row("Hello world task #1")), "New task");
				Assert.Equal(new string[] {
					"Hello world project",
					"  Hello world task #1",
					"    New Task",
					"  Hello world task #2",
					"    Hello world sub task #1 to task #2",
					"    Hello world sub task #2 to task #2",
					"  New Task" }, chart.Rows());
			}
		}

		[Fact]
		public void RemoveTaskDeletesItsSubtasksAndWorkItemsAndTheProjectBarFollows()
		{
			using (Chart chart = new Chart())
			{
				DateTime start = chart.Gantt.DateScaler.StartTime;
				// Stretching the second work item of sub task #2 by five days moves the project's
				// Stop from day 17 to day 22. Removing task #2 with its subtasks leaves task #1's
				// two items, so Stop returns to day 17.
				WorkItem late = chart.Task("Hello world sub task #2 to task #2").WorkItem[1];
				late.Stop = late.Stop.AddDays(5);
				Chart.Pump();
				Assert.Equal(start.AddDays(22), ProjectBar(chart).Stop);
				chart.Choose(chart.Gantt.Grid, chart.Cell(chart.Row("Hello world task #2")), "Remove task");
				Assert.Equal(new string[] { "Hello world project", "  Hello world task #1" }, chart.Rows());
				Assert.Equal(1, Count(chart, "Task"));
				Assert.Equal(2, Count(chart, "WorkItem"));
				Assert.Equal(start.AddDays(17), ProjectBar(chart).Stop);
			}
		}

		[Fact]
		public void NewWorkItemStartsAtThePointersTimeOrOnATaskCellAtTheChartsStart()
		{
			using (Chart chart = new Chart())
			{
				DateTime start = chart.Gantt.DateScaler.StartTime;
				GridNode row = chart.Row("Hello world task #1");
				// The pointer sits at day 25 in task #1's row, and the new bar, its third, starts
				// near that time, within two hours. It lasts three days and extends the project
				// bar to its Stop.
				chart.Choose(chart.Gantt.TimeItemArea, chart.At(row, start.AddDays(25)), "New work item");
				TimeItem bar = Chart.Bars(row)[2];
				Assert.True((bar.Start - start.AddDays(25)).Duration() < TimeSpan.FromHours(2));
				Assert.Equal(bar.Start.AddDays(3), bar.Stop);
				Assert.Equal(bar.Stop, ProjectBar(chart).Stop);

				row = chart.Row("Hello world task #2");
				// Made from a grid cell, the item starts at the chart's StartTime, which pulls the
				// project's Start back from day 2.
				chart.Choose(chart.Gantt.Grid, chart.Cell(row), "New work item");
				bar = Chart.Bars(row)[2];
				Assert.Equal(start, bar.Start);
				Assert.Same(chart.Task("Hello world task #2"), ((WorkItem) Chart.ObjectOf(bar)).Task);
				Assert.Equal(start, ProjectBar(chart).Start);
			}
		}

		[Fact]
		public void RemoveWorkItemTakesItsBarAwayAndTheProjectBarFollows()
		{
			using (Chart chart = new Chart())
			{
				GridNode row = chart.Row("Hello world task #1");
				WorkItem late = (WorkItem) Chart.ObjectOf(Chart.Bars(row)[1]);
				// The item is stretched first so that removing it visibly moves the project's Stop
				// back to day 17. Seven of the eight sample items remain.
				late.Stop = late.Stop.AddDays(5);
				Chart.Pump();
				chart.Choose(chart.Gantt.TimeItemArea, Chart.Bar(Chart.Bars(row)[1]), "Remove work item");
				Assert.Single(Chart.Bars(row));
				Assert.Equal(7, Count(chart, "WorkItem"));
				Assert.Equal(chart.Gantt.DateScaler.StartTime.AddDays(17), ProjectBar(chart).Stop);
			}
		}

		[Fact]
		public void AutoFormEditsTheHitObjectAndRefusesWhatDoesNotConvert()
		{
			using (Chart chart = new Chart())
			{
				GridNode row = chart.Row("Hello world task #1");
				WorkItem item = (WorkItem) Chart.ObjectOf(Chart.Bars(row)[0]);
				chart.Choose(chart.Gantt.TimeItemArea, Chart.Bar(Chart.Bars(row)[0]), "Show ECO auto form");
				// The auto form is the last opened form, and disposing it closes it after the
				// test.
				using (Form form = Application.OpenForms[Application.OpenForms.Count - 1])
				{
					Assert.IsType<AutoForm>(form);
					Assert.Equal("WorkItem", form.Text);
					TextBox start = (TextBox) form.Controls["Start"];
					string shown = start.Text;
					// "abc" does not convert to a date, so validation puts back the text shown
					// before.
					start.Text = "abc";
					Chart.Raise(start, "OnValidated", EventArgs.Empty);
					Assert.Equal(shown, start.Text);

					// The round trip through ToString and Parse keeps only what the text box can
					// carry, so the equality checks compare like with like.
					DateTime stop = DateTime.Parse(item.Stop.AddDays(2).ToString());
					TextBox box = (TextBox) form.Controls["Stop"];
					box.Text = stop.ToString();
					Chart.Raise(box, "OnValidated", EventArgs.Empty);
					Assert.Equal(stop, item.Stop);
					Assert.Equal(stop, Chart.Bars(row)[0].Stop);
				}
			}
		}
	}
}

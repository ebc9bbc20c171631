/*
 * Opens the window and checks the sample data as first shown: the five rows with their
 * indentation, then each row's bars, with dates as day offsets from the date scale's start.
 */
using System;
using ECOSample1;
using PlexityHide.GTP;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsTheSampleProjectItsTasksSubtasksAndBars()
		{
			using (Chart chart = new Chart())
			{
				Assert.Equal(new string[] {
					"Hello world project",
					"  Hello world task #1",
					"  Hello world task #2",
					"    Hello world sub task #1 to task #2",
					"    Hello world sub task #2 to task #2" }, chart.Rows());
				DateTime start = chart.Gantt.DateScaler.StartTime;
				foreach (GridNode node in chart.Gantt.Rows)
				{
					TimeItem[] bars = Chart.Bars(node);
					// Every task row, subtasks included, has two WorkItem bars from day 2 to day
					// 17. The project row's single bar spans the same range.
					if (Chart.ObjectOf(node) is Task)
					{
						Assert.Equal(2, bars.Length);
						Assert.Equal(start.AddDays(2), bars[0].Start);
						Assert.Equal(start.AddDays(17), bars[1].Stop);
						Assert.IsType<WorkItem>(Chart.ObjectOf(bars[0]));
					}
					else
					{
						TimeItem bar = Assert.Single(bars);
						Assert.Equal(start.AddDays(2), bar.Start);
						Assert.Equal(start.AddDays(17), bar.Stop);
					}
				}
			}
		}
	}
}

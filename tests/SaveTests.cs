/*
 * Works on a fresh EcoSpace without the window, adding a project with one task. It checks that
 * UpdateDatabase empties the dirty list and that a later name change marks only the task dirty.
 */
using ECOSample1;
using Xunit;

namespace Tests
{
	public class SaveTests
	{
		[Fact]
		public void UpdateDatabaseTakesTheSavedObjectsOffTheDirtyList()
		{
			using (ECOSample1EcoSpace space = new ECOSample1EcoSpace())
			{
				space.Active = true;
				Project project = new Project(space);
				Task task = new Task(space);
				project.Task.Add(task);
				Assert.Equal(2, space.DirtyListService.AllDirtyObjects().Count);
				space.UpdateDatabase();
				Assert.Empty(space.DirtyListService.AllDirtyObjects());
				task.Name = "changed";
				Assert.Same(task.AsIObject(), Assert.Single(space.DirtyListService.AllDirtyObjects()));
			}
		}
	}
}

/*
 * Shows projects, their tasks and subtasks, and the work items of each task in a Gantt control
 * that is bound to an ECO object space. The constructor creates and activates the space. On load
 * the form seeds sample data if there are no projects, then binds the project list as the grid's
 * root nodes. As each node is inserted, handlers attach child lists and a time-item layer: a
 * project gets one bar whose Start/Stop are derived by walking all its work items, and a task gets
 * its own work items. The context menu's Popup records what is under the mouse in shared fields,
 * which the menu click handlers then act on.
 */
namespace ECOSample1
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using PlexityHide.GTP;
	using Borland.Eco.WinForm;
	using Borland.Eco.Handles;
	using Borland.Eco.ObjectRepresentation;

	/// <summary>
	/// Summary description for WinForm.
	/// </summary>
	public class WinForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private Borland.Eco.Handles.ReferenceHandle rhRoot;
		private Borland.Eco.WinForm.EcoActionExtender EcoGlobalActions;
		private Borland.Eco.WinForm.EcoDragDropExtender EcoDragDrop;
		private Borland.Eco.WinForm.EcoAutoFormExtender EcoAutoForms;
		private Borland.Eco.WinForm.EcoListActionExtender EcoListActions;
		private ECOSample1EcoSpace m_EcoSpace;
		private Borland.Eco.Handles.ExpressionHandle expressionHandle_projects;
		private PlexityHide.GTP.Gantt gantt1;   
		private ContextMenu contextMenu1;
		private MenuItem mi_proj_New;
		private MenuItem mi_proj_Del;
		private MenuItem menuItem3;
		private MenuItem mi_ta_New;
		private MenuItem mi_ta_Del;
		private MenuItem menuItem6;
		private MenuItem mi_wi_New;
		private MenuItem mi_wi_Del;
		private MenuItem menuItem1;
		private MenuItem mi_AutoForm;
		public ECOSample1EcoSpace EcoSpace
		{
			get { return m_EcoSpace; }
		}

		/// <summary>
		/// Object under the mouse at the last menu popup: a project, task or work item. Popup
		/// resets it to null, and the delete and auto-form handlers cast it.
		/// </summary>
		private object cmHitObject = null;
		/// <summary>
		/// Popup fills this field and the next one, and mi_wi_New_Click reads them. The task is
		/// null unless the popup was over a task cell or a task row.
		/// </summary>
		private DateTime timeForNewWorkItems;
		private Task taskForNewWorkItems;

		/// <summary>
		/// InitializeComponent must run first because it creates rhRoot, which then gets the space.
		/// The space is activated only after it is attached to the root handle.
		/// </summary>
		public WinForm()
		{
			InitializeComponent();

			m_EcoSpace = new ECOSample1EcoSpace();
			rhRoot.EcoSpace = m_EcoSpace;
			m_EcoSpace.Active = true;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rhRoot = new Borland.Eco.Handles.ReferenceHandle();
			PlexityHide.GTP.CellLayout cellLayout1 = new PlexityHide.GTP.CellLayout();
			PlexityHide.GTP.LineOption lineOption1 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption2 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption3 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption4 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.CellLayout cellLayout2 = new PlexityHide.GTP.CellLayout();
			PlexityHide.GTP.LineOption lineOption5 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption6 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption7 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption8 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.CellLayout cellLayout3 = new PlexityHide.GTP.CellLayout();
			PlexityHide.GTP.LineOption lineOption9 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption10 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption11 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.LineOption lineOption12 = new PlexityHide.GTP.LineOption();
			PlexityHide.GTP.GridColumn gridColumn1 = new PlexityHide.GTP.GridColumn();
			PlexityHide.GTP.TimeItemLayout timeItemLayout1 = new PlexityHide.GTP.TimeItemLayout();
			PlexityHide.GTP.TimeItemLayout timeItemLayout2 = new PlexityHide.GTP.TimeItemLayout();
			OclColumn oclColumn1 = new OclColumn();
			EventDerivedColumn eventDerivedColumn1 = new EventDerivedColumn();
			EventDerivedColumn eventDerivedColumn2 = new EventDerivedColumn();
			this.EcoDragDrop = new Borland.Eco.WinForm.EcoDragDropExtender();
			this.EcoGlobalActions = new Borland.Eco.WinForm.EcoActionExtender();
			this.EcoAutoForms = new Borland.Eco.WinForm.EcoAutoFormExtender();
			this.EcoListActions = new Borland.Eco.WinForm.EcoListActionExtender();
			this.gantt1 = new PlexityHide.GTP.Gantt(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mi_proj_New = new System.Windows.Forms.MenuItem();
			this.mi_proj_Del = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mi_ta_New = new System.Windows.Forms.MenuItem();
			this.mi_ta_Del = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mi_wi_New = new System.Windows.Forms.MenuItem();
			this.mi_wi_Del = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mi_AutoForm = new System.Windows.Forms.MenuItem();
			this.expressionHandle_projects = new Borland.Eco.Handles.ExpressionHandle();
			this.SuspendLayout();
			// 
			// rhRoot
			// 
			this.rhRoot.EcoSpaceType = typeof(ECOSample1.ECOSample1EcoSpace);
			// 
			// EcoGlobalActions
			// 
			this.EcoGlobalActions.RootHandle = this.rhRoot;
			// 
			// gantt1
			// 
			this.gantt1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.gantt1.BackColor = System.Drawing.Color.White;
			this.gantt1.CollisionDetectionSyncron = false;
			this.gantt1.ContextMenu = this.contextMenu1;
			this.gantt1.DateScalerHeight = 48;
			this.gantt1.DateScalerProperties.FishEyeColor = System.Drawing.Color.AliceBlue;
			this.gantt1.DateScalerProperties.FishEyeenabled = false;
			this.gantt1.DateScalerProperties.FishEyeMagnification = default(PlexityHide.GTP.FishEyeMagnification);
			this.gantt1.DateScalerProperties.LowerBound = new System.DateTime(1000, 1, 1, 0, 0, 0, 0);
			this.gantt1.DateScalerProperties.MarkerTextColor = System.Drawing.Color.Black;
			this.gantt1.DateScalerProperties.ResizeType = PlexityHide.GTP.ResizingType.None;
			this.gantt1.DateScalerProperties.ScaleMarkerColor = System.Drawing.Color.Black;
			this.gantt1.DateScalerProperties.ShowWeekNumbers = false;
			this.gantt1.DateScalerProperties.SpanTextColor = System.Drawing.Color.SlateGray;
			this.gantt1.DateScalerProperties.StartOfWeek = System.DayOfWeek.Sunday;
			this.gantt1.DateScalerProperties.StartTime = new System.DateTime(2003, 8, 5, 4, 40, 33, 773);
			this.gantt1.DateScalerProperties.StopTime = new System.DateTime(2003, 9, 5, 7, 13, 44, 862);
			this.gantt1.DateScalerProperties.UpperBound = new System.DateTime(8000, 1, 1, 0, 0, 0, 0);
			this.gantt1.DrawPyjamas = true;
			this.gantt1.FocusedTimeItem = null;
			this.gantt1.GridProperties.AutoCreateColumnsFromDataset = false;
			this.gantt1.GridProperties.BackColor = System.Drawing.Color.White;
			this.gantt1.GridProperties.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gantt1.GridProperties.BottomColor = System.Drawing.Color.White;
			cellLayout1.BackgroundColor = System.Drawing.Color.White;
			cellLayout1.BackgroundUse = false;
			cellLayout1.DeSelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout1.EndEllipsis = false;
			cellLayout1.Font = new System.Drawing.Font("Times New Roman", 14F);
			cellLayout1.FontColor = System.Drawing.Color.White;
			cellLayout1.HeaderBackgroundColor = System.Drawing.Color.Brown;
			cellLayout1.HeaderBackgroundGradiantColor = System.Drawing.Color.IndianRed;
			cellLayout1.HorzAlign = System.Drawing.StringAlignment.Near;
			cellLayout1.ImageIndex_Select = -1;
			cellLayout1.ImageIndex_UnSelect = -1;
			lineOption1.Color = System.Drawing.Color.LightGray;
			lineOption1.Use = true;
			lineOption1.Width = 1;
			cellLayout1.LineBottom = lineOption1;
			lineOption2.Color = System.Drawing.Color.LightGray;
			lineOption2.Use = false;
			lineOption2.Width = 1;
			cellLayout1.LineLeft = lineOption2;
			lineOption3.Color = System.Drawing.Color.LightGray;
			lineOption3.Use = true;
			lineOption3.Width = 1;
			cellLayout1.LineRight = lineOption3;
			lineOption4.Color = System.Drawing.Color.LightGray;
			lineOption4.Use = false;
			lineOption4.Width = 1;
			cellLayout1.LineTop = lineOption4;
			cellLayout1.MinHeight = 19;
			cellLayout1.Name = "Default";
			cellLayout1.Padding = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout1.SelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout1.Spacing = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout1.VertAlign = System.Drawing.StringAlignment.Near;
			cellLayout2.BackgroundColor = System.Drawing.Color.White;
			cellLayout2.BackgroundUse = false;
			cellLayout2.DeSelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout2.EndEllipsis = false;
			cellLayout2.Font = new System.Drawing.Font("Times New Roman", 14F, System.Drawing.FontStyle.Bold);
			cellLayout2.FontColor = System.Drawing.SystemColors.ControlText;
			cellLayout2.HeaderBackgroundColor = System.Drawing.SystemColors.ControlDark;
			cellLayout2.HeaderBackgroundGradiantColor = System.Drawing.SystemColors.ControlLight;
			cellLayout2.HorzAlign = System.Drawing.StringAlignment.Near;
			cellLayout2.ImageIndex_Select = -1;
			cellLayout2.ImageIndex_UnSelect = -1;
			lineOption5.Color = System.Drawing.Color.LightGray;
			lineOption5.Use = false;
			lineOption5.Width = 1;
			cellLayout2.LineBottom = lineOption5;
			lineOption6.Color = System.Drawing.Color.LightGray;
			lineOption6.Use = false;
			lineOption6.Width = 1;
			cellLayout2.LineLeft = lineOption6;
			lineOption7.Color = System.Drawing.Color.LightGray;
			lineOption7.Use = false;
			lineOption7.Width = 1;
			cellLayout2.LineRight = lineOption7;
			lineOption8.Color = System.Drawing.Color.DimGray;
			lineOption8.Use = true;
			lineOption8.Width = 2;
			cellLayout2.LineTop = lineOption8;
			cellLayout2.MinHeight = 23;
			cellLayout2.Name = "proj";
			cellLayout2.Padding = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout2.SelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout2.Spacing = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout2.VertAlign = System.Drawing.StringAlignment.Center;
			cellLayout3.BackgroundColor = System.Drawing.Color.White;
			cellLayout3.BackgroundUse = false;
			cellLayout3.DeSelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout3.EndEllipsis = false;
			cellLayout3.Font = new System.Drawing.Font("Times New Roman", 10F);
			cellLayout3.FontColor = System.Drawing.SystemColors.ControlText;
			cellLayout3.HeaderBackgroundColor = System.Drawing.SystemColors.ControlDark;
			cellLayout3.HeaderBackgroundGradiantColor = System.Drawing.SystemColors.ControlLight;
			cellLayout3.HorzAlign = System.Drawing.StringAlignment.Near;
			cellLayout3.ImageIndex_Select = -1;
			cellLayout3.ImageIndex_UnSelect = -1;
			lineOption9.Color = System.Drawing.Color.LightGray;
			lineOption9.Use = false;
			lineOption9.Width = 1;
			cellLayout3.LineBottom = lineOption9;
			lineOption10.Color = System.Drawing.Color.LightGray;
			lineOption10.Use = false;
			lineOption10.Width = 1;
			cellLayout3.LineLeft = lineOption10;
			lineOption11.Color = System.Drawing.Color.LightGray;
			lineOption11.Use = false;
			lineOption11.Width = 1;
			cellLayout3.LineRight = lineOption11;
			lineOption12.Color = System.Drawing.Color.LightGray;
			lineOption12.Use = false;
			lineOption12.Width = 1;
			cellLayout3.LineTop = lineOption12;
			cellLayout3.MinHeight = 19;
			cellLayout3.Name = "task";
			cellLayout3.Padding = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout3.SelectedColor = System.Drawing.SystemColors.Highlight;
			cellLayout3.Spacing = new System.Drawing.Rectangle(0, 0, 0, 0);
			cellLayout3.VertAlign = System.Drawing.StringAlignment.Near;
			this.gantt1.GridProperties.CellLayouts.Add(cellLayout1);
			this.gantt1.GridProperties.CellLayouts.Add(cellLayout2);
			this.gantt1.GridProperties.CellLayouts.Add(cellLayout3);
			gridColumn1.AllowMove = true;
			gridColumn1.AllowResize = true;
			gridColumn1.ColumnDerivedFromDS = false;
			gridColumn1.DataSourceColumn = "Name";
			gridColumn1.DataSourceColumnType = null;
			gridColumn1.Hide = false;
			gridColumn1.LayoutName = "Default";
			gridColumn1.ReadOnly = false;
			gridColumn1.Title = "Name";
			gridColumn1.Tree = true;
			gridColumn1.Type = PlexityHide.GTP.CellType.String;
			gridColumn1.Width = 350;
			this.gantt1.GridProperties.Columns.Add(gridColumn1);
			this.gantt1.GridProperties.DrawPyjamas = true;
			this.gantt1.GridProperties.HasHeader = true;
			this.gantt1.GridProperties.ImageList = null;
			this.gantt1.GridProperties.PyjamasColor = System.Drawing.Color.White;
			this.gantt1.GridProperties.PyjamasGradientColor = System.Drawing.Color.WhiteSmoke;
			this.gantt1.GridProperties.RootNodes_DataMember = null;
			this.gantt1.GridProperties.RootNodes_DataSource = null;
			this.gantt1.GridWidth = 350;
			this.gantt1.ImageList = null;
			this.gantt1.Location = new System.Drawing.Point(8, 8);
			this.gantt1.Name = "gantt1";
			this.gantt1.PyjamasColor = System.Drawing.Color.WhiteSmoke;
			this.gantt1.PyjamasGradientColor = System.Drawing.Color.White;
			this.gantt1.Size = new System.Drawing.Size(780, 476);
			this.gantt1.TabIndex = 0;
			this.gantt1.Text = "gantt1";
			timeItemLayout1.AllowChangeRow = false;
			timeItemLayout1.AllowMove = true;
			timeItemLayout1.AllowResizeEast = false;
			timeItemLayout1.AllowResizeWest = false;
			timeItemLayout1.BottomInset = 10;
			timeItemLayout1.BrushKind = PlexityHide.GTP.BrushKind.Solid;
			timeItemLayout1.Color = System.Drawing.Color.DodgerBlue;
			timeItemLayout1.FixedSize = 16;
			timeItemLayout1.FixedSizeUse = false;
			timeItemLayout1.FrameColor = System.Drawing.Color.Black;
			timeItemLayout1.GradientColor = System.Drawing.Color.RoyalBlue;
			timeItemLayout1.HatchStyle = System.Drawing.Drawing2D.HatchStyle.Horizontal;
			timeItemLayout1.ImageIndex = 0;
			timeItemLayout1.Name = "proj";
			timeItemLayout1.SelectHandles = System.Drawing.Color.Empty;
			timeItemLayout1.Shadow = true;
			timeItemLayout1.ShadowColor = System.Drawing.Color.Gray;
			timeItemLayout1.SnapStartTime = System.TimeSpan.Parse("00:00:00");
			timeItemLayout1.SnapStopTime = System.TimeSpan.Parse("00:00:00");
			timeItemLayout1.TimeItemStyle = PlexityHide.GTP.TimeItemStyle.MarginalBrush;
			timeItemLayout1.TopInset = 10;
			timeItemLayout2.AllowChangeRow = true;
			timeItemLayout2.AllowMove = true;
			timeItemLayout2.AllowResizeEast = true;
			timeItemLayout2.AllowResizeWest = true;
			timeItemLayout2.BottomInset = 0;
			timeItemLayout2.BrushKind = PlexityHide.GTP.BrushKind.ForwardDiagonal;
			timeItemLayout2.Color = System.Drawing.Color.Yellow;
			timeItemLayout2.FixedSize = 16;
			timeItemLayout2.FixedSizeUse = false;
			timeItemLayout2.FrameColor = System.Drawing.Color.Black;
			timeItemLayout2.GradientColor = System.Drawing.Color.Gold;
			timeItemLayout2.HatchStyle = System.Drawing.Drawing2D.HatchStyle.Horizontal;
			timeItemLayout2.ImageIndex = 0;
			timeItemLayout2.Name = "work";
			timeItemLayout2.SelectHandles = System.Drawing.Color.Black;
			timeItemLayout2.Shadow = false;
			timeItemLayout2.ShadowColor = System.Drawing.Color.DeepPink;
			timeItemLayout2.SnapStartTime = System.TimeSpan.Parse("00:00:00");
			timeItemLayout2.SnapStopTime = System.TimeSpan.Parse("00:00:00");
			timeItemLayout2.TimeItemStyle = PlexityHide.GTP.TimeItemStyle.GradientFill;
			timeItemLayout2.TopInset = 0;
			this.gantt1.TimeItemLayouts.Add(timeItemLayout1);
			this.gantt1.TimeItemLayouts.Add(timeItemLayout2);
			this.gantt1.TodayLine = true;
			this.gantt1.VerticalDayStripes = false;
			this.gantt1.VerticalDayStripes_Days = new bool[] {
																 true,
																 false,
																 false,
																 false,
																 false,
																 false,
																 true};
			this.gantt1.VerticalLines = true;
			this.gantt1.OnNodeInserted += new PlexityHide.GTP.NodeEventHandler(this.gantt1_OnNodeInserted);
			this.gantt1.OnTimeItem_ChangeRow += new PlexityHide.GTP.TimeItemEvent(this.gantt1_OnTimeItem_ChangeRow);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mi_proj_New,
																						 this.mi_proj_Del,
																						 this.menuItem3,
																						 this.mi_ta_New,
																						 this.mi_ta_Del,
																						 this.menuItem6,
																						 this.mi_wi_New,
																						 this.mi_wi_Del,
																						 this.menuItem1,
																						 this.mi_AutoForm});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// mi_proj_New
			// 
			this.mi_proj_New.Index = 0;
			this.mi_proj_New.Text = "New project";
			this.mi_proj_New.Click += new System.EventHandler(this.mi_proj_New_Click);
			// 
			// mi_proj_Del
			// 
			this.mi_proj_Del.Index = 1;
			this.mi_proj_Del.Text = "Remove project";
			this.mi_proj_Del.Click += new System.EventHandler(this.mi_proj_Del_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// mi_ta_New
			// 
			this.mi_ta_New.Index = 3;
			this.mi_ta_New.Text = "New task";
			this.mi_ta_New.Click += new System.EventHandler(this.mi_ta_New_Click);
			// 
			// mi_ta_Del
			// 
			this.mi_ta_Del.Index = 4;
			this.mi_ta_Del.Text = "Remove task";
			this.mi_ta_Del.Click += new System.EventHandler(this.mi_ta_Del_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";
			// 
			// mi_wi_New
			// 
			this.mi_wi_New.Index = 6;
			this.mi_wi_New.Text = "New work item";
			this.mi_wi_New.Click += new System.EventHandler(this.mi_wi_New_Click);
			// 
			// mi_wi_Del
			// 
			this.mi_wi_Del.Index = 7;
			this.mi_wi_Del.Text = "Remove work item";
			this.mi_wi_Del.Click += new System.EventHandler(this.mi_wi_Del_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 8;
			this.menuItem1.Text = "-";
			// 
			// mi_AutoForm
			// 
			this.mi_AutoForm.Index = 9;
			this.mi_AutoForm.Text = "Show ECO auto form";
			this.mi_AutoForm.Click += new System.EventHandler(this.mi_AutoForm_Click);
			// 
			// expressionHandle_projects
			// 
			oclColumn1.Expression = "self.Name";
			oclColumn1.Name = "name";
			eventDerivedColumn1.Name = "Start";
			eventDerivedColumn1.TypeName = "System.DateTime";
			eventDerivedColumn2.IsReadOnly = true;
			eventDerivedColumn2.Name = "Stop";
			eventDerivedColumn2.TypeName = "System.DateTime";
			this.expressionHandle_projects.Columns.AddRange(new Borland.Eco.Handles.AbstractColumn[] {
																										 oclColumn1,
																										 eventDerivedColumn1,
																										 eventDerivedColumn2});
			this.expressionHandle_projects.Expression = "Project.allInstances";
			this.expressionHandle_projects.RootHandle = this.rhRoot;
			this.expressionHandle_projects.DeriveValue += new Borland.Eco.Handles.DeriveEventHandler(this.expressionHandle_projects_DeriveValue);
			this.expressionHandle_projects.ReverseDeriveValue += new Borland.Eco.Handles.ReverseDeriveEventHandler(this.expressionHandle_projects_ReverseDeriveValue);
			// 
			// WinForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(808, 502);
			this.Controls.Add(this.gantt1);
			this.Name = "WinForm";
			this.Text = "WinForm";
			this.Load += new System.EventHandler(this.WinForm_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]	      
		static void Main() 
		{
			Borland.Eco.Windows.Forms.WinFormDequeuer.Active = true;
			Application.Run(new WinForm());
		}

		/// <summary>
		/// Adds two 7-day work items to t, placed relative to the scaler's start time S: one from
		/// S+2 to S+9 days and one from S+10 to S+17 days.
		/// </summary>
		private void AddWorkItems(Task t)
		{
			WorkItem wi = new WorkItem(EcoSpace); wi.Task = t;
			wi.Start = gantt1.DateScaler.StartTime.AddDays(2);
			wi.Stop = wi.Start.AddDays(7);
			wi = new WorkItem(EcoSpace); wi.Task = t;
			wi.Start = gantt1.DateScaler.StartTime.AddDays(10);
			wi.Stop = wi.Start.AddDays(7);
		}

		private void WinForm_Load(object sender, System.EventArgs e)
		{
			// Seeds sample data only when Project.allInstances is empty.
			if (expressionHandle_projects.GetList().Count == 0)
			{
				Project p = new Project(EcoSpace);
				p.Name = "Hello world project";
				
				Task t = new Task(EcoSpace);
				p.Task.Add(t); t.Name = "Hello world task #1";
				AddWorkItems(t);

				t = new Task(EcoSpace);
				p.Task.Add(t); t.Name = "Hello world task #2";
				AddWorkItems(t);

				// By this point t refers to task #2, so both subtasks are added under task #2 and
				// not task #1.
				Task t2 = new Task(EcoSpace);
				t.subtasks.Add(t2); t2.Name = "Hello world sub task #1 to task #2";
				AddWorkItems(t2);

				t2 = new Task(EcoSpace);
				t.subtasks.Add(t2); t2.Name = "Hello world sub task #2 to task #2";
				AddWorkItems(t2);
			}

			// Binding the root list makes the grid insert one node per project, and each insert
			// fires gantt1_OnNodeInserted.
			gantt1.GridProperties.RootNodes_DataSourceList = expressionHandle_projects.GetList();
		}

		private void gantt1_OnNodeInserted(PlexityHide.GTP.Grid aGrid, NodeEventArgs e)
		{
			// Wraps the node's bound element in its own reference handle, so OCL handles and
			// derived columns can use that object as their root.
			RenderedTuple rt = e.GridNode.ListItemWhenDataBound() as RenderedTuple;
			ReferenceHandle rh = new ReferenceHandle();
			rh.EcoSpace = rhRoot.EcoSpace;
			rh.SetElement(rt.Element);
			if (rt.Element.AsObject is Project)
			{
				ExpressionHandle hnd = new ExpressionHandle();
				OclColumn col1 = new OclColumn(); col1.Expression = "Name";
				hnd.Columns.Add(col1);
				// Keeps only tasks without an owner, so subtasks appear only under their parent
				// task's node, through the Task branch below.
				hnd.Expression = "self.Task->select(owner->isempty())";
				hnd.RootHandle = rh;
				e.GridNode.GetCell(0).Layout = gantt1.Grid.CellLayouts.GetFromName("proj");
				e.GridNode.SubNodes_DataSourceList = hnd.GetList();
				
				EventDerivedColumn start = new EventDerivedColumn();
				EventDerivedColumn stop = new EventDerivedColumn();
				start.IsReadOnly = false; start.Name = "Start";
				start.TypeName = "System.DateTime";
				// Only Start is writable. Dragging the project bar goes through the reverse-derive
				// handler, which shifts the work items, and Stop is then recomputed from them.
				stop.IsReadOnly = true; stop.Name = "Stop";
				stop.TypeName = "System.DateTime";
				rh.Columns.Add(start);
				rh.Columns.Add(stop);
				// The same handlers serve the top-level project list and these per-project
				// handles, and both switch on the column name.
				rh.DeriveValue += new DeriveEventHandler(expressionHandle_projects_DeriveValue);
				rh.ReverseDeriveValue += new ReverseDeriveEventHandler(expressionHandle_projects_ReverseDeriveValue);
				// The layer's NameInDS values must match the derived column names, or the bar has
				// no times to draw.
				Layer ly = GanttRow.FromGridNode(e.GridNode).Layers[0];
				ly.NameInDS_Start = "Start";
				ly.NameInDS_Stop = "Stop";
				ly.TimeItemLayout = "proj";
				ly.DataSourceList = rh.GetList();
			}
			else if (rt.Element.AsObject is Task)
			{
				// For a task, the child nodes are its subtasks and the bars are its work items,
				// read through plain OCL Start/Stop columns. The "work" layout allows moving,
				// resizing and changing rows.
				ExpressionHandle hnd = new ExpressionHandle();
				OclColumn col1 = new OclColumn(); col1.Expression = "Name";
				hnd.Columns.Add(col1);
				hnd.Expression = "subtasks";
				hnd.RootHandle = rh;
				e.GridNode.SubNodes_DataSourceList = hnd.GetList();
				e.GridNode.GetCell(0).Layout = gantt1.Grid.CellLayouts.GetFromName("task");
				
				ExpressionHandle hnd2 = new ExpressionHandle();
				OclColumn col2 = new OclColumn(); col2.Name = "Start"; 
				col2.Expression = "self.Start";
				hnd2.Columns.Add(col2);
				OclColumn col3 = new OclColumn(); col3.Name = "Stop"; 
				col3.Expression = "self.Stop";
				hnd2.Columns.Add(col3);
				hnd2.Expression = "workitem";
				hnd2.RootHandle = rh;
				Layer ly = GanttRow.FromGridNode(e.GridNode).Layers[0];
				ly.NameInDS_Start = "Start";
				ly.NameInDS_Stop = "Stop";
				ly.TimeItemLayout = "work";
				ly.DataSourceList = hnd2.GetList();
			}
		}

        private void contextMenu1_Popup(object sender, System.EventArgs e)
        {
            // Only "New project" starts enabled. Each hit case below enables just the actions that
            // fit the object under the mouse.
            mi_proj_New.Enabled = true;
            mi_proj_Del.Enabled = false;
            mi_ta_New.Enabled = false;
            mi_ta_Del.Enabled = false;
            mi_wi_New.Enabled = false;
            mi_wi_Del.Enabled = false;
            mi_AutoForm.Enabled = false;

            cmHitObject = null;
            taskForNewWorkItems = null;

            // The mouse position is converted separately for the grid and for the time-item area,
            // since each has its own client origin.
            System.Drawing.Point p1 = gantt1.Grid.PointToClient(Control.MousePosition);
            Cell c1 = gantt1.Grid.GridStructure.CellFromXY(p1.X, p1.Y);
			if (c1 != null)
			{
				cmHitObject = (c1.Node.ListItemWhenDataBound() as RenderedTuple).Element.AsObject;
                if ((c1.Node.ListItemWhenDataBound() as RenderedTuple).Element.AsObject is Project)
                {
                    mi_proj_Del.Enabled = true;
                    mi_ta_New.Enabled = true;
				}
                else if ((c1.Node.ListItemWhenDataBound() as RenderedTuple).Element.AsObject is Task)
                {
                    mi_ta_New.Enabled = true;
                    mi_ta_Del.Enabled = true;
                    mi_wi_New.Enabled = true;
                    taskForNewWorkItems = cmHitObject as Task;
                    // A popup over a task cell places a new work item at the visible start of the
                    // date scale.
                    timeForNewWorkItems = gantt1.DateScaler.StartTime;
                }
			}
			else
			{
                // Outside the grid: the row is found from Y and the time from X. A new work item
                // is offered only on task rows, and delete only when the bar under the mouse is a
                // work item. A project bar sets cmHitObject but enables only the auto form.
                System.Drawing.Point p2 = gantt1.TimeItemArea.PointToClient(Control.MousePosition);
                GanttRow gr = gantt1.GanttRowFromY(p2.Y);
                if (gr != null)
                {
                    timeForNewWorkItems = gantt1.DateScaler.PixelToTime(p2.X);
                    mi_wi_New.Enabled = (gr.GridNode.ListItemWhenDataBound() as RenderedTuple).Element.AsObject is Task;
                    if (mi_wi_New.Enabled) taskForNewWorkItems = ((gr.GridNode.ListItemWhenDataBound() as RenderedTuple).Element.AsObject as Task);
                    PlexityHide.GTP.TimeItem ti1 = gr.TimeItemFromXY(p2.X, p2.Y);
                    if (ti1 != null)
                    {
                        cmHitObject = (ti1.ListItemWhenDataBound() as RenderedTuple).Element.AsObject;
                        mi_wi_Del.Enabled = cmHitObject is WorkItem;
                    }
                }
			}

			// The auto form is offered for any hit object, including a project bar.
			if (cmHitObject != null) mi_AutoForm.Enabled = true;
		}

		private void mi_AutoForm_Click(object sender, System.EventArgs e)
		{
			new AutoForm(cmHitObject).Show();
		}

		private void mi_proj_New_Click(object sender, System.EventArgs e)
		{
            // The new project is created unattached. The grid shows it only if the bound project
            // list refreshes.
            Project p = new Project(EcoSpace);
            p.Name = "New Project";
		}

        private void mi_proj_Del_Click(object sender, System.EventArgs e)
        {
            (cmHitObject as Project).AsIObject().Delete();
        }

        private void mi_ta_New_Click(object sender, System.EventArgs e)
        {
            Task newTask = new Task(EcoSpace);
            newTask.Name = "New Task";
            // Over a task, the new task becomes its subtask. Over a project, it becomes a
            // top-level task of that project. Otherwise it is left without a parent.
            if (cmHitObject is Task) 
                newTask.owner = (cmHitObject as Task);
            else if (cmHitObject is Project)
                newTask.Project = (cmHitObject as Project);
		}

        private void mi_ta_Del_Click(object sender, System.EventArgs e)
        {
            (cmHitObject as Task).AsIObject().Delete();
		}

        private void mi_wi_New_Click(object sender, System.EventArgs e)
        {
            // Creates a 3-day work item at the time picked in Popup, for example a click at time T
            // gives T to T+3 days.
            WorkItem newWorkItem = new WorkItem(EcoSpace);
            newWorkItem.Start = timeForNewWorkItems;
            newWorkItem.Stop = newWorkItem.Start.AddDays(3);
            newWorkItem.Task = taskForNewWorkItems;
        }

        private void mi_wi_Del_Click(object sender, System.EventArgs e)
        {
            (cmHitObject as WorkItem).AsIObject().Delete();
		}

		private void gantt1_OnTimeItem_ChangeRow(PlexityHide.GTP.Gantt aGantt, TimeItemEventArgs e)
		{
            // The control is never allowed to move the bar itself. When both rows are task rows,
            // the move is made in the model by reassigning the work item's Task.
            e.Allow = false;
            if ((e.NewGanttRow.GridNode.ListItemWhenDataBound() as RenderedTuple).Element.AsObject is Task)
                if ((e.TimeItem.GanttRow.GridNode.ListItemWhenDataBound() as RenderedTuple).Element.AsObject is Task)
                {
                    WorkItem wi = (e.TimeItem.ListItemWhenDataBound() as RenderedTuple).Element.AsObject as WorkItem;
                    wi.Task = (e.NewGanttRow.GridNode.ListItemWhenDataBound() as RenderedTuple).Element.AsObject as Task;
                }
		}

		/// <summary>
		/// Recursively folds the work items of t and all its subtasks into x. The minimum Start is
		/// used when LowNotHigh is true, and the maximum Stop otherwise. Each level also subscribes
		/// subs to the work item times and the subtask list, so edits or added subtasks trigger a
		/// new derivation.
		/// </summary>
		private void TraverseTaskAndFind(Task t, bool LowNotHigh, ref DateTime x, Borland.Eco.Subscription.ISubscriber subs)
		{
			for (int i=0; i<t.WorkItem.Count; i++)
                if (LowNotHigh) { if (t.WorkItem[i].Start < x) x = t.WorkItem[i].Start; }
                else { if (t.WorkItem[i].Stop > x) x = t.WorkItem[i].Stop; }
			for (int i=0; i<t.subtasks.Count; i++) 
				TraverseTaskAndFind(t.subtasks[i], LowNotHigh, ref x, subs);
            if (LowNotHigh) EcoSpace.OclService.EvaluateAndSubscribe(t.AsIObject(), "self.WorkItem.Start", subs, subs);
            else EcoSpace.OclService.EvaluateAndSubscribe(t.AsIObject(), "self.WorkItem.Stop", subs, subs);
            EcoSpace.OclService.EvaluateAndSubscribe(t.AsIObject(), "subtasks", subs, subs);
        }

		/// <summary>
		/// Seeds the result with MaxValue for a minimum and MinValue for a maximum. A project
		/// without work items returns those extremes. Example: work items starting at S+2 and S+10
		/// give Start = S+2.
		/// </summary>
		private DateTime TraverseProjectAndFind(Project p, bool LowNotHigh, Borland.Eco.Subscription.ISubscriber subs)
		{
            DateTime result = DateTime.MaxValue;
            if (!LowNotHigh) result = DateTime.MinValue;
            for (int i=0; i<p.Task.Count; i++)
				TraverseTaskAndFind(p.Task[i], LowNotHigh, ref result, subs);
            // Subscribing to the project's task list makes added or removed tasks re-derive the
            // value.
            EcoSpace.OclService.EvaluateAndSubscribe(p.AsIObject(), "task", subs, subs);
            return result;
        }

		/// <summary>
		/// Supplies the derived Start and Stop columns of a project, shared by the list handle and
		/// the per-project handles. The result variable is created as a DateTime.
		/// </summary>
		private void expressionHandle_projects_DeriveValue(object sender, Borland.Eco.Handles.DeriveEventArgs e)
		{
			// ResubscribeSubscriber is passed down, so every value read during the traversal is
			// watched for this derived column.
			Project p = e.RootElement.AsObject as Project;
			if (e.Name == "Start")
			{
				e.ResultElement = EcoSpace.VariableFactoryService.CreateVariable(typeof(DateTime));
                e.ResultElement.AsObject = TraverseProjectAndFind(p, true, e.ResubscribeSubscriber);
			} 
			else if (e.Name == "Stop")
			{
				e.ResultElement = EcoSpace.VariableFactoryService.CreateVariable(typeof(DateTime));
                e.ResultElement.AsObject = TraverseProjectAndFind(p, false, e.ResubscribeSubscriber);
			}
		}

		/// <summary>
		/// Shifts Start and Stop by the same span, so every work item keeps its duration, then
		/// recurses into the subtasks.
		/// </summary>
		private void MoveAllWorkItems(Task t, TimeSpan ts)
		{
		  for (int i=0; i<t.WorkItem.Count; i++)
		  {
			  t.WorkItem[i].Start = t.WorkItem[i].Start.Add(ts);
			  t.WorkItem[i].Stop = t.WorkItem[i].Stop.Add(ts);
		  }
		  for (int i=0; i<t.subtasks.Count; i++) 
			  MoveAllWorkItems(t.subtasks[i], ts);
		}

		private void MoveAllWorkItems(Project p, TimeSpan ts)
		{
		  for (int i=0; i<p.Task.Count; i++) 
			  MoveAllWorkItems(p.Task[i], ts);
		}

		/// <summary>
		/// Only Start is handled. The shift equals the new Start minus the current earliest Start.
		/// Example: earliest at S+2, dragged to S+5, gives +3 days for every work item, so the
		/// derived Stop also moves 3 days later.
		/// </summary>
		private void expressionHandle_projects_ReverseDeriveValue(object sender, Borland.Eco.Handles.ReverseDeriveEventArgs e)
		{
			Project p = e.RootElement.AsObject as Project;

			if (e.Name == "Start")
			{
                DateTime min = TraverseProjectAndFind(p, true, null);
                TimeSpan ts = ((DateTime) e.Value).Subtract(min);
				MoveAllWorkItems(p, ts);
			}
		}
	}
}

// Stand-in for the object framework's Windows Forms parts (Borland.Eco.Windows.Forms, Borland.Eco.WinForm):
// the dequeuer that delivers subscription notices at idle time, the designer's extenders, and an auto form
// that shows and edits an object's attributes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Borland.Eco.Handles;
using Borland.Eco.ObjectImplementation;
using Borland.Eco.UmlRt;

namespace Borland.Eco.Windows.Forms
{
	/// <summary>
	/// While Active, handles that were told of a change read their result again when the
	/// application is idle; otherwise at once.
	/// </summary>
	public sealed class WinFormDequeuer
	{
		private static bool m_Active;
		private static ArrayList m_Pending = new ArrayList();

		private WinFormDequeuer() {}

		public static bool Active
		{
			get { return m_Active; }
			set { m_Active = value; }
		}

		internal static void Enqueue(ElementHandle handle)
		{
			if (m_Pending.Count == 0)
				Application.Idle += new EventHandler(Dequeue);
			m_Pending.Add(handle);
		}

		private static void Dequeue(object sender, EventArgs e)
		{
			Application.Idle -= new EventHandler(Dequeue);
			ArrayList pending = new ArrayList(m_Pending);
			m_Pending.Clear();
			foreach (ElementHandle handle in pending)
				handle.Refresh();
		}
	}
}

namespace Borland.Eco.WinForm
{
	public class EcoActionExtender : Component
	{
		private ReferenceHandle m_RootHandle;

		public ReferenceHandle RootHandle
		{
			get { return m_RootHandle; }
			set { m_RootHandle = value; }
		}
	}

	public class EcoDragDropExtender : Component {}

	public class EcoAutoFormExtender : Component {}

	public class EcoListActionExtender : Component {}

	/// <summary>
	/// A form on one object, titled with its class: each attribute by name, its value in a box. A
	/// changed box is written to the object when it is left; a value that does not convert to the
	/// attribute's type is refused and the stored value shown again.
	/// </summary>
	public class AutoForm : Form
	{
		private ILoopBack m_Object;

		public AutoForm(object obj)
		{
			m_Object = (ILoopBack) obj;
			UmlClass c = ObjectContent.Of(obj).Class;
			Text = c.Name;
			int y = 8;
			foreach (UmlMember m in c.Members)
			{
				if (m.IsAssociationEnd)
					continue;
				Label label = new Label();
				label.Text = m.Name;
				label.SetBounds(8, y + 3, 100, 20);
				TextBox box = new TextBox();
				box.Name = m.Name;
				box.Tag = m;
				box.SetBounds(112, y, 200, 20);
				box.Text = Convert.ToString(m_Object.get_MemberByIndex(m.Index));
				box.Validated += new EventHandler(Box_Validated);
				Controls.Add(label);
				Controls.Add(box);
				y += 26;
			}
			ClientSize = new System.Drawing.Size(320, y + 8);
		}

		private void Box_Validated(object sender, EventArgs e)
		{
			TextBox box = (TextBox) sender;
			UmlMember m = (UmlMember) box.Tag;
			string stored = Convert.ToString(m_Object.get_MemberByIndex(m.Index));
			if (box.Text == stored)
				return;
			try
			{
				m_Object.set_MemberByIndex(m.Index, Convert.ChangeType(box.Text, m.Type));
			}
			catch (FormatException)
			{
				box.Text = stored;
			}
		}
	}
}

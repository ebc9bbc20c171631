// Stand-in for the object framework's handles (Borland.Eco.Handles): a handle evaluates against a space and
// renders its result as a list of tuples, one property per column, for data binding. The list follows the
// model: when something that it read changes, it is read again and raises ListChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Borland.Eco.ObjectImplementation;
using Borland.Eco.ObjectRepresentation;
using Borland.Eco.Services;
using Borland.Eco.Subscription;
using Borland.Eco.Windows.Forms;

namespace Borland.Eco.Handles
{
	public delegate void DeriveEventHandler(object sender, DeriveEventArgs e);
	public delegate void ReverseDeriveEventHandler(object sender, ReverseDeriveEventArgs e);

	/// <summary>
	/// Asks for the value of an event derived column of the tuple of RootElement.
	/// </summary>
	public class DeriveEventArgs : EventArgs
	{
		private IElement m_RootElement;
		private string m_Name;
		private ISubscriber m_ResubscribeSubscriber;
		private IElement m_ResultElement;

		internal DeriveEventArgs(IElement rootElement, string name, ISubscriber resubscribeSubscriber)
		{
			m_RootElement = rootElement;
			m_Name = name;
			m_ResubscribeSubscriber = resubscribeSubscriber;
		}

		public IElement RootElement { get { return m_RootElement; } }
		public string Name { get { return m_Name; } }
		public ISubscriber ResubscribeSubscriber { get { return m_ResubscribeSubscriber; } }

		public IElement ResultElement
		{
			get { return m_ResultElement; }
			set { m_ResultElement = value; }
		}
	}

	/// <summary>
	/// Tells that Value was written to an event derived column of the tuple of RootElement.
	/// </summary>
	public class ReverseDeriveEventArgs : EventArgs
	{
		private IElement m_RootElement;
		private string m_Name;
		private object m_Value;

		internal ReverseDeriveEventArgs(IElement rootElement, string name, object value)
		{
			m_RootElement = rootElement;
			m_Name = name;
			m_Value = value;
		}

		public IElement RootElement { get { return m_RootElement; } }
		public string Name { get { return m_Name; } }
		public object Value { get { return m_Value; } }
	}

	#region Columns

	public abstract class AbstractColumn
	{
		private string m_Name;
		private bool m_IsReadOnly;

		public virtual string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			set { m_IsReadOnly = value; }
		}

		internal abstract Type ValueType { get; }
		internal abstract object GetValue(ElementHandle handle, RenderedTuple tuple);
		internal abstract void SetValue(ElementHandle handle, RenderedTuple tuple, object value);
	}

	/// <summary>
	/// A column whose value is an OCL expression on the tuple's element; with no Name, it is named by
	/// its Expression.
	/// </summary>
	public class OclColumn : AbstractColumn
	{
		private string m_Expression;

		public string Expression
		{
			get { return m_Expression; }
			set { m_Expression = value; }
		}

		public override string Name
		{
			get { return base.Name != null ? base.Name : m_Expression; }
			set { base.Name = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(object); }
		}

		internal override object GetValue(ElementHandle handle, RenderedTuple tuple)
		{
			return OclEvaluator.Evaluate(handle.Space, tuple.Element.AsObject, m_Expression, handle);
		}

		internal override void SetValue(ElementHandle handle, RenderedTuple tuple, object value)
		{
			OclEvaluator.Assign(handle.Space, tuple.Element.AsObject, m_Expression, value);
		}
	}

	/// <summary>
	/// A column whose value the handle's DeriveValue event gives, and whose writes it hands to
	/// ReverseDeriveValue.
	/// </summary>
	public class EventDerivedColumn : AbstractColumn
	{
		private string m_TypeName;

		public string TypeName
		{
			get { return m_TypeName; }
			set { m_TypeName = value; }
		}

		internal override Type ValueType
		{
			get { return Type.GetType(m_TypeName); }
		}

		internal override object GetValue(ElementHandle handle, RenderedTuple tuple)
		{
			return handle.Derive(tuple, Name);
		}

		internal override void SetValue(ElementHandle handle, RenderedTuple tuple, object value)
		{
			handle.ReverseDerive(tuple, Name, value);
		}
	}

	#endregion

	/// <summary>
	/// One result of a handle, with its column values as they were last read.
	/// </summary>
	public class RenderedTuple
	{
		private IElement m_Element;
		internal object[] Values;

		internal RenderedTuple(IElement element)
		{
			m_Element = element;
		}

		public IElement Element
		{
			get { return m_Element; }
		}
	}

	#region Handles

	/// <summary>
	/// What the handles share: columns, the derive events and the rendered list.
	/// </summary>
	public abstract class ElementHandle : ISubscriber
	{
		private ArrayList m_Columns = new ArrayList();
		private RenderedTupleList m_List;
		private bool m_Outdated = true;

		public event DeriveEventHandler DeriveValue;
		public event ReverseDeriveEventHandler ReverseDeriveValue;

		public ArrayList Columns
		{
			get { return m_Columns; }
		}

		internal abstract DefaultEcoSpace Space { get; }

		/// <summary>
		/// The handle's result, an object or a list of them, subscribing the handle to what it reads.
		/// </summary>
		protected abstract object Evaluate();

		/// <summary>
		/// The rendered result: IBindingList and ITypedList, one RenderedTuple per object.
		/// </summary>
		public IList GetList()
		{
			if (m_List == null)
				m_List = new RenderedTupleList(this);
			if (m_Outdated)
				Refresh();
			return m_List;
		}

		protected void Outdate()
		{
			m_Outdated = true;
		}

		void ISubscriber.Receive()
		{
			if (m_Outdated)
				return;
			m_Outdated = true;
			if (WinFormDequeuer.Active)
				WinFormDequeuer.Enqueue(this);
			else
				Refresh();
		}

		/// <summary>
		/// Reads the result again, keeping the tuple of each element that stays, and raises ListChanged.
		/// </summary>
		internal void Refresh()
		{
			if (m_List == null || !m_Outdated)
				return;
			m_Outdated = false;
			object result = Space.Active ? Evaluate() : null;
			IList objects = result as IList;
			if (objects == null)
			{
				objects = new ArrayList();
				if (result != null)
					objects.Add(result);
			}
			Hashtable old = new Hashtable();
			foreach (RenderedTuple t in m_List)
				old[t.Element] = t;
			ArrayList tuples = new ArrayList();
			foreach (object o in objects)
			{
				IElement element = o is IObjectProvider ? ((IObjectProvider) o).AsIObject() : (IElement) new Variable(o);
				RenderedTuple t = old[element] != null ? (RenderedTuple) old[element] : new RenderedTuple(element);
				t.Values = new object[m_Columns.Count];
				for (int i = 0; i < m_Columns.Count; i++)
					t.Values[i] = ((AbstractColumn) m_Columns[i]).GetValue(this, t);
				tuples.Add(t);
			}
			m_List.Fill(tuples);
		}

		internal object Derive(RenderedTuple tuple, string name)
		{
			DeriveEventArgs e = new DeriveEventArgs(tuple.Element, name, this);
			if (DeriveValue != null)
				DeriveValue(this, e);
			return e.ResultElement == null ? null : e.ResultElement.AsObject;
		}

		internal void ReverseDerive(RenderedTuple tuple, string name, object value)
		{
			if (ReverseDeriveValue != null)
				ReverseDeriveValue(this, new ReverseDeriveEventArgs(tuple.Element, name, value));
		}
	}

	/// <summary>
	/// A handle on one element, set by the program.
	/// </summary>
	public class ReferenceHandle : ElementHandle
	{
		private DefaultEcoSpace m_EcoSpace;
		private Type m_EcoSpaceType;
		private IElement m_Element;

		public DefaultEcoSpace EcoSpace
		{
			get { return m_EcoSpace; }
			set { m_EcoSpace = value; Outdate(); }
		}

		internal override DefaultEcoSpace Space
		{
			get { return m_EcoSpace; }
		}

		public Type EcoSpaceType
		{
			get { return m_EcoSpaceType; }
			set { m_EcoSpaceType = value; }
		}

		internal IElement Element
		{
			get { return m_Element; }
		}

		public void SetElement(IElement element)
		{
			m_Element = element;
			Outdate();
		}

		protected override object Evaluate()
		{
			return m_Element == null ? null : m_Element.AsObject;
		}
	}

	/// <summary>
	/// A handle on the result of an OCL expression on its root handle's element.
	/// </summary>
	public class ExpressionHandle : ElementHandle
	{
		private ReferenceHandle m_RootHandle;
		private string m_Expression;

		public ReferenceHandle RootHandle
		{
			get { return m_RootHandle; }
			set { m_RootHandle = value; Outdate(); }
		}

		public string Expression
		{
			get { return m_Expression; }
			set { m_Expression = value; Outdate(); }
		}

		internal override DefaultEcoSpace Space
		{
			get { return m_RootHandle.EcoSpace; }
		}

		protected override object Evaluate()
		{
			IElement root = m_RootHandle.Element;
			return OclEvaluator.Evaluate(Space, root == null ? null : root.AsObject, m_Expression, this);
		}
	}

	#endregion

	/// <summary>
	/// A handle's tuples, bindable: one property per column.
	/// </summary>
	internal class RenderedTupleList : BindingList<RenderedTuple>, ITypedList
	{
		private ElementHandle m_Handle;

		public RenderedTupleList(ElementHandle handle)
		{
			m_Handle = handle;
		}

		public void Fill(ArrayList tuples)
		{
			RaiseListChangedEvents = false;
			Clear();
			foreach (RenderedTuple t in tuples)
				Add(t);
			RaiseListChangedEvents = true;
			ResetBindings();
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptor[] properties = new PropertyDescriptor[m_Handle.Columns.Count];
			for (int i = 0; i < properties.Length; i++)
				properties[i] = new ColumnDescriptor(m_Handle, i);
			return new PropertyDescriptorCollection(properties);
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return "";
		}

		/// <summary>
		/// A column as a property of the tuples.
		/// </summary>
		private class ColumnDescriptor : PropertyDescriptor
		{
			private ElementHandle m_Handle;
			private int m_Index;

			public ColumnDescriptor(ElementHandle handle, int index) : base(((AbstractColumn) handle.Columns[index]).Name, null)
			{
				m_Handle = handle;
				m_Index = index;
			}

			private AbstractColumn Column
			{
				get { return (AbstractColumn) m_Handle.Columns[m_Index]; }
			}

			public override Type ComponentType { get { return typeof(RenderedTuple); } }
			public override bool IsReadOnly { get { return Column.IsReadOnly; } }
			public override Type PropertyType { get { return Column.ValueType; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) {}
			public override bool ShouldSerializeValue(object component) { return false; }

			public override object GetValue(object component)
			{
				return ((RenderedTuple) component).Values[m_Index];
			}

			public override void SetValue(object component, object value)
			{
				if (!IsReadOnly)
					Column.SetValue(m_Handle, (RenderedTuple) component, value);
			}
		}
	}
}

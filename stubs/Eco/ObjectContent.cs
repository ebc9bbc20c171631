// Stand-in for the object framework's object storage: the content of each object, its association ends kept
// true on both sides, its subscriptions, and the variables that the services hand out.
using System;
using System.Collections;
using Borland.Eco.Handles;
using Borland.Eco.ObjectRepresentation;
using Borland.Eco.Subscription;
using Borland.Eco.UmlRt;

namespace Borland.Eco.ObjectImplementation
{
	/// <summary>
	/// One object's slots, one per member of its class.
	/// </summary>
	internal class ObjectContent : IContent, IObject
	{
		private DefaultEcoSpace m_Space;
		private UmlClass m_Class;
		private ILoopBack m_Object;
		private object[] m_Slots;
		private ArrayList[] m_Subscribers;

		public ObjectContent(DefaultEcoSpace space, UmlClass umlClass, ILoopBack obj)
		{
			m_Space = space;
			m_Class = umlClass;
			m_Object = obj;
			m_Slots = new object[umlClass.Members.Length];
			m_Subscribers = new ArrayList[umlClass.Members.Length];
			foreach (UmlMember m in umlClass.Members)
			{
				if (m.IsMany)
					m_Slots[m.Index] = new AssociationList(this, m);
				else if (!m.IsAssociationEnd && m.Type.IsValueType)
					m_Slots[m.Index] = Activator.CreateInstance(m.Type);
			}
		}

		/// <summary>
		/// The content of a domain object.
		/// </summary>
		public static ObjectContent Of(object obj)
		{
			return (ObjectContent) ((IObjectProvider) obj).AsIObject();
		}

		public UmlClass Class
		{
			get { return m_Class; }
		}

		public object AsObject
		{
			get { return m_Object; }
			set { throw new InvalidOperationException("An object's element can't be set."); }
		}

		public IObject AsIObject()
		{
			return this;
		}

		public object get_MemberByIndex(int index)
		{
			return m_Slots[index];
		}

		public void set_MemberByIndex(int index, object value)
		{
			if (m_Class.Members[index].IsAssociationEnd)
				Link(m_Class.Members[index], value);
			else
			{
				m_Slots[index] = value;
				Changed(index);
			}
		}

		/// <summary>
		/// Sets a single association end, and moves this object from the list at the old partner's
		/// end to the list at the new partner's.
		/// </summary>
		internal void Link(UmlMember end, object partner)
		{
			object old = m_Slots[end.Index];
			if (old == partner)
				return;
			if (old != null)
				Of(old).ListOf(end.Opposite).RawRemove(m_Object);
			m_Slots[end.Index] = partner;
			Changed(end.Index);
			if (partner != null)
				Of(partner).ListOf(end.Opposite).RawAdd(m_Object);
		}

		private AssociationList ListOf(UmlMember end)
		{
			return (AssociationList) m_Slots[end.Index];
		}

		/// <summary>
		/// Deletes what the composite ends hold, unlinks the rest, and leaves the extent.
		/// </summary>
		public void Delete()
		{
			foreach (UmlMember m in m_Class.Members)
			{
				if (m.IsMany)
				{
					foreach (object o in ListOf(m).ToArray())
					{
						if (m.IsComposite)
							Of(o).Delete();
						else
							Of(o).Link(m.Opposite, null);
					}
				}
				else if (m.IsAssociationEnd)
					Link(m, null);
			}
			m_Space.RemoveFromExtent(this);
		}

		public void Subscribe(int index, ISubscriber subscriber)
		{
			m_Subscribers[index] = DefaultEcoSpace.Subscribe(m_Subscribers[index], subscriber);
		}

		internal void Changed(int index)
		{
			m_Space.MarkDirty(this);
			DefaultEcoSpace.Notify(m_Subscribers[index]);
		}

		/// <summary>
		/// The objects at a many end. Adding or removing sets the single end at the other side,
		/// which in turn puts the object into this list or takes it out.
		/// </summary>
		private class AssociationList : ArrayList
		{
			private ObjectContent m_Owner;
			private UmlMember m_End;

			public AssociationList(ObjectContent owner, UmlMember end)
			{
				m_Owner = owner;
				m_End = end;
			}

			public override object this[int index]
			{
				get { return base[index]; }
				set { throw new NotSupportedException(); }
			}

			public override int Add(object value)
			{
				Of(value).Link(m_End.Opposite, m_Owner.m_Object);
				return IndexOf(value);
			}

			public override void Insert(int index, object value)
			{
				Add(value);
				base.RemoveAt(IndexOf(value));
				base.Insert(index, value);
			}

			public override void Remove(object value)
			{
				if (Contains(value))
					Of(value).Link(m_End.Opposite, null);
			}

			public override void RemoveAt(int index)
			{
				Remove(this[index]);
			}

			public override void Clear()
			{
				foreach (object o in ToArray())
					Remove(o);
			}

			internal void RawAdd(object value)
			{
				base.Add(value);
				m_Owner.Changed(m_End.Index);
			}

			internal void RawRemove(object value)
			{
				base.RemoveAt(IndexOf(value));
				m_Owner.Changed(m_End.Index);
			}
		}
	}

	/// <summary>
	/// A list of objects handed out by a service.
	/// </summary>
	internal class ObjectList : ArrayList, IObjectList
	{
		public ObjectList(ICollection objects) : base(objects) {}
	}

	/// <summary>
	/// An element that holds any value.
	/// </summary>
	internal class Variable : IElement
	{
		private object m_Value;

		public Variable(object value)
		{
			m_Value = value;
		}

		public object AsObject
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
	}
}

// Stand-in for the object framework's interfaces (Borland.Eco.ObjectRepresentation, Borland.Eco.Services,
// Borland.Eco.Subscription, Borland.Eco.ObjectImplementation): the members that the program calls.
using System;
using System.Collections;
using Borland.Eco.ObjectRepresentation;
using Borland.Eco.Subscription;

namespace Borland.Eco.ObjectRepresentation
{
	/// <summary>
	/// A value the framework hands around: an object, or a variable holding any value.
	/// </summary>
	public interface IElement
	{
		object AsObject { get; set; }
	}

	/// <summary>
	/// An object of the model, as the framework sees it; AsObject is the domain object.
	/// </summary>
	public interface IObject : IElement
	{
		void Delete();
	}

	public interface IObjectList : IList {}
}

namespace Borland.Eco.Subscription
{
	/// <summary>
	/// Told when something it subscribed to changes.
	/// </summary>
	public interface ISubscriber
	{
		void Receive();
	}
}

namespace Borland.Eco.Services
{
	public interface IEcoServiceProvider
	{
		object GetEcoService(Type serviceType);
	}

	public interface IPersistenceService
	{
		void UpdateDatabaseWithList(IObjectList list);
	}

	public interface IDirtyListService
	{
		IObjectList AllDirtyObjects();
	}

	public interface IUndoService {}

	public interface ITypeSystemService {}

	public interface IOclService
	{
		IElement EvaluateAndSubscribe(IElement root, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);
	}

	public interface IObjectFactoryService {}

	public interface IVariableFactoryService
	{
		IElement CreateVariable(Type type);
	}
}

namespace Borland.Eco.ObjectImplementation
{
	/// <summary>
	/// The domain object's own access to its members by slot index.
	/// </summary>
	public interface ILoopBack
	{
		object get_MemberByIndex(int index);
		void set_MemberByIndex(int index, object value);
	}

	public interface IObjectProvider
	{
		IObject AsIObject();
	}

	/// <summary>
	/// The framework's storage of one object: one slot per member.
	/// </summary>
	public interface IContent
	{
		object get_MemberByIndex(int index);
		void set_MemberByIndex(int index, object value);
		IObject AsIObject();
	}

	public interface IInternalObjectContentFactory
	{
		IContent CreateContent(ILoopBack obj);
		void CreateContentFailed(IContent content, ILoopBack obj);
	}

	/// <summary>
	/// Base of the typed list adapters: an IList over Adaptee.
	/// </summary>
	public abstract class ObjectListAdapter : IList
	{
		private IList m_Adaptee;

		protected ObjectListAdapter(IList source)
		{
			m_Adaptee = source;
		}

		protected IList Adaptee
		{
			get { return m_Adaptee; }
		}

		object IList.this[int index]
		{
			get { return m_Adaptee[index]; }
			set { m_Adaptee[index] = value; }
		}

		int IList.Add(object value) { return m_Adaptee.Add(value); }
		void IList.Clear() { m_Adaptee.Clear(); }
		bool IList.Contains(object value) { return m_Adaptee.Contains(value); }
		int IList.IndexOf(object value) { return m_Adaptee.IndexOf(value); }
		void IList.Insert(int index, object value) { m_Adaptee.Insert(index, value); }
		void IList.Remove(object value) { m_Adaptee.Remove(value); }
		void IList.RemoveAt(int index) { m_Adaptee.RemoveAt(index); }
		bool IList.IsFixedSize { get { return m_Adaptee.IsFixedSize; } }
		bool IList.IsReadOnly { get { return m_Adaptee.IsReadOnly; } }
		int ICollection.Count { get { return m_Adaptee.Count; } }
		bool ICollection.IsSynchronized { get { return m_Adaptee.IsSynchronized; } }
		object ICollection.SyncRoot { get { return m_Adaptee.SyncRoot; } }
		void ICollection.CopyTo(Array array, int index) { m_Adaptee.CopyTo(array, index); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Adaptee.GetEnumerator(); }
	}
}

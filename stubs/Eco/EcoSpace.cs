// Stand-in for the object framework's EcoSpace (Borland.Eco.Handles.DefaultEcoSpace): the objects of a model
// in memory, and the services the program looks up. The space names no persistence mapper, so its
// persistence service has no store: saving takes the objects off the dirty list.
using System;
using System.Collections;
using System.ComponentModel;
using Borland.Eco.ObjectImplementation;
using Borland.Eco.ObjectRepresentation;
using Borland.Eco.Services;
using Borland.Eco.Subscription;
using Borland.Eco.UmlRt;

namespace Borland.Eco.Handles
{
	/// <summary>
	/// An object space: its classes' extents, the dirty list, and the services.
	/// </summary>
	public class DefaultEcoSpace : Component, IEcoServiceProvider, IInternalObjectContentFactory, IOclService,
		IVariableFactoryService, IDirtyListService, IPersistenceService
	{
		private bool m_Active;
		private TypeSystem m_TypeSystem;
		private Hashtable m_Extents = new Hashtable();
		private Hashtable m_ExtentSubscribers = new Hashtable();
		private ArrayList m_Dirty = new ArrayList();

		public bool Active
		{
			get { return m_Active; }
			set
			{
				if (value && m_TypeSystem == null)
					m_TypeSystem = (TypeSystem) GetTypeSystemProvider();
				m_Active = value;
			}
		}

		/// <summary>
		/// Builds the model of a space type from its [EcoSpacePackage] packages.
		/// </summary>
		protected static ITypeSystemService MakeTypeService(Type spaceType)
		{
			return new TypeSystem(spaceType);
		}

		protected virtual ITypeSystemService GetTypeSystemProvider()
		{
			return MakeTypeService(GetType());
		}

		/// <summary>
		/// An active space serves its type system, and itself for the services it implements.
		/// </summary>
		public object GetEcoService(Type serviceType)
		{
			if (!m_Active)
				return null;
			if (serviceType == typeof(ITypeSystemService))
				return m_TypeSystem;
			return serviceType.IsInstanceOfType(this) ? this : null;
		}

		internal TypeSystem TypeSystem
		{
			get { return m_TypeSystem; }
		}

		internal ArrayList Extent(UmlClass c)
		{
			if (m_Extents[c] == null)
				m_Extents[c] = new ArrayList();
			return (ArrayList) m_Extents[c];
		}

		internal void SubscribeToExtent(UmlClass c, ISubscriber subscriber)
		{
			m_ExtentSubscribers[c] = Subscribe((ArrayList) m_ExtentSubscribers[c], subscriber);
		}

		internal void RemoveFromExtent(ObjectContent content)
		{
			Extent(content.Class).Remove(content.AsObject);
			MarkDirty(content);
			Notify((ArrayList) m_ExtentSubscribers[content.Class]);
		}

		internal void MarkDirty(IObject obj)
		{
			if (!m_Dirty.Contains(obj))
				m_Dirty.Add(obj);
		}

		/// <summary>
		/// Adds a subscriber, if any, to a list once; makes the list when there is none.
		/// </summary>
		internal static ArrayList Subscribe(ArrayList subscribers, ISubscriber subscriber)
		{
			if (subscribers == null)
				subscribers = new ArrayList();
			if (subscriber != null && !subscribers.Contains(subscriber))
				subscribers.Add(subscriber);
			return subscribers;
		}

		/// <summary>
		/// Tells each subscriber of a list, a copy of it, since a subscriber may subscribe again.
		/// </summary>
		internal static void Notify(ArrayList subscribers)
		{
			if (subscribers != null)
				foreach (ISubscriber s in subscribers.ToArray())
					s.Receive();
		}

		#region Services

		IContent IInternalObjectContentFactory.CreateContent(ILoopBack obj)
		{
			UmlClass c = m_TypeSystem.ClassOf(obj.GetType());
			ObjectContent content = new ObjectContent(this, c, obj);
			Extent(c).Add(obj);
			MarkDirty(content);
			Notify((ArrayList) m_ExtentSubscribers[c]);
			return content;
		}

		void IInternalObjectContentFactory.CreateContentFailed(IContent content, ILoopBack obj)
		{
			RemoveFromExtent((ObjectContent) content);
			m_Dirty.Remove(content);
		}

		IElement IOclService.EvaluateAndSubscribe(IElement root, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber)
		{
			object self = root == null ? null : root.AsObject;
			return new Variable(OclEvaluator.Evaluate(this, self, expression, reevaluateSubscriber, resubscribeSubscriber));
		}

		IElement IVariableFactoryService.CreateVariable(Type type)
		{
			return new Variable(type.IsValueType ? Activator.CreateInstance(type) : null);
		}

		IObjectList IDirtyListService.AllDirtyObjects()
		{
			return new ObjectList(m_Dirty);
		}

		void IPersistenceService.UpdateDatabaseWithList(IObjectList list)
		{
			foreach (IObject obj in list)
				m_Dirty.Remove(obj);
		}

		#endregion
	}
}

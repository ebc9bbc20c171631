// Stand-in for the object framework's type system: the model of an EcoSpace, read from the code attributes
// of its package's classes.
using System;
using System.Collections;
using System.Reflection;
using Borland.Eco.Services;
using Borland.Eco.UmlCodeAttributes;

namespace Borland.Eco.UmlRt
{
	/// <summary>
	/// An attribute or an association end of a class, in the slot Index.
	/// </summary>
	internal class UmlMember
	{
		public string Name;
		public int Index;
		public Type Type;
		public bool IsAssociationEnd;
		public bool IsMany;
		public bool IsComposite;
		public UmlMember Opposite;
	}

	/// <summary>
	/// A class of the model, its members by slot.
	/// </summary>
	internal class UmlClass
	{
		public string Name;
		public UmlMember[] Members;

		/// <summary>
		/// The member of that name, without regard to case; null if there is none.
		/// </summary>
		public UmlMember MemberByName(string name)
		{
			foreach (UmlMember m in Members)
				if (string.Compare(m.Name, name, true) == 0)
					return m;
			return null;
		}
	}

	/// <summary>
	/// The classes of an EcoSpace's packages, their attributes and association ends paired.
	/// </summary>
	internal class TypeSystem : ITypeSystemService
	{
		private Hashtable m_Classes = new Hashtable();

		public TypeSystem(Type spaceType)
		{
			Hashtable associations = new Hashtable();
			foreach (EcoSpacePackageAttribute package in spaceType.GetCustomAttributes(typeof(EcoSpacePackageAttribute), true))
				foreach (UmlMetaAttributeAttribute owned in package.Package.GetCustomAttributes(typeof(UmlMetaAttributeAttribute), false))
					if (owned.Name == "ownedElement")
						m_Classes[owned.Value] = MakeClass((Type) owned.Value, associations);
			foreach (UmlMember[] ends in associations.Values)
			{
				ends[0].Opposite = ends[1];
				ends[1].Opposite = ends[0];
			}
		}

		private static UmlClass MakeClass(Type type, Hashtable associations)
		{
			ArrayList members = new ArrayList();
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				UmlElementAttribute element = (UmlElementAttribute) Attribute.GetCustomAttribute(property, typeof(UmlElementAttribute));
				if (element == null || element.Index < 0)
					continue;
				UmlMember m = new UmlMember();
				m.Name = property.Name;
				m.Index = element.Index;
				m.Type = property.PropertyType;
				m.IsAssociationEnd = element.Kind == "AssociationEnd";
				foreach (UmlMetaAttributeAttribute meta in property.GetCustomAttributes(typeof(UmlMetaAttributeAttribute), false))
				{
					if (meta.Name == "multiplicity")
						m.IsMany = ((string) meta.Value).EndsWith("*");
					else if (meta.Name == "aggregation")
						m.IsComposite = (AggregationKind) meta.Value == AggregationKind.Composite;
					else if (meta.Name == "association")
					{
						if (associations[meta.Value] == null)
							associations[meta.Value] = new UmlMember[2];
						((UmlMember[]) associations[meta.Value])[meta.Index] = m;
					}
				}
				members.Add(m);
			}
			UmlClass c = new UmlClass();
			c.Name = type.Name;
			c.Members = new UmlMember[members.Count];
			foreach (UmlMember m in members)
				c.Members[m.Index] = m;
			return c;
		}

		/// <summary>
		/// The class of a domain object's type.
		/// </summary>
		public UmlClass ClassOf(Type type)
		{
			return (UmlClass) m_Classes[type];
		}

		/// <summary>
		/// The class of that name, without regard to case; null if there is none.
		/// </summary>
		public UmlClass ClassByName(string name)
		{
			foreach (UmlClass c in m_Classes.Values)
				if (string.Compare(c.Name, name, true) == 0)
					return c;
			return null;
		}
	}
}

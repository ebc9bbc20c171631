// Stand-in for the object framework's OCL evaluator: the part of the language that the program's
// expressions use (Class.allInstances, self, member names, navigation, ->select(...), ->isEmpty()), names
// matched without regard to case. Each member and extent read is subscribed to.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Borland.Eco.Handles;
using Borland.Eco.ObjectImplementation;
using Borland.Eco.Subscription;
using Borland.Eco.UmlRt;

namespace Borland.Eco.Services
{
	/// <summary>
	/// Evaluates one expression; the result is a value, an object, or an IList of them.
	/// </summary>
	internal class OclEvaluator
	{
		private DefaultEcoSpace m_Space;
		private string[] m_Tokens;
		private int m_Position;
		private ISubscriber[] m_Subscribers;

		private OclEvaluator(DefaultEcoSpace space, string expression, ISubscriber[] subscribers)
		{
			m_Space = space;
			m_Subscribers = subscribers;
			MatchCollection matches = Regex.Matches(expression, @"->|\w+|\S");
			m_Tokens = new string[matches.Count];
			for (int i = 0; i < matches.Count; i++)
				m_Tokens[i] = matches[i].Value;
		}

		public static object Evaluate(DefaultEcoSpace space, object self, string expression, params ISubscriber[] subscribers)
		{
			OclEvaluator evaluator = new OclEvaluator(space, expression, subscribers);
			object result = evaluator.Expression(self);
			if (evaluator.m_Position < evaluator.m_Tokens.Length)
				throw new ArgumentException("OCL: unexpected '" + evaluator.m_Tokens[evaluator.m_Position] + "' in " + expression);
			return result;
		}

		/// <summary>
		/// Sets the member that the expression ends in, on the object that the rest of it gives.
		/// </summary>
		public static void Assign(DefaultEcoSpace space, object self, string expression, object value)
		{
			int dot = expression.LastIndexOf('.');
			object target = dot < 0 ? self : Evaluate(space, self, expression.Substring(0, dot));
			UmlMember m = MemberOf(target, expression.Substring(dot + 1).Trim());
			((ILoopBack) target).set_MemberByIndex(m.Index, value);
		}

		private static UmlMember MemberOf(object obj, string name)
		{
			UmlMember m = ObjectContent.Of(obj).Class.MemberByName(name);
			if (m == null)
				throw new ArgumentException("OCL: " + obj.GetType().Name + " has no member " + name);
			return m;
		}

		private static bool Is(string token, string name)
		{
			return string.Compare(token, name, true) == 0;
		}

		private string Next()
		{
			if (m_Position >= m_Tokens.Length)
				throw new ArgumentException("OCL: unexpected end of expression");
			return m_Tokens[m_Position++];
		}

		private void Expect(string token)
		{
			if (Next() != token)
				throw new ArgumentException("OCL: expected " + token);
		}

		private object Expression(object self)
		{
			object value = Primary(self);
			// Only "." navigation and "->" operations may follow a primary here; binary operators
			// such as "=" or "and", which OCL defines, end in an ArgumentException in this stub.
			while (m_Position < m_Tokens.Length && m_Tokens[m_Position] != ")")
			{
				string op = Next();
				if (op == ".")
					value = Navigate(value, Next());
				else if (op == "->")
					value = Operation(value, Next());
				else
					throw new ArgumentException("OCL: unexpected " + op);
			}
			return value;
		}

		private object Primary(object self)
		{
			string name = Next();
			if (Is(name, "self"))
				return self;
			if (self != null && ObjectContent.Of(self).Class.MemberByName(name) != null)
				return Navigate(self, name);
			// Besides self and member names, only a class name followed by .allInstances is read;
			// literals such as numbers or strings, which OCL allows, throw here as unknown names.
			UmlClass c = m_Space.TypeSystem.ClassByName(name);
			if (c == null)
				throw new ArgumentException("OCL: unknown name " + name);
			Expect(".");
			if (!Is(Next(), "allInstances"))
				throw new ArgumentException("OCL: expected allInstances after " + name);
			foreach (ISubscriber s in m_Subscribers)
				m_Space.SubscribeToExtent(c, s);
			return new ArrayList(m_Space.Extent(c));
		}

		/// <summary>
		/// A member of an object; over a list, the members of all its objects, lists flattened.
		/// </summary>
		private object Navigate(object value, string name)
		{
			if (value is IList)
			{
				ArrayList result = new ArrayList();
				foreach (object o in (IList) value)
				{
					object v = Navigate(o, name);
					if (v is IList)
						result.AddRange((IList) v);
					else if (v != null)
						result.Add(v);
				}
				return result;
			}
			if (value == null)
				return null;
			UmlMember m = MemberOf(value, name);
			foreach (ISubscriber s in m_Subscribers)
				ObjectContent.Of(value).Subscribe(m.Index, s);
			return ((ILoopBack) value).get_MemberByIndex(m.Index);
		}

		private object Operation(object value, string name)
		{
			Expect("(");
			IList list = value as IList;
			if (list == null)
			{
				list = new ArrayList();
				if (value != null)
					list.Add(value);
			}
			if (Is(name, "isEmpty"))
			{
				Expect(")");
				return list.Count == 0;
			}
			// Collection operations other than select and isEmpty throw here, while OCL also
			// defines others such as collect, size and forAll.
			if (!Is(name, "select"))
				throw new ArgumentException("OCL: unknown operation " + name);
			int body = m_Position;
			ArrayList result = new ArrayList();
			foreach (object o in list)
			{
				m_Position = body;
				if ((bool) Expression(o))
					result.Add(o);
			}
			m_Position = body;
			for (int depth = 0; depth > 0 || m_Tokens[m_Position] != ")"; m_Position++)
			{
				if (m_Tokens[m_Position] == "(")
					depth++;
				else if (m_Tokens[m_Position] == ")")
					depth--;
			}
			Expect(")");
			return result;
		}
	}
}

using System.Collections;
using System.Collections.Generic;

using NHibernate.Collection;
using NHibernate.Collection.Generic;
using NHibernate.Engine;
using NHibernate.Persister.Collection;
using NHibernate.UserTypes;

namespace PelvoLin.ProcessModeler.Database.Util
{
	/// <summary>
	/// The bags of the mappings (src/Mappings): the classes keep their collections as
	/// non-generic IList (an ArrayList until NHibernate hands in its own list), which the current
	/// NHibernate wraps only through this type.
	/// </summary>
	public class NonGenericBagType : IUserCollectionType
	{
		public IPersistentCollection Instantiate(ISessionImplementor session, ICollectionPersister persister)
		{
			// An unordered bag of object, whatever the element type.
			return new PersistentGenericBag<object>(session);
		}

		public IPersistentCollection Wrap(ISessionImplementor session, object collection)
		{
			// An ArrayList is not an ICollection<object>, so its elements are copied and the bag
			// holds a new list, not the one passed in.
			ICollection<object> elements = collection as ICollection<object>;
			if (elements == null)
			{
				elements = new List<object>();
				foreach (object element in (IEnumerable)collection)
				{
					elements.Add(element);
				}
			}
			return new PersistentGenericBag<object>(session, elements);
		}

		public IEnumerable GetElements(object collection)
		{
			return (IEnumerable)collection;
		}

		public bool Contains(object collection, object entity)
		{
			return ((IList)collection).Contains(entity);
		}

		public object IndexOf(object collection, object entity)
		{
			return ((IList)collection).IndexOf(entity);
		}

		public object ReplaceElements(object original, object target, ICollectionPersister persister, object owner, IDictionary copyCache, ISessionImplementor session)
		{
			IList result = (IList)target;
			// The target list is emptied and refilled, so it stays the same instance.
			result.Clear();
			foreach (object element in (IEnumerable)original)
			{
				result.Add(element);
			}
			return result;
		}

		public object Instantiate(int anticipatedSize)
		{
			// A negative size means unknown; List<object> would throw ArgumentOutOfRangeException
			// for a negative capacity.
			return anticipatedSize < 0 ? new List<object>() : new List<object>(anticipatedSize);
		}
	}
}

/*
 * Keeps a List in comparer order: Add inserts at the place a binary search finds. Only calls that
 * go through this Add stay sorted; Insert or List<T>.Add through a base reference do not.
 */
using System.Collections;
using System.Collections.Generic;

//排序链表
public class SortList<T> : List<T>
{
	protected IComparer<T> m_pobjComparer;

	public SortList(IComparer<T> comparer)
	{
		m_pobjComparer = comparer;
	}

	public IComparer<T> Comparer
	{
		get { return m_pobjComparer; }
	}

	public new void Add(T item)
	{
		if (Count == 0)
		{
			base.Add(item);
			return;
		}
		AddTo(item, 0, Count);
	}

	void AddTo(T item, int n32Start, int n32End)
	{
		if (n32End == n32Start)
		{
			if (n32Start >= Count)
			{
				base.Add(item);
			}
			else
			{
				Insert(n32Start, item);
			}
			return;
		}

		int n32Mid = (n32Start + n32End) / 2;
		T Temp = this[n32Mid];
		int n32CompareResult = m_pobjComparer.Compare(item, Temp);
		if (n32CompareResult > 0)
		{
			AddTo(item, n32Mid + 1, n32End);
		}
		else if (n32CompareResult < 0)
		{
			AddTo(item, n32Start, n32Mid);
		}
		else
		{
			// On a tie the item goes right after the compared element: adding 3 to [1,3,5] gives
			// [1,3,3,5].
			AddTo(item, n32Mid + 1, n32Mid + 1);
		}

	}
}

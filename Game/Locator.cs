/*
 * Keeps a registry of MonoBehaviours keyed by a row name and an integer id, stored as a
 * serializable list of rows that each hold items. Register creates a row on first use and
 * overwrites the script when the id is already present, so a row registered through it holds one
 * item per id. Locate and LocateList walk the rows and items in order and return the first match
 * or null. Instance finds the component on the CoreServices scene object on first use and caches
 * it in the static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class Locator : MonoBehaviour
{
	[System.Serializable]
	public class Item
	{
		public int m_id;

		public MonoBehaviour m_script;

		public Item(MonoBehaviour script, int id)
		{
			m_script = script;
			m_id = id;
		}
	}

	[System.Serializable]
	public class RowEntry
	{
		public string m_name;

		public List<Item> m_entries = new List<Item>();

		public Item FindItem(int id)
		{
			for (int i = 0; i < m_entries.Count; i++)
			{
				if (id == m_entries[i].m_id)
				{
					return m_entries[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Filled by the first Instance call; later calls return it without searching the scene.
	/// </summary>
	private static Locator instance;

	public List<RowEntry> m_register = new List<RowEntry>();

	/// <summary>
	/// Lazily finds the CoreServices object, loading services first if it is absent from the scene.
	/// </summary>
	public static Locator Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject coreServices = GameObject.Find("CoreServices");
				if (coreServices == null)
				{
					// When the object is missing, services are loaded and the search is retried
					// once before the asserts check the result.
					CheckForCoreServices.LoadServices();
					coreServices = GameObject.Find("CoreServices");
				}
				GameUtils.Log.Assert(coreServices != null, "Cant find the CoreServices Object in the scene");
				instance = coreServices.GetComponent<Locator>();
				GameUtils.Log.Assert(instance != null, "Locator object does not have a Locator component attached");
			}
			return instance;
		}
	}

	public T Locate<T>() where T : MonoBehaviour
	{
		// Searches the row named after the type with id 0, the same key Register(mb) uses, so a
		// script registered that way is found by its own type.
		return Locate<T>(typeof(T).Name);
	}

	public List<Item> LocateList(string rowName)
	{
		for (int i = 0; i < m_register.Count; i++)
		{
			if (rowName == m_register[i].m_name)
			{
				return m_register[i].m_entries;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when no row or id matches, or when the stored script is not a T.
	/// </summary>
	public T Locate<T>(string rowName, int itemId = 0) where T : MonoBehaviour
	{
		for (int i = 0; i < m_register.Count; i++)
		{
			if (rowName == m_register[i].m_name)
			{
				for (int j = 0; j < m_register[i].m_entries.Count; j++)
				{
					if (itemId == m_register[i].m_entries[j].m_id)
					{
						return m_register[i].m_entries[j].m_script as T;
					}
				}
			}
		}
		return null;
	}

	public void Register(MonoBehaviour mb)
	{
		// Uses the type name as the row, which is the row Locate<T>() without arguments searches.
		Register(mb, mb.GetType().Name);
	}

	public void Register(MonoBehaviour mb, string rowName, int itemId = 0)
	{
		RowEntry rowEntry = FindRow(rowName);
		if (rowEntry == null)
		{
			rowEntry = new RowEntry();
			rowEntry.m_name = rowName;
			m_register.Add(rowEntry);
		}
		Item item = rowEntry.FindItem(itemId);
		// A repeated id adds no second item; the existing item's script is replaced and a warning
		// logged, so the later registration wins.
		if (item == null)
		{
			rowEntry.m_entries.Add(new Item(mb, itemId));
		}
		else
		{
			item.m_script = mb;
			GameUtils.Log.Warning("Locator, registering id twice: " + rowName + " " + itemId);
		}
	}

	public static void ValidateLocators()
	{
		bool hasErrors = false;
		// Logs each null row, null item and item whose script is null, and prints the success line
		// only when none was found.
		for (int i = 0; i < Instance.m_register.Count; i++)
		{
			if (Instance.m_register[i] != null)
			{
				for (int j = 0; j < Instance.m_register[i].m_entries.Count; j++)
				{
					if (Instance.m_register[i].m_entries[j] == null)
					{
						Debug.LogError("Locator register entry is NULL at regiser[ " + i + "] entry index" + j);
						hasErrors = true;
					}
					else if (Instance.m_register[i].m_entries[j].m_script == null)
					{
						Debug.LogError("Locator script at register[" + i + "].entries[" + j + "] is null");
						hasErrors = true;
					}
				}
			}
			else
			{
				Debug.LogError("Locator register is NULL at index " + i);
				hasErrors = true;
			}
		}
		if (!hasErrors)
		{
			Debug.Log("--==||Locator Validated||==--");
		}
	}

	private RowEntry FindRow(string name)
	{
		for (int i = 0; i < m_register.Count; i++)
		{
			if (name == m_register[i].m_name)
			{
				return m_register[i];
			}
		}
		return null;
	}
}

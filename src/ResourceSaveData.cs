using System;
using System.Collections.Generic;

/// <summary>
/// Resource records kept in the common save data: the resources marked as held (Resources) and
/// those marked for the time being (ResourcesTemp), each a list of ids, and the ids of the units
/// whose skills were got (skillGet) or whose skill texts were shown (skillText). Save writes the
/// application's save data.
/// </summary>
[Serializable]
public class ResourceSaveData
{
	[Serializable]
	public class ResourceData
	{
		public int id;
	}

	[Serializable]
	public class ResourceList
	{
		public List<ResourceData> m_Remarked = new List<ResourceData>();

		public ResourceData GetData(int id)
		{
			return m_Remarked.Find(data => data != null && data.id == id);
		}

		public void Save()
		{
			Singleton<GlobalDataManager>.I.SaveApplicationData();
		}
	}

	[Serializable]
	public class IdList
	{
		public List<int> ids = new List<int>();

		public void CleanUp()
		{
			ids.Clear();
		}

		public void Add(int id)
		{
			if (!ids.Contains(id))
			{
				ids.Add(id);
			}
		}

		public void Save()
		{
			Singleton<GlobalDataManager>.I.SaveApplicationData();
		}
	}

	public ResourceList Resources = new ResourceList();

	public ResourceList ResourcesTemp = new ResourceList();

	public IdList skillGet = new IdList();

	public IdList skillText = new IdList();
}

// Stands in for the Unity engine: LayerMask and the layer names (Unity's built-in layers; the project's
// own layer names get the free layers 8..31 in the order they are first asked for).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_Names = new string[32];
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

		static LayerMask()
		{
			Define(0, "Default");
			Define(1, "TransparentFX");
			Define(2, "Ignore Raycast");
			Define(4, "Water");
			Define(5, "UI");
		}

		static void Define(int layer, string name)
		{
			s_Names[layer] = name;
			s_Layers[name] = layer;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer)) return layer;
				for (int i = 8; i < 32; i++)
				{
					if (s_Names[i] == null)
					{
						Define(i, layerName);
						return i;
					}
				}
				return -1;
			}
		}
	}
}

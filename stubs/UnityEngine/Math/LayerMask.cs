// Stands in for UnityEngine.LayerMask: the project's fixed table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = BuildNames();

		static string[] BuildNames()
		{
			string[] n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			string[] own = { "Ground", "MovingPlatform", "GameLimit", "Super", "BossLaser", "Boss", "Fireball", "Icey", "Mirror",
				"WaterP1", "WaterP2", "WaterP3", "WaterP4", "WaterNONE" };
			int i = 8;
			foreach (string s in own)
				n[i++] = s;
			for (int w = 0; w <= 8; w++)
				n[i++] = "Water" + w;
			return n;
		}

		// The layer's index, or -1 for an unknown name.
		public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);

		// The layer's name, or "" for an unnamed or out-of-range layer.
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
	}
}

/*
 * Holds one portal record (metadata path, name, distance from centre, on-screen flag, three
 * address values and an entity ID), all set at once through the constructor.
 */
using Newtonsoft.Json;
using SharpDX;
using System.Windows.Forms;

namespace JalbeLio
{
	public class Portals
	{

		public string MetaPath { get; set; }
		public float DistanceCenter { get; set; }

		/// <summary>
		/// These initializers are always overwritten, because the only constructor assigns every
		/// property.
		/// </summary>
		public bool IsAtScreen { get; set; } = true;
		public string PortalName { get; set; }
		public long ItemAddr { get; set; } = 0;
		public long LabelAddr { get; set; } = 0;
		public long NextAddr { get; set; } = 0;
		public uint EntityID { get; set; } = 0;
		public Portals(string metaPath, float distanceCenter, bool isAtScreen, string portalName, long itemAddr, long labelAddr, long nextAddr, uint entityID)
		{
			MetaPath = metaPath;
			DistanceCenter = distanceCenter;
			IsAtScreen = isAtScreen;
			PortalName = portalName;
			ItemAddr = itemAddr;
			LabelAddr = labelAddr;
			NextAddr = nextAddr;
			EntityID = entityID;
		}
	}
}

/*
 * Holds one record of filter settings as public auto-properties with no logic of its own. It has
 * two plain bool flags, one int, and many nullable bool and string properties, all set and read by
 * outside code. Nothing here validates, converts or links values, so any parsing or consistency
 * checks happen elsewhere.
 */
using System.Windows.Forms;
using System.Net.Http;
using SharpDX;
using System.Media;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using SharpDX.Mathematics.Interop;

namespace JalbeLio
{
	public class FilterData
	{
		/// <summary>
		/// A plain bool, so it is false on a new instance and cannot express an unset state, unlike
		/// the bool? properties further down.
		/// </summary>
		public bool IsNew
		{
			get;
			set;
		}

		public bool IsFilterHide
		{
			get;
			set;
		}

		/// <summary>
		/// The only int property; it starts at 0 and nothing here enforces uniqueness or a range.
		/// </summary>
		public int SN
		{
			get;
			set;
		}

		public string Display
		{
			get;
			set;
		}

		public string Memo
		{
			get;
			set;
		}

		public string Class
		{
			get;
			set;
		}

		public string BaseType
		{
			get;
			set;
		}

		/// <summary>
		/// Kept as a separate string beside BaseType; nothing in the class checks that the two are
		/// set together, and the same holds for RarityCompare beside Rarity.
		/// </summary>
		public string BaseTypeCompare
		{
			get;
			set;
		}

		public string Rarity
		{
			get;
			set;
		}

		public string RarityCompare
		{
			get;
			set;
		}

		public string HasInfluence
		{
			get;
			set;
		}

		public string Sockets
		{
			get;
			set;
		}

		public string LinkedSockets
		{
			get;
			set;
		}

		public string SocketGroup
		{
			get;
			set;
		}

		/// <summary>
		/// Stored as a string even though it reads like a number, so an empty or non-numeric value
		/// such as "abc" is accepted without error.
		/// </summary>
		public string Height
		{
			get;
			set;
		}

		public string Width
		{
			get;
			set;
		}

		public string StackSize
		{
			get;
			set;
		}

		public string ItemLevel
		{
			get;
			set;
		}

		public string ItemLevel2
		{
			get;
			set;
		}

		public string GemLevel
		{
			get;
			set;
		}

		public string Quality
		{
			get;
			set;
		}

		public string AreaLevel
		{
			get;
			set;
		}

		public string DropLevel
		{
			get;
			set;
		}

		public string BaseDefencePercentile
		{
			get;
			set;
		}

		public string BaseArmour
		{
			get;
			set;
		}

		public string BaseEnergyShield
		{
			get;
			set;
		}

		public string BaseEvasion
		{
			get;
			set;
		}

		public string BaseWard
		{
			get;
			set;
		}

		/// <summary>
		/// First of the bool? properties. Each starts as null, which stays distinct from false,
		/// giving three states: unset, true and false.
		/// </summary>
		public bool? Identified
		{
			get;
			set;
		}

		public bool? Corrupted
		{
			get;
			set;
		}

		public string CorruptedMods
		{
			get;
			set;
		}

		public bool? ShaperItem
		{
			get;
			set;
		}

		public bool? ElderItem
		{
			get;
			set;
		}

		public bool? Mirrored
		{
			get;
			set;
		}

		public bool? FracturedItem
		{
			get;
			set;
		}

		public bool? Scourged
		{
			get;
			set;
		}

		public bool? Continue
		{
			get;
			set;
		}

		public string MapTier
		{
			get;
			set;
		}

		public string UnidentifiedItemTier
		{
			get;
			set;
		}

		public bool? ShapedMap
		{
			get;
			set;
		}

		public bool? ElderMap
		{
			get;
			set;
		}

		public bool? BlightedMap
		{
			get;
			set;
		}

		public bool? UberBlightedMap
		{
			get;
			set;
		}

		public bool? SynthesisedItem
		{
			get;
			set;
		}

		public string TransfiguredGem
		{
			get;
			set;
		}

		public bool? Replica
		{
			get;
			set;
		}

		public bool? HasCruciblePassiveTree
		{
			get;
			set;
		}

		public bool? ZanaMemory
		{
			get;
			set;
		}

		public string MemoryStrands
		{
			get;
			set;
		}

		public bool? AnyEnchantment
		{
			get;
			set;
		}

		public string HasEnchantment
		{
			get;
			set;
		}

		public bool? HasImplicitMod
		{
			get;
			set;
		}

		public string HasExplicitMod
		{
			get;
			set;
		}

		public string EnchantmentPassiveNode
		{
			get;
			set;
		}

		public string EnchantmentPassiveNum
		{
			get;
			set;
		}

		public string HasSearingExarchImplicit
		{
			get;
			set;
		}

		public string HasEaterOfWorldsImplicit
		{
			get;
			set;
		}

		public bool? Imbued
		{
			get;
			set;
		}

		public bool? Foulborn
		{
			get;
			set;
		}

		public bool? Vestigial
		{
			get;
			set;
		}

		public bool? Exceptional
		{
			get;
			set;
		}

		public bool? MirageMap
		{
			get;
			set;
		}

		/// <summary>
		/// The display, sound and effect values from here on are raw strings with no format
		/// checking, so a colour or size is kept exactly as assigned.
		/// </summary>
		public string SetFontSize
		{
			get;
			set;
		}

		public string SetTextColor
		{
			get;
			set;
		}

		public string SetBorderColor
		{
			get;
			set;
		}

		public string SetBackgroundColor
		{
			get;
			set;
		}

		public string PlayAlertSound
		{
			get;
			set;
		}

		public string CustomAlertSound
		{
			get;
			set;
		}

		public bool? DisableDropSound
		{
			get;
			set;
		}

		public string MinimapIcon
		{
			get;
			set;
		}

		public string PlayEffect
		{
			get;
			set;
		}

		public bool? HasVaalUniqueMod
		{
			get;
			set;
		}

		public bool? TwiceCorrupted
		{
			get;
			set;
		}

		public bool? AlwaysShow
		{
			get;
			set;
		}

		public bool? IsVaalUnique
		{
			get;
			set;
		}

		/// <summary>
		/// Sets nothing, so every string and bool? property starts null, IsNew and IsFilterHide
		/// start false and SN starts at 0 until a caller assigns them.
		/// </summary>
		public FilterData()
		{
		}
	}
}

/*
 * Plain data classes for JSON with Newtonsoft. Root holds an Exchange made of a Status option and
 * have and want string arrays. ResultData holds an ID, a total and complexity strings under
 * declared lower-case member names.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace JalbeLio.TradeExchange
{
	public class Status
	{
		public string option
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Status()
		{
        }
	}

	public class Exchange
	{
		public Status status
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		/// <summary>
		/// Property names serve as the JSON member names as they stand, under Newtonsoft's default
		/// naming.
		/// </summary>
		public string[] have
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public string[] want
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Exchange()
		{
        }
	}

	public class Root
	{
		public Exchange exchange
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Root()
		{
        }
	}

	internal class ResultData
	{
		/// <summary>
		/// Excluded from JSON, so it is only ever filled in code.
		/// </summary>
		[JsonIgnore]
		internal object[] Result;

		[DataMember(Name = "complexity")]
		internal string[] Complexity;

		[DataMember(Name = "id")]
		internal string ID;

		[DataMember(Name = "total")]
		internal int Total;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResultData()
		{
        }
	}
}

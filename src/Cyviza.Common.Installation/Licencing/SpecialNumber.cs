/*
 * Declares five flag enums, each with its own bit space, so values from different enums must not
 * be mixed. For example, SpecialNumber_LisyTrans.INTERLIS | Shape_K gives 2 + 4 = 6. The bit
 * positions are fixed explicitly, so reordering members keeps their values.
 */
using System;

namespace Cyviza.Common.Installation.Licencing
{
	[Flags]
	public enum SpecialNumber_LUNA
	{
		LUNA_P = 1 << 0
	}

	[Flags]
	public enum SpecialNumber_GraPS
	{
		/// <summary>
		/// Bit 6, so this member's value is 64 and not 1.
		/// </summary>
		GRUND_EW = 1 << 6
	}

	[Flags]
	public enum SpecialNumber_RS138
	{
		RS138_LZ = 1 << 0
	}

	[Flags]
	public enum SpecialNumber_LV
	{
		Stgt_LB = 1 << 3
	}

	[Flags]
	public enum SpecialNumber_LisyTrans
	{
		ISYBAU_XML_2013		= 1 << 0,
		INTERLIS			= 1 << 1,
		Shape_K 			= 1 << 2,
		FLUSS_AS 			= 1 << 3,
		DWA_M_150 			= 1 << 4,
		HYKAS_HE 			= 1 << 5,
		ISYBAU_ZF 			= 1 << 6,
		EPANET	 			= 1 << 7,
		TRANSKOR	 		= 1 << 8,
		SHAPE_W	 			= 1 << 9,
		IngCROSS  			= 1 << 10,
		FLUSS_LUBW 			= 1 << 11,
		ISYBAU_XML_2017 		= 1 << 12,
		GeoPackage_K 			= 1 << 13,
		GeoPackage_W 			= 1 << 14
	}
}

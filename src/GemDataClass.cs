using UnityEngine;
using SimpleJSON;

/// <summary>
/// Static helpers for packed gem ids: the low nibble is the symbol and the high nibble the colour,
/// so an id fits in one byte.
/// </summary>
public class GemDataClass
{
	public const int SYMBOL_NOTHING = 0x00;
	
	public const int SYMBOL_TRIANGLE = 0x01;
	public const int SYMBOL_SQUARE = 0x02;
	public const int SYMBOL_HEXAGON = 0x03;
	public const int SYMBOL_CIRCLE = 0x04;
	public const int SYMBOL_TEARDROP = 0x05;
	
	public const int SYMBOL_DOUBLE_TRIANGLE = 0x06;
	public const int SYMBOL_DOUBLE_SQUARE = 0x07;
	public const int SYMBOL_DOUBLE_HEXAGON = 0x08;
	public const int SYMBOL_DOUBLE_CIRCLE = 0x09;
	public const int SYMBOL_DOUBLE_TEARDROP = 0x0a;
	
	public const int COLOUR_NOTHING = 0x00;
	public const int COLOUR_WHITE = 0x10;
	public const int COLOUR_RED = 0x20;
	public const int COLOUR_BLUE = 0x30;
	public const int COLOUR_YELLOW = 0x40;
	public const int COLOUR_PURPLE = 0x50;
	public const int COLOUR_ORANGE = 0x60;
	
	public GemDataClass() {}

	/// <summary>
	/// Mask 0x0f keeps the symbol only; for example 0x23 gives 0x03 (hexagon).
	/// </summary>
	public static int GemSymbolFromID(int inGemID)
	{
		// get first 4 bits
		return inGemID & 0x0f;
	}
	
	/// <summary>
	/// Mask 0xf0 keeps the colour still shifted, so the result compares directly with the COLOUR_
	/// constants; 0x23 gives 0x20 (red).
	/// </summary>
	public static int GemColourFromID(int inGemID)
	{
		// get second 4 bits
		return inGemID & 0xf0;
	}
	
	public static bool GemHasNoColour(int inGemID)
	{
		return (inGemID & 0xf0) == 0;
	}

	/// <summary>
	/// OR works only because symbols stay below 0x10 and colours are multiples of 0x10, so the two
	/// never overlap.
	/// </summary>
	public static int GemIDFromSymbolAndColour(int inSymbol, int inColour)
	{
		return inSymbol | inColour;
	}
	
	/// <summary>
	/// Any prey id not listed falls through to COLOUR_NOTHING, which callers treat as "no colour
	/// found".
	/// </summary>
	public static int GemColourFromPreyID(int inPreyID)
	{
		// 1	-	Attack mover	-	WHITE
		// 2	-	Bulky tanker	-	RED
		// 3	-	Debuffer		- 	BLUE
		// 4	-	Shield tanker	-	RED
		// 5	-	Pacifier		-	PURPLE
		// 6	-	Stamina gainer	-	BLUE
		// 7	-	Melee range		-	YELLOW
		// 8	-	Dodger			-	YELLOW
		// 9	-	Speed debuffer	-	BLUE
		// 10	-	Heavy tanker	-	RED
		// 11	-	StaminaTanker	-	RED
		// 12	-	Attack gainer	-	WHITE
		// 13	-	Lifesteal		-	YELLOW
		// 14	-	Attack durationer	-	BLUE
		// 15	-	Special gainer	-	PURPLE
		// 16	-	Reviver			-	ORANGE
		// 17	-	Incurable		-	PURPLE
		// 18	-	Poison noxie	-	ORANGE
		// 19	-	Flammable Weapon	-	WHITE
		// 20	-	Flammable Shield	-	WHITE
		// 21	-	Barkbite	-	ORANGE
		// 22	-	Wider Protection	-	WHITE
		// 23	-	Shield Durationer	-	YELLOW
		
		switch (inPreyID)
		{
		// WHITE
		case 1:
		case 12:
		case 19:
		case 20:
		case 22:
			return COLOUR_WHITE;
			
		// RED
		case 2:
		case 4:
		case 10:
		case 11:
			return COLOUR_RED;
			
		// BLUE
		case 3:
		case 6:
		case 9:
		case 14:
			return COLOUR_BLUE;
			
		// YELLOW
		case 7:
		case 8:
		case 13:
		case 23:
			return COLOUR_YELLOW;
			
		// PURPLE
		case 5:
		case 15:
		case 17:
			return COLOUR_PURPLE;
			
		// ORANGE
		case 16:
		case 18:
		case 21:
			return COLOUR_ORANGE;

		default:
			break;
		}
		
		return COLOUR_NOTHING;
	}
		
	/// <summary>
	/// Single and double variants of a shape share one texture name; an unknown symbol gives an
	/// empty name.
	/// </summary>
	public static string GemSymbolTextureNameFromID(int inGemID)
	{
		switch (GemSymbolFromID(inGemID))
		{
			case SYMBOL_SQUARE:
				return "symbol1";
			case SYMBOL_CIRCLE:
				return "symbol2";
			case SYMBOL_HEXAGON:
				return "symbol3";
			case SYMBOL_TEARDROP:
				return "symbol4";
			case SYMBOL_TRIANGLE:
				return "symbol5";
				
			case SYMBOL_DOUBLE_SQUARE:
				return "symbol1";
			case SYMBOL_DOUBLE_CIRCLE:
				return "symbol2";
			case SYMBOL_DOUBLE_HEXAGON:
				return "symbol3";
			case SYMBOL_DOUBLE_TEARDROP:
				return "symbol4";
			case SYMBOL_DOUBLE_TRIANGLE:
				return "symbol5";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Shifts the colour nibble down to a small index; for example COLOUR_BLUE 0x30 gives 3 and no
	/// colour gives 0.
	/// </summary>
	public static int GemColourIndexFromID(int inGemID)
	{
		int colour = GemColourFromID(inGemID);
		return (colour >> 4);
	}
	
	/// <summary>
	/// Texture numbering does not follow the colour constant order; an uncoloured id gives an empty
	/// name.
	/// </summary>
	public static string GemColourTextureNameFromID(int inGemID)
	{
		switch (GemColourFromID(inGemID))
		{
			case COLOUR_BLUE:
				return "gemBase1";
			case COLOUR_RED:
				return "gemBase2";
			case COLOUR_WHITE:
				return "gemBase3";
			case COLOUR_YELLOW:
				return "gemBase4";
			case COLOUR_PURPLE:
				return "gemBase5";
			case COLOUR_ORANGE:
				return "gemBase6";
		}
		
		return string.Empty;
	}
}

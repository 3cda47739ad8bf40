/*
 * Turns a one-character currency string into a currency code from a table filled once in the
 * static constructor. Any other input comes back unchanged.
 */
using System.Collections.Generic;

public class CurrencyTable
{
	private static Dictionary<float, string> asciiToSymbolStringTable = new Dictionary<float, string>();
	
	static CurrencyTable()
	{
		asciiToSymbolStringTable.Add(8364, "EUR");
		asciiToSymbolStringTable.Add(163, "GBP");
		asciiToSymbolStringTable.Add(165, "JPY");
	}
	
	public CurrencyTable()
	{
	}

	public static string GetSymbolStringforCurrency(string s)
	{
		if (s.Length == 1)
		{
			char _char;
			for (int i=0 ; i<s.Length ; i++)
			{
				_char = s[i];
				// The char converts implicitly to the table's float key type.
				if (asciiToSymbolStringTable.ContainsKey(_char))
					return asciiToSymbolStringTable[_char];
			}
		}
		
		return s;
	}
}

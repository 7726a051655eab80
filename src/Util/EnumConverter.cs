/*
 * Parses a string into TEnum; an unknown name or an undefined number is logged and returns
 * default(TEnum).
 */
using System;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.Util
{
	public static class EnumConverter<TEnum>
	{
		public static TEnum Convert(string aString, bool ignoreCase = false)
		{
			TEnum enumValue;
			
			try
			{
				enumValue = (TEnum) Enum.Parse(typeof(TEnum), aString, ignoreCase);

				// A comma in the result marks a combination of named flags, which IsDefined
				// rejects but this test accepts; "99" parses yet fails both tests.
				if(Enum.IsDefined(typeof(TEnum), enumValue) | enumValue.ToString().Contains(","))
					return enumValue;
				
				Logger.Log("[Error:r]" + aString + " is not an underlying value of the" + 
				                    typeof(TEnum)+ "enumeration.",LogLevel.Log);
			}
			catch (ArgumentException)
			{
				Logger.Log("[Error:r]"+aString + 
				                    " is not a member of the "+typeof(TEnum)+" enumeration.",LogLevel.Log);
			}
			
			return default(TEnum);
		}
	}
}

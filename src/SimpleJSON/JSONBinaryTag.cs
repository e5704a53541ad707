/*
 * Tags 1 to 8 that mark node and value kinds in SimpleJSON's binary form.
 */
using System;

namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
		UlongValue = 8,
	}
}

/*
 * Enums for float width and the six kinds of JSON value.
 */
using System;

namespace DalroNix
{
	public enum FloatSize : int
	{
		Double = 0,
		Single = 1,
	}

	public enum JObjectKind : int
	{
		Object = 0,
		Array = 1,
		String = 2,
		Number = 3,
		Boolean = 4,
		Null = 5,
	}
}

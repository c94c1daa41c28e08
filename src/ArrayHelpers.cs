using System;

/// <summary>
/// Static utilties for accessing arrays.
/// </summary>
public sealed class ArrayHelpers
{
	/// <summary>
	/// Inflate an array to the given length, padding with zeros as needed. The given element is set to a value.
	/// </summary>
	public static int[] ResizeAndSetInt( int[] source, int size, int set_index, int set_value )
	{
		// The array length comes from size, so a smaller size truncates source and a null source
		// gives all zeros. Example: source {4,7}, size 4, set index 2 to 9 gives {4,7,9,0}.
		int[] result = new int[ size ];
		for( int i = 0, max = result.Length; i < max; ++i )
		{
			if( source != null && i < source.Length )
			{
				result[ i ] = source[ i ];
			}
			else
			{
				result[ i ] = 0;
			}
		}

		// set given spot
		if( set_index < result.Length )
		{
			// An index at or past the new length is ignored and does not grow the array further.
			result[ set_index ] = set_value;
		}

		// return
		return result;
	}

	/// <summary>
	/// Access an element of a list of ints, and return zero if the index is past the end.
	/// </summary>
	public static int ElementOrZero( int[] source, int index )
	{
		int result = 0;
		// A null source and an index past the end both give zero.
		if( source != null && index < source.Length )
		{
			result = source[ index ];
		}
		return result;
	}

	/// <summary>
	/// Inflate an array to the given length, padding with min value as needed.
	/// </summary>
	public static DateTime[] ResizeDateTimes( DateTime[] source, int size )
	{
		// make a list
		DateTime[] result = new DateTime[ size ];
		// Padded slots hold DateTime.MinValue, which is earlier than any real time, so IsAfter is
		// false and RemainingTime is zero for them.
		for( int i = 0, max = result.Length; i < max; ++i )
		{
			if( source != null && i < source.Length )
			{
				result[ i ] = source[ i ];
			}
			else
			{
				result[ i ] = DateTime.MinValue;
			}
		}

		// return
		return result;
	}

	/// <summary>
	/// Inflate an array to the given length, padding with min value as needed. Seconds are added to the element, starting no earlier than the given minimum.
	/// </summary>
	public static DateTime[] AddSecondsAtLeast( DateTime[] source, int set_index, int size, int add_value, DateTime minimum_start_of_update )
	{
		// make a list
		DateTime[] result = ResizeDateTimes( source, size );

		// add valu
		if( set_index < result.Length )
		{
			DateTime time = result[ set_index ];
			// Clamping to the minimum stops an unset or expired time from being extended from the
			// past. Example: with a minimum of 12:00:00 and 30 seconds to add, a MinValue slot
			// becomes 12:00:30 and a 12:05:00 slot becomes 12:05:30.
			if( time < minimum_start_of_update )
			{
				time = minimum_start_of_update;
			}
			result[ set_index ] = time.AddSeconds( add_value );
		}

		// return
		return result;
	}

	/// <summary>
	/// Inflate an array to the given length, padding with min value as needed. The element is set to a given value.
	/// </summary>
	public static DateTime[] SetDateTimeAt( DateTime[] source, int set_index, int size, DateTime value )
	{
		// get a use list
		DateTime[] result = ResizeDateTimes( source, size );

		// set
		if( set_index < result.Length )
		{
			result[ set_index ] = value;
		}

		// return
		return result;
	}

	/// <summary>
	/// Access an element of a list of dates, and return min value if the index is invalid.
	/// </summary>
	public static DateTime GetDateTimeAt( DateTime[] source, int index, int size )
	{
		DateTime result = DateTime.MinValue;
		// Resizing first means a null source or an index from source length up to size gives
		// MinValue.
		DateTime[] source_ = ResizeDateTimes( source, size );
		if( index < source_.Length )
		{
			result = source_[ index ];
		}
		return result;
	}

	/// <summary>
	/// Given a list of dates and given an index, find the number of years the indexed date lies after 1970; the result is always at least zero.
	/// </summary>
	public static int YearsSinceEpoch( DateTime[] points, int index )
	{
		int result = 0;
		if( points != null && index >= 0 && index < points.Length )
		{
			// Only the year part counts, so 2024 gives 54. Dates before 1970, including MinValue,
			// give zero.
			result = Math.Max( 0, points[ index ].Year - 1970 );
		}
		return result;
	}

	/// <summary>
	/// Given a list of dates and given an index, determine whether the indexed date lies after the given time.
	/// </summary>
	/// <returns><c>true</c>, the indexed date is later, <c>false</c> otherwise.</returns>
	public static bool IsAfter( DateTime[] points, int index, DateTime t )
	{
		bool result = false;
		if( points != null && index >= 0 && index < points.Length )
		{
			result = points[ index ] > t;
		}
		return result;
	}

	/// <summary>
	/// Given a list of dates and given an index, compute the time remaining from the given time until the indexed date.
	/// </summary>
	/// <returns>The remaining time, or zero.</returns>
	public static TimeSpan RemainingTime( DateTime[] points, int index, DateTime t )
	{
		TimeSpan seconds = TimeSpan.FromSeconds( 0 );
		if( points != null && index >= 0 && index < points.Length )
		{
			// A date at or before t gives zero, never a negative span.
			if( points[ index ] > t )
			{
				seconds = points[ index ] - t;
			}
		}
		return seconds;
	}
}

/*
 * Writes a DateTime as seven BCD bytes starting at an offset: second, minute, hour, day, day of
 * week, month, then the two-digit year. The two-argument overload uses offset 0.
 */
using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.Common
{
	internal class WriteRTCHelper
	{
		// Helper method
		public static void PrepareWriteRtcData(DateTime dtWrite, byte[] data)
		{
			PrepareWriteRtcData(dtWrite, data, 0);
		}

		// Helper method
		public static void PrepareWriteRtcData(DateTime dtWrite, byte[] data, byte offset)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Needs seven bytes from the offset; an 8-byte array with offset 2 leaves 6 and
			// throws.
			if (data.Length - offset < 7)
			{
				throw new ArgumentOutOfRangeException("data, offset", "data.Length - offset must be >= 7");
			}

			data[offset] = Numerics.IntToBcd(dtWrite.Second);
			data[1 + offset] = Numerics.IntToBcd(dtWrite.Minute);
			data[2 + offset] = Numerics.IntToBcd(dtWrite.Hour);
			data[3 + offset] = Numerics.IntToBcd(dtWrite.Day);
			// DayOfWeek runs from 0 for Sunday to 6 for Saturday.
			data[4 + offset] = Numerics.IntToBcd((int)dtWrite.DayOfWeek);
			data[5 + offset] = Numerics.IntToBcd(dtWrite.Month);
			// Only the last two digits of the year are kept.
			data[6 + offset] = Numerics.IntToBcd(dtWrite.Year % 100);
		}
	}
}

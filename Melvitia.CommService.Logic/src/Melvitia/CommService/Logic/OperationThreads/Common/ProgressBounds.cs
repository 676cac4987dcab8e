/*
 * Maps a 0..1 ratio into the subrange From..To of an overall progress range, so nested steps can
 * each report 0..1 and still move one shared progress value.
 */
using System;
using Melvitia.CommService.Logic.OperationThreads.Common;

namespace Melvitia.CommService.Logic.OperationThreads.Common
{
	public class ProgressBounds
	{
		public ProgressBounds()
		{
			From = 0.0;
			To = 1.0;
		}

		public ProgressBounds(double from, double to)
		{
			SetBounds(from, to);
        }

		public double From
		{
			get;
			private set;
		}

		public double To
		{
			get;
			private set;
		}

		public void SetBounds(double from, double to)
		{
			// Rejects from below 0, to above 1, and empty or reversed ranges (from >= to).
			if (from < 0.0 || to > 1.0 || from >=to)
			{
				throw new ArgumentException();
			}

			From = from;
			To = to;
		}

		// ratio must be 0..1
		public double TransformRatioToBounds(double ratio)
		{
			return From + (To - From) * ratio;
		}

		/// <summary>
		/// Example: bounds 0.1..1.0 with TransformBounds(0.0, 0.8) give 0.1..0.82.
		/// </summary>
		public ProgressBounds TransformBounds(double from, double to)
		{
			return new ProgressBounds(TransformRatioToBounds(from), TransformRatioToBounds(to));
		}
	}
}

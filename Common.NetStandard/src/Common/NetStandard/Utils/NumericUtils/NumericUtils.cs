/*
 * Gives each thread its own Random, seeded from a new Guid's hash so instances created at the same
 * moment differ; RandomNext returns a value from minValue inclusive up to maxValue exclusive.
 */
using System;
using System.Threading;

namespace Common.NetStandard.Utils.NumericUtils
{
    public static class NumericUtils
    {
        //https://stackoverflow.com/questions/1785744/how-do-i-seed-a-random-class-to-avoid-getting-duplicate-random-values
        private static readonly ThreadLocal<Random> _rnd =
            new ThreadLocal<Random>(() => new Random(Guid.NewGuid().GetHashCode()));

        public static int RandomNext(int minValue, int maxValue)
        {
            return _rnd.Value.Next(minValue, maxValue);
        }
    }

}

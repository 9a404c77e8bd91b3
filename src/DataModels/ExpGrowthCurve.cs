using System.Collections.Generic;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// One row of the experience table; entry i belongs to level i + 1.
    /// </summary>
    public class ExpGrowthCurve
    {
        /// <summary>
        /// Total experience needed to reach the next level.
        /// </summary>
        public int NextExp;

        /// <summary>
        /// Levels 1 to 99. The total for the next level is 5 * L * (L + 1): 10 at level 1, 30 at
        /// level 2, 49500 at level 99.
        /// </summary>
        public static List<ExpGrowthCurve> DefaultCurve()
        {
            var curve = new List<ExpGrowthCurve>();
            for (int level = 1; level <= 99; level++)
            {
                curve.Add(new ExpGrowthCurve() { NextExp = 5 * level * (level + 1) });
            }
            return curve;
        }
    }
}

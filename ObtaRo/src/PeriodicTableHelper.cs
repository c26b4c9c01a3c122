/*
 * Maps each atomic number from 1 to 118 to a group and period of the standard table layout, and
 * answers position queries over that grid. A lazily created single instance turns hard-coded row
 * lists into per-element lookups and a group-by-period array in its constructor. The lanthanoid
 * and actinoid rows are kept as periods 8 and 9, starting at group 3. The above and below queries
 * read that grid with explicit ranges for the f-block, while left and right step the atomic number
 * directly.
 */
using System.Collections.Generic;

namespace ObtaRo
{
    public class PeriodicTableHelper
    {
        public const int GroupMax = 18;
        public const int PeriodMax = 9;

        static PeriodicTableHelper TheInstance;
        /// <summary>
        /// Created on first access and shared from then on.
        /// </summary>
        static public PeriodicTableHelper Instance { get { if (TheInstance == null) TheInstance = new PeriodicTableHelper(); return TheInstance; } }

        /// <summary>
        /// Sized one larger than both maxima, so groups 1 to 18 and periods 1 to 9 index directly;
        /// 0 marks an empty cell.
        /// </summary>
        int[,] ElementCoord = new int[GroupMax + 1, PeriodMax + 1];

        List<List<int>> ElementPositions;
        List<int> AllAtomicNumbers;
        Dictionary<int, int> PeriodLookup;
        Dictionary<int, int> GroupLookup;

        private PeriodicTableHelper()
        {
            ElementPositions = new List<List<int>>();
            // A 0 inside a row marks the gap before that row's right-aligned tail; a 0 at the
            // start marks a row that begins at group 3.
            ElementPositions.Add(new List<int> { 1, 0, 2 });
            ElementPositions.Add(new List<int> { 3, 4, 0, 5, 6, 7, 8, 9, 10 });
            ElementPositions.Add(new List<int> { 11, 12, 0, 13, 14, 15, 16, 17, 18 });
            ElementPositions.Add(new List<int> { 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36 });
            ElementPositions.Add(new List<int> { 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54 });
            ElementPositions.Add(new List<int> { 55, 56, 57, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86 });
            ElementPositions.Add(new List<int> { 87, 88, 89, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118 });
            ElementPositions.Add(new List<int> { 0, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71 });
            ElementPositions.Add(new List<int> { 0, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 102, 103});

            AllAtomicNumbers = new List<int>();

            PeriodLookup = new Dictionary<int, int>();
            GroupLookup = new Dictionary<int, int>();

            for (int period = 1; period <= ElementPositions.Count; period++)
            {
                List<int> row = ElementPositions[period - 1];
                int group = 1;

                // Row 8 becomes 58 to 71 on groups 3 to 16; removing its leading 0 from a copy
                // keeps the stored row intact.
                if (row[0] == 0)
                {
                    group = 3;
                    row = new List<int>(row);
                    row.Remove(0);
                }

                foreach (int atomicNumber in row)
                {
                    if (atomicNumber != 0)
                    {
                        AllAtomicNumbers.Add(atomicNumber);
                        PeriodLookup.Add(atomicNumber, period);
                        GroupLookup.Add(atomicNumber, group);
                        ElementCoord[group, period] = atomicNumber;
                        group++;
                    }
                    else
                    {
                        // Jumps ahead so the remaining entries end at group 18. In row 2, group is
                        // 3 after elements 3 and 4 and the count is 9, so group becomes 19 - 6 =
                        // 13 and elements 5 to 10 take groups 13 to 18. In row 1 the gap sends
                        // element 2 to group 18.
                        group = (GroupMax + 1) - (row.Count - group);
                    }
                }
            }
        }

        public List<int> getAllAtomicNumbers()
        {
            return AllAtomicNumbers;
        }

        /// <summary>
        /// Atomic numbers that are not in the table make the dictionary throw KeyNotFoundException;
        /// getGroup behaves the same way.
        /// </summary>
        public int getPeriod(int atomicNumber)
        {
            return PeriodLookup[atomicNumber];
        }

        public int getGroup(int atomicNumber)
        {
            return GroupLookup[atomicNumber];
        }

        public int? getElementAtPosition(int group, int period)
        {
            // Out-of-range coordinates, such as period 0 above hydrogen or period 10, give null
            // instead of an index error.
            if (group >= 1 && group <= GroupMax &&
                period >= 1 && period <= PeriodMax)
            {
                int r = ElementCoord[group, period];
                if (r != 0)
                    return r;
            }
            return null;
        }

        public int? getElementAbove(int atomicNumber)
        {
            // The f block (Lanthanoids 58-71) is a blind spot in this algorithm. 
            // Adding their row under the table (period 9?) would be a hack.
            // So in this one instance we have to treat them specially. 
            if (atomicNumber >= 58 && atomicNumber <= 71)
                return null;

            // Sodium, 11, sits at group 1 period 3, so the element above it is 3. Boron, 5, at
            // group 13 period 2, has an empty cell above and gets null.
            return getElementAtPosition(getGroup(atomicNumber), getPeriod(atomicNumber) - 1);
        }

        public int? getElementBelow(int atomicNumber)
        {
            // The f block (between Actinoids, Z 90-103 and their row < 8, atomicNumber < 89) is blind spot in this algorithm.
            if (atomicNumber >= 89 && atomicNumber <= 116)
                return null;

            // Lanthanum, 57, at group 3 period 6, gives 89 below; cerium, 58, gives thorium, 90,
            // from period 9.
            return getElementAtPosition(getGroup(atomicNumber), getPeriod(atomicNumber) + 1);
        }

        public int? getElementToLeft(int atomicNumber, bool wrap)
        {
            int? leftElement = null;
            // Steps along atomic number, not the grid: 5 gives 4 even though 4 is in group 2, and
            // 1 gives null.
            if (atomicNumber > 1)
            {
                leftElement = atomicNumber - 1;
            }
            return leftElement;
        }

        public int? getElementToRight(int atomicNumber, bool wrap)
        {
            int? rightElement = null;
            // In the same way, 57 gives 58, which sits in period 8, and 118 gives null.
            if (atomicNumber < 118)
            {
                rightElement = atomicNumber + 1;
            }
            return rightElement;
        }
    }
}

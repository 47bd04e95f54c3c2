/*
 * Labels fuel tanks by where they sit. Each tank is grouped as left, right or centre by its
 * lateral X coordinate, each group is ordered largest capacity first, and the tanks in a group
 * receive that group's labels in that order.
 */
using System;
using System.Collections.Generic;

namespace FenviRex.XPlane
{
    public class XPFuelTank : FuelTank, IComparable<XPFuelTank>
    {
        public UInt16 Index { get; set; }
        public Single X { get; set; }
        public Single Y { get; set; }
        public Single Z { get; set; }

        public override string ToString()
        {
            return string.Format("{0} XYZ={1}/{2}/{3}", base.ToString(), X, Y, Z);
        }

        public override int GetHashCode()
        {
            // Tanks with the same Type share a hash.
            return (Int16)this.Type;
        }

        public int CompareTo(XPFuelTank f2)
        {
            // Negated so a larger Maximum sorts first; equal capacities fall back to ascending
            // Index.
            int compare = Maximum.CompareTo(f2.Maximum);
            if (compare != 0)
                return -compare;
            return Index.CompareTo(f2.Index);
        }

        public static void AssignTanks(IEnumerable<XPFuelTank> tanks)
        {
            List<XPFuelTank> centreTanks = new List<XPFuelTank>();
            List<XPFuelTank> leftTanks = new List<XPFuelTank>();
            List<XPFuelTank> rightTanks = new List<XPFuelTank>();

            foreach (XPFuelTank ft in tanks)
            {
                // Tanks within 0.1 of the centreline, bounds included, count as centre.
                if (ft.X < -.1)
                    leftTanks.Add(ft);
                else if (ft.X > .1)
                    rightTanks.Add(ft);
                else
                    centreTanks.Add(ft);
            }

            Tank[] leftOrder = { Tank.Left1, Tank.Left2, Tank.Left3 };
            Tank[] rightOrder = { Tank.Right1, Tank.Right2, Tank.Right3 };
            Tank[] centreOrder = { Tank.Centre, Tank.Extra1, Tank.Extra2, Tank.Extra3, Tank.Extra4 };

            // sort tanks by capacity
            leftTanks.Sort();
            rightTanks.Sort();
            centreTanks.Sort();

            // assign tanks
            for (int idx = 0; idx < leftOrder.Length && idx < leftTanks.Count; idx++)
                leftTanks[idx].Type = leftOrder[idx];
            // Tanks beyond a group's label count keep their current Type. For example, four left
            // tanks leave the smallest unchanged, and centre tanks of 5000 and 2000 become Centre
            // and Extra1.
            for (int idx = 0; idx < centreOrder.Length && idx < centreTanks.Count; idx++)
                centreTanks[idx].Type = centreOrder[idx];
            for (int idx = 0; idx < rightOrder.Length && idx < rightTanks.Count; idx++)
                rightTanks[idx].Type = rightOrder[idx];
        }
    }
}

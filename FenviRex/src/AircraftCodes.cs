/*
 * A list of (string, int) pairs grouped under an equipment type; its hash code and ordering use
 * only that type string, so instances sort by it.
 */
using System;
using System.Collections.Generic;

namespace FenviRex
{
    public class AircraftCodes : List<Tuple<string, int>>, IComparable<AircraftCodes>
    {
        readonly string _eqType;

        public AircraftCodes(string eqType)
        {
            _eqType = eqType;
        }

        public string EquipmentType { get { return _eqType; } }

        public override int GetHashCode()
        {
            return _eqType.GetHashCode();
        }

        public int CompareTo(AircraftCodes f2)
        {
            return _eqType.CompareTo(f2._eqType);
        }
        
    }
}

using System;
using System.Text;

namespace LorleRix.Model
{
    /// <summary>
    /// Used as a Messenger token. Equality is by value, so separately created contexts for the same
    /// employee and campaign are equal.
    /// </summary>
    public class ViewContext
    {
        public int EmployeeID { get; set; }
        public string CampUID { get; set; }
        public override bool Equals(object obj)
        {
            var b = obj as ViewContext;
            if (b == null)
                return false;
            return (this.EmployeeID == b.EmployeeID) && (this.CampUID == b.CampUID);
        }
        public override int GetHashCode()
        {
            int hashCode1 = EmployeeID.GetHashCode();
            // A null CampUID throws here, although Equals treats two null CampUIDs as equal.
            int hashCode2 = CampUID.GetHashCode();
            // Rotating the employee hash before XOR keeps it from cancelling an equal campaign
            // hash. For example, 0x40000001 rotated by 2 gives 0x00000005.
            return ShiftAndWrap(hashCode1, 2) ^ hashCode2;
        }
        private int ShiftAndWrap(int value, int positions)
        {
            // Keeps the shift in the range 0 to 31. With 0, the value is returned unchanged.
            positions = positions & 0x1F;

            // Save the existing bit pattern, but interpret it as an unsigned integer.
            uint number = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            // Preserve the bits to be discarded.
            uint wrapped = number >> (32 - positions);
            // Shift and wrap the discarded bits.
            return BitConverter.ToInt32(BitConverter.GetBytes((number << positions) | wrapped), 0);
        }
        public override string ToString()
        {
            // For example, 42_abc.
            return EmployeeID + "_" + CampUID;
        }
    }
}

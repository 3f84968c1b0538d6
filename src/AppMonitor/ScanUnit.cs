/*
 * Holds a fixed address and ID. ToString pads the address to at least two digits: address 5 with
 * ID "A" gives "[05]=A", and address 123 gives "[123]=A".
 */
using System;
using System.Text;

namespace AppMonitor {
    public class ScanUnit {
        private int addr;
        private string id;

        public ScanUnit(Int32 Addr, String ID) {
            addr = Addr;
            id = ID;
        }

        public Int32 Addr {
            get { return addr; }
        }

        public String ID {
            get { return id; }
        }
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(addr.ToString("D2"));
            sb.Append("]=");
            sb.Append(id);
            return sb.ToString();
        }
    }
}

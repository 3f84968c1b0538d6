/*
 * Each command class pairs a two-letter command code (Cmd) with a reply pattern (RxPattern) and a
 * display label from ToString. The classes hold no state, so any instance of a class returns the
 * same values. RxPattern values are not unique: GH, GN and SN share "N", and GG and SG share "G".
 */
using System;

namespace AppMonitor {
    /// <summary>
    /// Subclasses must supply both the code to send and the pattern expected in the reply.
    /// </summary>
    public abstract class Command {
        public abstract string Cmd { get; }
        public abstract string RxPattern { get; }
    }

    /// <summary>
    /// Its reply pattern "N" is identical to GN's and SN's, so the reply alone cannot tell these
    /// commands apart.
    /// </summary>
    public class GH_CMDS : Command {
        public override string Cmd { get { return "GH"; } }
        public override string RxPattern { get { return "N"; } }
        public override string ToString() {
            return "GH - LDU69 only";
        }
    }

    public class IS_CMDS : Command {

        public override string Cmd { get { return "IS"; } }
        /// <summary>
        /// "S:" begins with "S", which is GS's pattern, so a text beginning "S:" contains both
        /// patterns.
        /// </summary>
        public override string RxPattern { get { return "S:"; } }
        public override string ToString() {
            return "IS - Get Device Status";
        }
    }

    public class GG_CMDS : Command {

        public override string Cmd { get { return "GG"; } }
        public override string RxPattern {
            get {
                return "G";
            }
        }
        public override string ToString() {
            return "GG - Get Gross Weight";
        }
    }

    public class GN_CMDS : Command {

        public override string Cmd { get { return "GN"; } }
        public override string RxPattern { get { return "N"; } }
        public override string ToString() {
            return "GN - Get Net Weight";
        }
    }

    public class GS_CMDS : Command {

        public override string Cmd { get { return "GS"; } }
        public override string RxPattern { get { return "S"; } }
        public override string ToString() {
            return "GS - Get A/D Sample";
        }
    }

    public class SG_CMDS : Command {

        public override string Cmd { get { return "SG"; } }
        public override string RxPattern { get { return "G"; } }
        public override string ToString() {
            return "SG - Send Gross (Single LDU)";
        }
    }

    public class SN_CMDS : Command {

        public override string Cmd { get { return "SN"; } }
        public override string RxPattern { get { return "N"; } }
        public override string ToString() {
            return "SN - Send Net (Single LDU)";
        }
    }
}
